/*
 * A Food made of three numbered pieces under fuzhu. Expend hides one piece per bite and plays a
 * bite sound chosen by config.subType, and DropReset restores the pieces and the drop pose.
 */
using UnityEngine;

public class EatableFood : Food
{
    protected override void InitParts()
    {
        this.root = base.transform.FindChild("fuzhu");
        for (int i = 1; i <= 3; i++)
        {
            MeshRenderer mComponent = this.root.FindChild(i.ToString()).GetComponent<MeshRenderer>();
            this.pieces.Add(mComponent);
        }
    }

    public override void Expend()
    {
        if (this.left == 0)
        {
            return;
        }

        if (this.left >= 2)
        {
            // With left at 4, 3 and 2 this hides pieces[2], pieces[1] and pieces[0]; the call made
            // at left 1 deactivates the object instead.
            this.pieces[left - 2].enabled = false;
            left--;
            // Subtypes 1 and 4 share the eat sound; for any subtype not listed here the piece is
            // hidden with no sound.
            if (config.subType == 1 || config.subType == 4)
            {
                SoundManager.instance.PlayingSound(SoundManager.SoundType.SOUND_EAT_FOOD);
            }
            else if (config.subType == 2)
            {
                SoundManager.instance.PlayingSound(SoundManager.SoundType.SOUND_BITE);
            }
            else if (config.subType == 5)
            {
                SoundManager.instance.PlayingSound(SoundManager.SoundType.SOUND_EAT_TOUGH_FOOD);
            }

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
        // Must match the three pieces plus the final step that deactivates the object.
        this.left = 4;

        base.transform.localScale = this.dropScale * Vector3.one;
        this.root.localEulerAngles = this.dropAngle;
        this.gameObject.SetActive(true);
    }
}
