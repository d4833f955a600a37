using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Food with three part meshes under "fuzhu", hidden one at a time as it is used up.
/// </summary>
public class CureFood : Food
{
    public Vector3 scale; //治疗食物的缩放值

    private List<MeshRenderer> parts = new System.Collections.Generic.List<MeshRenderer>();

    /// <summary>
    /// Needs child transforms "fuzhu/1".."fuzhu/3" each with a MeshRenderer, or Awake throws. This
    /// hides Food.Awake, so InitParts and pieces are not used here.
    /// </summary>
    private void Awake()
    {
        Transform t = this.transform.FindChild("fuzhu");
        for (int i = 1; i <= 3; i++)
        {
            this.parts.Add(t.FindChild(i.ToString()).GetComponent<MeshRenderer>());
        }
    }

    /// <summary>
    /// left counts down 4→3→2→1. At left 4, 3 and 2 it hides parts[2], [1] and [0]; at 1 it
    /// deactivates the object and sets 0. Further calls at 0 do nothing.
    /// </summary>
    public override void Expend()
    {
        if (this.left == 0)
        {
            return;
        }

        if (this.left >= 2)
        {
            this.parts[left - 2].enabled = false;
            left--;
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

        for (int i = 0; i < parts.Count; i++)
        {
            parts[i].enabled = true;
        }
        // Must match the three parts plus the final step that deactivates the object.
        this.left = 4;

        this.transform.parent = null;
        this.transform.localScale = this.scale;
        this.gameObject.SetActive(true);
    }
}
