/*
 * Holds the shared state and behavior for foods that sit on a table and get dropped: inspector
 * values for scales, angles, plate and camera, a per-use counter and the list of piece renderers.
 * Awake fills pieces through the virtual InitParts, and subclasses count uses down through Expend.
 * DropReset and TableReset return the transform and materials to a known state. The lighting
 * overrides work on the renderers under root rather than on the whole object.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Base for edible objects. pieces holds the visible part meshes and left counts the uses remaining,
/// from 4 down to 0.
/// </summary>
public class Food : FunObj
{
    [HideInInspector]
    public int id;

    public Vector3 dropAngle;   //食物掉落到桌面的Local角度（一个Vector3是关于XYZ的角度）

    public bool usePlate;//是否使用盘子
    [HideInInspector]
    public GameObject plate;//盘子

    public ConfigData.CFoodItem config; //PET_FOOD表的相关信息

    [HideInInspector]
    public Transform root;

    public float tableScale = 1f; //食物桌面上的缩放值
    public float dropScale = 1f; //食物掉落的缩放值
    public Vector3 plateOffset = Vector3.zero;
    public Vector3 plateScale = Vector3.one;

    public Vector3 buyCamPos; //摄像机拉进后的坐标
    public Vector3 buyCamAngle;
    public float buyCamSize;

    [SerializeField]
    protected float radius;

    public Color buyColor = Color.white;

    protected List<MeshRenderer> pieces = new List<MeshRenderer>();
    protected int left = 4;

    public float Radius
    {
        get
        {
            // The serialized radius is multiplied by the table scale, e.g. radius 0.5 with
            // tableScale 2 gives 1.
            return this.radius * this.tableScale ;
        }
    }

    /// <summary>
    /// True while any part is drawn by some camera. With an empty pieces list it is always false.
    /// </summary>
    public bool IsVisible
    {
        get
        {
            for (int i = 0; i < this.pieces.Count; i++)
            {
                if (this.pieces[i].isVisible)
                {
                    return true;
                }
            }
            return false;
        }
    }

    /// <summary>
    /// Fills pieces only once; subclasses may pre-fill it or override InitParts.
    /// </summary>
    protected virtual void Awake()
    {
        if (this.pieces.Count == 0)
        {
            this.InitParts();
        }
    }

    public bool IsAteOver
    {
        get
        {
            // The food counts as finished only when the local counter is at 0 and the
            // InternalMsgManager flag is also set.
            return this.left == 0 && InternalMsgManager.instance.IsFoodEatFinish;
        }
    }

    public virtual void Expend()
    {
    }

    public virtual void DropReset()
    {
        // Moves the object back to layer 0, Unity's Default layer, before the materials are reset.
        GameUtility.ChangeLayerRecursively(base.transform, 0);
        // These are virtual calls, so DrinkableFood runs its own cup-aware versions here in place
        // of the ones below.
        this.Brightness();
        this.CancelOutline();

        //Hide Bubian
        if (this.id == 9 || this.id == 10)
        {
            // For a DrinkableFood with id 9 or 10 this is the same renderer it holds as cup, so
            // the cup is hidden after a drop.
            GameUtility.FindDeepChild<MeshRenderer>(base.gameObject, "fuzhu/bubian").enabled = false;
        }
    }

    public virtual void TableReset()
    {
        // eulerAngles is the world rotation, so the food sits unrotated whatever its parent's
        // rotation is.
        base.transform.eulerAngles = Vector3.zero;
        base.transform.localScale = this.tableScale * Vector3.one;
    }

    protected virtual void InitParts()
    {
        // This list overload collects each active MeshRenderer on this object and its children,
        // and it leaves root unset.
        base.GetComponentsInChildren<MeshRenderer>(this.pieces);
    }

    public override void Brightness()
    {
        this.sharedMat.color = this.brightnessColor;

        MeshRenderer[] components = this.root.GetComponentsInChildren<MeshRenderer>();
        foreach (MeshRenderer renderer in components)
        {
            renderer.material = this.sharedMat;
        }
    }

    public virtual void BuyLight()
    {
        this.privateMat.color = this.buyColor;

        MeshRenderer[] components = this.root.GetComponentsInChildren<MeshRenderer>();
        for (int i = 0; i < components.Length; i++)
        {
            components[i].material = this._privateMat;
        }
    }

    public override void Darkness()
    {
        // Darkness and Outline write to privateMat, a per-object copy, so dimming one food does
        // not dim other objects that use the same source material.
        this.privateMat.color = this.darknessColor;

        MeshRenderer[] components = this.root.GetComponentsInChildren<MeshRenderer>();
        foreach (MeshRenderer renderer in components)
        {
            renderer.material = this._privateMat;
        }
    }

    public override void Outline()
    {
        this.privateMat.SetColor("_OutlineColor", this.outlineColor);
        this.privateMat.SetFloat("_OutlineWidth", this.outlineWidth);

        MeshRenderer[] components = this.root.GetComponentsInChildren<MeshRenderer>();
        foreach (MeshRenderer renderer in components)
        {
            renderer.material = this._privateMat;
        }
    }

    public override void CancelOutline()
    {
        this.sharedMat.SetColor("_OutlineColor", Color.clear);
        this.sharedMat.color = this.brightnessColor;
        MeshRenderer[] components = this.root.GetComponentsInChildren<MeshRenderer>();

        foreach (MeshRenderer renderer in components)
        {
            renderer.material = this.sharedMat;
        }
    }
}
