/*
 * Flies this object from its position to a numbered "bubblePos_" anchor on the AR target over
 * three seconds, while curves move and scale an inner child. MoveToPet finds that child and starts
 * Move, which on arrival resets the child, sends a shoot event and reports the landing to
 * BathLogic.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BubbleAI : MonoBehaviour {

    private Transform localBubble;
    public AnimationCurve xPosCurve;
    public AnimationCurve yPosCurve;
    public AnimationCurve zPosCurve;
    public AnimationCurve sizeCure;
    // Use this for initialization
    void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		
	}

    public void MoveToPet(int index)
    {
        // Move reads localBubble every frame, so it must be found before the coroutine starts.
        localBubble = this.transform.Find("SP00011 (1)").transform;
        StartCoroutine("Move", index);        
          
    }

    private IEnumerator Move(int index)
    {
        float duration = 3.0f;

        float offsetY = UnityEngine.Random.Range(-0.5f, 5);
        float offsetX = UnityEngine.Random.Range(0, 1.0f);
        float startTime = Time.time;

        Vector3 srcPos = this.transform.position;
        Vector3 tarPos = ARManager.instance.target.transform.Find("bubblePos_" + index).position;

        Vector3 center = (srcPos + tarPos) * 0.5f;
        center -= new Vector3(offsetX, offsetY, 0);

        Vector3 sCenter = srcPos - center;
        Vector3 tCenter = tarPos - center;

        while (this.transform.position != tarPos)
        {
            // fracComplete climbs past 1 after three seconds, but Lerp clamps it, so the position
            // lands exactly on tarPos and ends the loop.
            float fracComplete = (Time.time - startTime) / duration;

            this.transform.position = Vector3.Lerp(srcPos, tarPos, fracComplete);

            localBubble.localPosition = new Vector3(xPosCurve.Evaluate(fracComplete) * 1f,
                                                    yPosCurve.Evaluate(fracComplete) * 1f,
                                                    zPosCurve.Evaluate(fracComplete) * 1f);

            // Scale is sampled at elapsed seconds, not the fraction: at 1.5 s the curve is read at
            // 1.5.
            localBubble.localScale = new Vector3(sizeCure.Evaluate(Time.time - startTime),
                                                 sizeCure.Evaluate(Time.time - startTime),
                                                 sizeCure.Evaluate(Time.time - startTime));

            yield return null;
        }

        this.transform.position = tarPos;
        localBubble.localPosition = Vector3.zero;
        localBubble.localScale = Vector3.one;

        PlatformTools.WellevelEventSend(InternalMsgManager._WellevelEvent.Evt_BubbleShoot);

        // The count is raised before CheckBubbleFinish reads it.
        BathLogic.instance.bubbleLeftOnPetCnt++;
        BathLogic.instance.CheckBubbleFinish();
    }

}
