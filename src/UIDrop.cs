/*
 * Handles throwing a food item in AR and feeding it. ResetWindow takes the food, its landing
 * point, a target point and three callbacks, places the food just in front of the AR camera and
 * plays a smoke effect. ShowWindow, when a food is set, places it there again and starts
 * InspectorTouchSlide. A one-finger drag that starts on a "Food"-tagged collider moves the food,
 * and a fast upward swipe starts Drop. Drop flies the food on an arc to foodPlacePos and bounces
 * it twice. WaitToEat then consumes the food and reports the result. Losing the AR target calls
 * onTargetLost.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class UIDrop : UIBaseWindow
{
    /// <summary>
    /// Flight time in seconds for the throw in Drop. Each bounce uses at most half of it.
    /// </summary>
    public float time = 3;
    /// <summary>
    /// Vertical acceleration used by Drop. A negative value pulls the food down.
    /// </summary>
    public float g = -10; //重力
    /// <summary>
    /// 滑动初始化
    /// </summary>
    public float slideDis = 100;
    /// <summary>
    /// World point where the thrown food lands and settles after its bounces.
    /// </summary>
    Vector3 foodPlacePos;
    /// <summary>
    /// Rest position: the screen point (width/2, height/10) placed 0.5 units in front of the AR
    /// camera.
    /// </summary>
    Vector3 srcPos;
    /// <summary>
    /// World target point, converted to screen space once per slide for the throw-angle
    /// calculation.
    /// </summary>
    Vector3 tarPos;
    Vector3 tarScale = Vector3.zero;
    Vector3 speed;
    /// <summary>
    /// Scale captured in ResetWindow. ShowWindow restores it so a repeated showing does not start
    /// at the 15 times larger size Drop leaves behind.
    /// </summary>
    Vector3 sourceScale;
    bool dropped;

    Food dropFood;
    Transform model;

    /// <summary>
    /// Callbacks taken from the window data: a lost AR target, the end of eating, and leaving the
    /// screen in DropOut.
    /// </summary>
    System.Action onTargetLost;
    System.Action onEatFinish;
    System.Action onDropOut;

    ParticleSystem smoke;

    public GameObject effFinish;

    event UIBaseWindow.VoidDelegate OnLateUpdate;

    public override void ShowWindow()
    {
        base.ShowWindow();
        RegisterMessage(this, new string[] { "LostARTarget" });

        if (model != null)
        {
            // Stops any slide, throw or eating coroutine left from an earlier showing before the
            // food is reset.
            base.StopAllCoroutines();
            model.gameObject.SetActive(true);
            srcPos = ARManager.instance.arcam.ScreenToWorldPoint(new Vector3(Screen.width/2f, Screen.height/10f, 0.5f));
            model.LookAt(ARManager.instance.arcam.transform);
            // Parenting the food to the AR camera keeps it fixed in view until Drop detaches it.
            model.parent = ARManager.instance.arcam.transform;
            model.position = srcPos;
            model.localScale = sourceScale;
            model.GetComponent<Food>().DropReset();
            effFinish.SetActive(false);

            //更新粒子特效位置
            Camera cam = UIManager.GetInstance().transform.parent.GetComponentInChildren<Camera>();
            // The food's AR world position is turned into screen space and then into the UI
            // camera's world space. The smoke parent keeps its own z so the effect stays on its UI
            // plane.
            var scPos = ARManager.instance.ARWorldPointToScreen(model.position);
            var pos = cam.ScreenToWorldPoint(scPos);
            smoke.transform.parent.position = new Vector3(pos.x, pos.y, smoke.transform.parent.transform.position.z);
            smoke.Play();            
            base.StartCoroutine("InspectorTouchSlide");
        }
    }

    public override void InitWindowOnAwake()
    {
        InitWindowData();
        base.InitWindowOnAwake();
        smoke = GameUtility.FindDeepChild<ParticleSystem>(gameObject, "SmokeParticle/magic smoke");

        // 计算滑动因子
        slideDis *= (Screen.height / 720f);
    }

    public override void InitWindowData()
    {
        base.InitWindowData();
        windowData.showMode = UIWindowShowMode.DoNothing;
        windowData.windowType = UIWindowType.PopUp;
        windowID = WindowID.WindowID_Drop;
    }

    public override void ResetWindow(ShowWindowData winData = null)
    {
        base.ResetWindow(winData);

        if (winData != null)
        {
            // Expected layout: [0] landing Vector3, [1] Food, [2] target Vector3, [3] to [5]
            // System.Action callbacks. A type mismatch makes the casts throw.
            object[] param = (object[])winData.data;
            foodPlacePos = (Vector3)param[0];
            dropFood = (Food)param[1];
            model = dropFood.transform;
            tarPos = (Vector3)param[2];
            onTargetLost = (System.Action)param[3];
            onEatFinish = (System.Action)param[4];
            onDropOut = (System.Action)param[5];

            srcPos = ARManager.instance.arcam.ScreenToWorldPoint(new Vector3(Screen.width / 2f, Screen.height / 10f, 0.5f));
            model.position = srcPos;
            sourceScale = model.localScale;
            model.LookAt(ARManager.instance.arcam.transform);
            model.parent = ARManager.instance.arcam.transform;
            //更新粒子特效位置


            Camera cam = UIManager.GetInstance().transform.parent.GetComponentInChildren<Camera>();
            var scPos = ARManager.instance.ARWorldPointToScreen(model.position);
            var pos = cam.ScreenToWorldPoint(scPos);
            smoke.transform.parent.position = new Vector3(pos.x, pos.y, smoke.transform.parent.transform.position.z);
            smoke.Play();
            // Cleared for each new food and set when Drop starts.
            dropped = false;
        }
    }

    public override void OnMessage(IMessage message)
    {
        base.OnMessage(message);
        switch (message.Name)
        {
            case "LostARTarget":
                if (onTargetLost != null)
                {
                    onTargetLost();
                }
                break;
        }
    }


    /// <summary>
    /// Watches touches each frame until a fast upward swipe starts Drop. Dragging moves the food
    /// with the finger, and having anything other than one finger down snaps the food back to its
    /// rest position.
    /// </summary>
    IEnumerator InspectorTouchSlide()
    {
        yield return null;

        bool startTouch = false;

        Vector2 beginPos = Vector2.zero;
        Vector2 lastPos = Vector2.zero;
        // The target's screen point is taken once here and does not follow later camera movement.
        Vector2 screenTarPos = ARManager.instance.ARWorldPointToScreen(tarPos);

        float outDegree = Mathf.Tan(0.3926991f); //22.5°
        float feedDegree = Mathf.Tan(1.1780972f); //67.5°
        while (true)
        {
            Touch touch;
            if (!startTouch)
            {
                if (Input.touchCount == 1)
                {
                    if (Input.GetTouch(0).phase == TouchPhase.Began)
                    {
                        touch = Input.GetTouch(0);
                        Ray ray = ARManager.instance.arcam.ScreenPointToRay(touch.position);
                        RaycastHit hit;
                        // The ray goes up to 100 units, uses only the Default layer and must hit a
                        // collider tagged "Food" to begin a drag.
                        if (Physics.Raycast(ray, out hit, 100f, 1 << LayerMask.NameToLayer("Default")))
                        {
                            if (hit.collider.CompareTag("Food"))
                            {
                                beginPos = touch.position;
                                lastPos = beginPos;
                                startTouch = true;
                            }
                        }
                    }
                }
            }
            else if(Input.touchCount == 1)
            {
                touch = Input.touches[0];
                if (touch.phase == TouchPhase.Moved)
                {
                    Vector2 lastModelScreenPos = ARManager.instance.ARWorldPointToScreen(model.position);

                    // Moves the food by the finger's screen movement since the last frame, keeping
                    // it 0.5 units from the camera. For example, with the food at screen (540,
                    // 200) and the finger moving from (500, 300) to (520, 340), the food goes to
                    // (560, 240).
                    model.position = ARManager.instance.arcam.ScreenToWorldPoint(new Vector3(lastModelScreenPos.x + touch.position.x - lastPos.x, lastModelScreenPos.y + touch.position.y - lastPos.y, 0.5f));

                    float realY = touch.position.y - lastPos.y;
                    if (realY > 0)
                    {
                        // Only an upward move whose "Mouse Y" axis reading exceeds 8 counts as a
                        // throw.
                        if (Input.GetAxis("Mouse Y") > 8)
                        {
                            /*
                             * 计算投掷偏移角
                             * b*b + c*c - a*a
                             * ---------------
                             *     2 * b * c
                             */
                            float a, b, c;
                            // By the law of cosines, degree is the angle at lastPos between the
                            // swipe and the line to the target. For example, b = 3, c = 4 and a =
                            // 5 give cosA = (9 + 16 - 25) / 24 = 0, which is 90°.
                            a = Vector2.Distance(touch.position, screenTarPos);
                            b = Vector2.Distance(lastPos, touch.position);
                            c = Vector2.Distance(lastPos, screenTarPos);
                            float cosA = (Mathf.Pow(b, 2) + Mathf.Pow(c, 2) - Mathf.Pow(a, 2)) / (2 * c * b);
                            float degree = Mathf.Acos(cosA) * Mathf.Rad2Deg;

                            //快速向上滑动
                            base.StartCoroutine("Drop");
                            // Leaving the loop ends this coroutine. Drop also stops it by name.
                            break;
                        }
                    }
                    lastPos = touch.position;
                }
            }
            else
            {
                // With the finger lifted or a second finger down, the food returns to its rest
                // point, and a new drag must start on the food again.
                srcPos = ARManager.instance.arcam.ScreenToWorldPoint(new Vector3(Screen.width / 2f, Screen.height / 10f, 0.5f));
                model.position = srcPos;
                model.LookAt(ARManager.instance.arcam.transform);
                startTouch = false;
            }
            yield return null;
        }
    }


    /// <summary>
    /// Detaches the food from the camera and flies it to foodPlacePos while growing it 15 times. It
    /// then snaps the food onto the platform, plays two smaller bounces with a sound on each
    /// landing, and starts WaitToEat.
    /// </summary>
    IEnumerator Drop()
    {
        dropped = true;
        StopCoroutine("InspectorTouchSlide");

        //脱离父物体
        model.parent = base.gameObject.transform;

        float dTime = 0; //投掷时间
        Vector3 Gravity = Vector3.zero; //拆分重力向量
        // Starting velocity that reaches foodPlacePos after time seconds under g: each axis is
        // distance / time, and y also adds -0.5 * g * time. For example, time 3, g -10 and a
        // height change of -0.3 give vy = -0.1 + 15 = 14.9.
        speed = new Vector3((foodPlacePos.x - model.position.x) / time, (foodPlacePos.y - model.position.y) / time - 0.5f * g * time, (foodPlacePos.z - model.position.z) / time);
        tarScale = model.localScale * 15;
        Vector3 srcScale = model.localScale;

        // The landing check only arms once the food is above the platform. Otherwise a throw
        // starting below it would stop on the first frame.
        bool dropStart = false;

        yield return null;

        while (dTime <= time)
        {
            if (!dropStart)
            {
                if (model.position.y > foodPlacePos.y)
                {
                    dropStart = true;
                }
            }
            else
            {
                if (model.position.y <= foodPlacePos.y) //落至平台
                {
                    break;
                }
            }

            model.LookAt(ARManager.instance.arcam.transform); //更新朝向
            dTime += Time.deltaTime;

            // Gravity holds the speed gained so far. Moving by it each frame adds about 0.5 * g *
            // t² to the position, which matches the starting velocity above.
            Gravity.y = g * dTime;

            //依据速度开始移动
            model.Translate(speed * Time.deltaTime, Space.World);

            model.Translate(Gravity * Time.deltaTime, Space.World);  //受重力下落
            // The scale goes linearly from its starting size to tarScale over the full flight
            // time.
            model.localScale = Vector3.Lerp(srcScale, tarScale, Mathf.Clamp01(dTime / time)); //更新缩放

            yield return null;
        }

        // The loop can end on a platform crossing or on time, so scale and position are snapped to
        // their exact final values.
        model.localScale = tarScale;

        //位置定在平台
        model.position = foodPlacePos;

        //重新初始化速度
        speed = new Vector3(0, -0.5f * g * time);
        dTime = 0;
        Gravity = Vector3.zero;
        dropStart = false;

        SoundManager.SoundType st;
        // Food subTypes 3 and 5 play the glass rebound sound. All others play the food rebound
        // sound.
        if (dropFood.config.subType == 3)
            st = SoundManager.SoundType.SOUND_REBOUND_GLASS;
        else if (dropFood.config.subType == 5)
            st = SoundManager.SoundType.SOUND_REBOUND_GLASS;
        else
            st = SoundManager.SoundType.SOUND_REBOUND_FOOD;

        SoundManager.instance.PlayingSound(st);

        //回弹两次
        for (int times = 0; times < 2; times++)
        {
            yield return null;
            dTime = 0; //投掷时间
            Gravity = Vector3.zero; //拆分重力向量
            dropStart = false;

            speed /= 2;

            // Each bounce lasts at most half the flight time, for example 1.5 s when time is 3, or
            // less if the food falls back onto the platform first.
            while (dTime <= time / 2f)
            {
                if (!dropStart)
                {
                    if (model.position.y > foodPlacePos.y)
                    {
                        dropStart = true;
                    }
                }
                else
                {
                    if (model.position.y <= foodPlacePos.y) //落至平台
                    {
                        break;
                    }
                }
                dTime += Time.deltaTime;

                Gravity.y = g * dTime;

                //依据速度开始移动
                model.Translate(speed * Time.deltaTime, Space.World);

                model.Translate(Gravity * Time.deltaTime, Space.World);  //受重力下落

                yield return null;
            }
            // Each bounce ends with the food snapped onto the platform and the rebound sound
            // played.
            model.position = foodPlacePos;
            SoundManager.instance.PlayingSound(st);   
        }
        //添加吃食物协程
        base.StartCoroutine("WaitToEat");
    }


    /// <summary>
    /// Clears the eat-finish flag, sends the feed event, then calls Expend once every two seconds
    /// until IsAteOver. Afterwards model is released.
    /// </summary>
    IEnumerator WaitToEat()
    {
        InternalMsgManager.instance.IsFoodEatFinish = false;
        PlatformTools.WellevelEventSend(InternalMsgManager._WellevelEvent.Evt_Feed);
        while (true)
        {
            dropFood.Expend();
            if (dropFood.IsAteOver)
            {
                // With no onEatFinish set, success is reported through the "CurefoodSuccess"
                // command. Otherwise the finish effect plays, and when its fade ends the screen
                // fades, onEatFinish runs and a star is shown.
                if (onEatFinish==null)
                {
                    Facade.Instance.SendMessageCommand("CurefoodSuccess");
                }else
                {
                    effFinish.gameObject.SetActive(true);
                    effFinish.GetComponentInChildren<TweenAlpha>().SetOnFinished(new EventDelegate(() =>
                    {
                        effFinish.gameObject.SetActive(false);
                        UIManager.GetInstance().ShowFadeInOutEff(() =>
                        {
                            if (onEatFinish != null)
                            {
                                onEatFinish();
                            }
                        });
                        UIManager.GetInstance().ShowStar();
                    }));
                    // Both tweens are reset before playing, so the finish effect restarts from the
                    // beginning each time.
                    effFinish.GetComponentInChildren<TweenScale>().ResetToBeginning();
                    effFinish.GetComponentInChildren<TweenScale>().PlayForward();
                    effFinish.GetComponentInChildren<TweenAlpha>().ResetToBeginning();
                    effFinish.GetComponentInChildren<TweenAlpha>().PlayForward();
                }
                
                break;
            }
            yield return new WaitForSeconds(2);
        }
        // Clearing model means later ShowWindow and hide calls leave this eaten food alone.
        model = null;
    }

    /// <summary>
    /// Moves the food across the screen along the angle in param[0] at param[1] * 2000 pixels per
    /// second, starting from the screen point in param[2]. It stops once no renderer of the food is
    /// visible, then calls onDropOut. For example, degree 90 and strength 0.5 give 1000 px/s
    /// straight up.
    /// </summary>
    IEnumerator DropOut(object[] param)
    {
        float degree = (float)param[0];
        float strength = (float)param[1];

        Vector2 srcPos = (Vector2)param[2];
        bool outOfScreen = false;
        float cosSlide = Mathf.Cos(degree * Mathf.Deg2Rad);
        float sinSlide = Mathf.Sin(degree * Mathf.Deg2Rad);

        Renderer[] renderers = model.GetComponentsInChildren<Renderer>();

        yield return null;

        while (true)
        {
            outOfScreen = true;
            srcPos.x += strength * Time.deltaTime * cosSlide * 2000f;
            srcPos.y += strength * Time.deltaTime * sinSlide * 2000f;
            model.position = ARManager.instance.ARScreenPointToWorld(new Vector3(srcPos.x, srcPos.y,0.5f));
            for (int i = 0; i < renderers.Length; i++)
            {
                // The food counts as off screen only when every renderer reports not visible. A
                // food with no renderers ends on the first frame.
                if (renderers[i].isVisible)
                {
                    outOfScreen = false;
                    break;
                }
            }
            if (outOfScreen)
            {
                break;
            }

            yield return null;
        }

        if (onDropOut != null)
        {
            onDropOut();
        }
    }

    public override void HideWindow(System.Action action = null)
    {
        base.HideWindow(action);
        RemoveMessage(this, new string[] { "LostARTarget" });
        // model is null before the first ResetWindow and after eating, so the food is hidden only
        // when one is set.
        if (model != null)
        {
            model.gameObject.SetActive(false);
        }
    }

    public override void HideWindowDirectly()
    {
        base.HideWindowDirectly();
        RemoveMessage(this, new string[] { "LostARTarget" });
        if (model != null)
        {
            model.gameObject.SetActive(false);
        }
    }
}
