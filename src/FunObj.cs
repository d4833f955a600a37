/*
 * Serves as the base for interactive scene objects that switch their MeshRenderers between a
 * shared lit material and a private copy used for darkening and outlines. sharedMat and privateMat
 * are created lazily on first use. The four lighting methods then move every child renderer onto
 * one of the two.
 */
using UnityEngine;

public class FunObj : MonoBehaviour
{
    // 起泡器的flash特效
    [SerializeField]
    protected float outlineWidth;
    [SerializeField]
    public Vector3 flashPos;
    [SerializeField]
    public float flashScale;


    protected MeshRenderer _render;//渲染组件
    protected Material _sharedMat;//其实就是渲染组件的material
    protected Material _privateMat;

    [SerializeField]
    protected Color outlineColor = new Color(0.9019f, 1f, 0f, 1f);//描边颜色
    [SerializeField]
    protected Color brightnessColor = new Color(0.470588f, 0.470588f, 0.470588f, 1f);//亮度颜色
    [SerializeField]
    protected Color darknessColor = new Color(0.16f, 0.16f, 0.16f, 1f);//黑暗颜色

    protected Material sharedMat
    {
        get
        {
            if (this._sharedMat == null)
            {
                // GetComponentInChildren checks this object first and then its children, so the
                // first MeshRenderer it finds supplies the material that every later call works
                // from.
                this._sharedMat = base.GetComponentInChildren<MeshRenderer>().sharedMaterial;

            }
            return this._sharedMat;
        }
    }

    public Material privateMat
    {
        get
        {
            if (this._privateMat == null)
            {
                // The copy is made once per object and starts with its outline cleared, so only
                // Outline turns the outline on.
                this._privateMat = Instantiate<Material>(this.sharedMat);
                this._privateMat.SetColor("_OutlineColor", Color.clear);
            }
            return this._privateMat;
        }
    }
    public virtual void Brightness()
    {
        // This writes to the shared material asset, so every object using that asset takes the
        // brightness color too.
        this.sharedMat.color = this.brightnessColor;
        MeshRenderer[] components = base.GetComponentsInChildren<MeshRenderer>();
        foreach (MeshRenderer renderer in components)
        {
            renderer.material = this.sharedMat;
        }
    }

    public virtual void Darkness()
    {
        // Going through the privateMat property creates the copy if needed, so the loop below can
        // use _privateMat directly.
        this.privateMat.color = this.darknessColor;
        MeshRenderer[] components = base.GetComponentsInChildren<MeshRenderer>();
        foreach (MeshRenderer renderer in components)
        {
            renderer.material = this._privateMat;
        }
    }

    public virtual void Outline()
    {
        this.privateMat.SetColor("_OutlineColor", this.outlineColor);
        this.privateMat.SetFloat("_OutlineWidth", this.outlineWidth);

        MeshRenderer[] components = base.GetComponentsInChildren<MeshRenderer>();
        foreach (MeshRenderer renderer in components)
        {
            renderer.material = this._privateMat;
        }
    }

    public virtual void CancelOutline()
    {
        // Clears the outline on the private material, where Outline set it, so a later Darkness
        // does not bring it back; the shared asset is left alone.
        this.privateMat.SetColor("_OutlineColor", Color.clear);

        MeshRenderer[] components = base.GetComponentsInChildren<MeshRenderer>();
        this.sharedMat.color = this.brightnessColor;
        foreach (MeshRenderer renderer in components)
        {
            renderer.material = this.sharedMat;
        }
    }

}
