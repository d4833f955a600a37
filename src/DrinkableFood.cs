/*
 * A Food whose three visible pieces disappear sip by sip and whose cup mesh gets its own material
 * handling. InitParts collects the pieces and puts the cup on mat2. The lighting and outline
 * overrides then treat the cup apart from the other renderers under root. DropReset restores the
 * pieces, the use count, the scale and the angle before it reactivates the object.
 */
using UnityEngine;

public class DrinkableFood : Food
{
    [SerializeField]
    private Material mat2;

    private MeshRenderer cup;

    /// <summary>
    /// Child "fuzhu" must hold children "1".."3" with MeshRenderers, plus the cup. Runs from
    /// Food.Awake only while pieces is empty.
    /// </summary>
    protected override void InitParts()
    {
        this.root = this.transform.FindChild("fuzhu");
        for (int i = 1; i <= 3; i++)
        {
            MeshRenderer mComponent = this.root.FindChild(i.ToString()).GetComponent<MeshRenderer>();
            this.pieces.Add(mComponent);
        }

        // The cup is found by its path under fuzhu/bubian rather than among the numbered pieces,
        // so it stays out of pieces and Expend never hides it.
        this.cup = GameUtility.FindDeepChild<MeshRenderer>(base.gameObject, "fuzhu/bubian");
        cup.material = this.mat2;//特殊处理下杯子
    }
    public override void Brightness()
    {
        this.sharedMat.color = this.brightnessColor;
        MeshRenderer[] components = this.root.GetComponentsInChildren<MeshRenderer>();
        // mat2 is the serialized material itself, so this color change reaches every renderer that
        // uses it, while the other parts share sharedMat.
        this.mat2.color = this.brightnessColor;
        foreach (MeshRenderer renderer in components)
        {
            if (renderer == this.cup)
            {
                this.cup.material = mat2;
            }
            else
            {
                renderer.material = this.sharedMat;
            }
        }
    }

    public override void BuyLight()
    {//buycolor和brightnesscolor 的处理有区别

        //奶瓶特殊处理，因为奶瓶描边会影响到奶瓶里的液体，如果降低奶瓶的亮度，会导致奶瓶里面的液体描边失效，与设计图不符，因此个别地方进行处理
        this.privateMat.color = this.buyColor;
        MeshRenderer[] components = this.root.GetComponentsInChildren<MeshRenderer>();
        foreach (MeshRenderer renderer in components)
        {
            if (renderer == this.cup)
            {
                // Reading cup.material gives the cup its own material instance, so only the cup is
                // tinted here; mat2 keeps its color until Brightness or CancelOutline assigns it
                // again.
                this.cup.material.color = this.buyColor;
            }
            else
            {
                renderer.material = this._privateMat;
            }
        }
    }
    public override void Darkness()
    {
        this.privateMat.color = this.darknessColor;
        MeshRenderer[] components = this.root.GetComponentsInChildren<MeshRenderer>();
        foreach (MeshRenderer renderer in components)
        {
            if (renderer == this.cup)
            {
                this.cup.material.color = this.darknessColor;
            }
            else
            {
                renderer.material = this._privateMat;
            }
        }
    }

    public override void Outline()
    {
        // Only the cup gets the outline; the pieces keep whatever material they already had.
        this.cup.material.SetColor("_OutlineColor", this.outlineColor);
        this.cup.material.SetFloat("_OutlineWidth", this.outlineWidth);
    }

    public override void CancelOutline()
    {
        this.mat2.color = this.brightnessColor;
        this.mat2.SetColor("_OutlineColor", Color.clear);
        // Assigning mat2 again drops any per-cup instance that BuyLight, Darkness or Outline
        // created.
        this.cup.material = this.mat2;
    }

    /// <summary>
    /// Same 4-step count as CureFood, hiding pieces[2], [1] and [0], and playing the suck sound on each
    /// sip but not on the final step.
    /// </summary>
    public override void Expend()
    {
        if (this.left == 0)
        {
            return;
        }

        if (this.left >= 2)
        {
            this.pieces[left - 2].enabled = false;
            left--;
            SoundManager.instance.PlayingSound(SoundManager.SoundType.SOUND_SUCK);
        }
        else
        {
            this.gameObject.SetActive(false);
            this.left = 0;
        }

    }

    public override void DropReset()
    {
        base.DropReset();

        for (int i = 0; i < this.pieces.Count; i++)
        {
            this.pieces[i].enabled = true;
        }
        this.left = 4;

        base.transform.localScale = this.dropScale * Vector3.one;
        this.root.localEulerAngles = this.dropAngle;
        this.gameObject.SetActive(true);
    }

}
