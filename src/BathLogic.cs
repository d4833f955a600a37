/*
 * Runs an AR bath mini-game as a scene singleton, with every pot, gun, ball and bubble spawned
 * from the "BathPool" pool. The pot's two item slots fill from "SelectBathItem" messages, and once
 * two items are chosen its bar can be dragged in circles. Ten recognized circles hide the pot and
 * start the bubble phase, where PlayBoom, an energy ball and BallMove lead to a bubble gun that
 * fires up to 12 bubbles by click or hold. In the flush phase, Update drives a water gun on the AR
 * camera: it sizes the stream to the pet it hits, shows steam by waterTemperature and pops bubbles
 * the stream crosses. When the last counted bubble pops, CompleteFun reports the emotion, saves
 * the energy from CalcEnergyValue and retracts the gun.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using PathologicalGames;
using Context.Core;
using UnityEngine;

public class BathLogic : MonoBehaviour, IView
{
    /// <summary>
    /// Singleton reference assigned in Awake and overwritten by any later instance; PlayBoom and
    /// the circle-count step in Update call back into the object through it.
    /// </summary>
    public static BathLogic instance;
    /// <summary>
    /// Stream length, used both as the water object's local z scale and as the smoke shape's box
    /// height, while the stream hits no pet; a pet hit replaces it with the hit distance.
    /// </summary>
    private const float SHOOT_RANGE = 50f;

    /// <summary>
    /// Mood read by CompleteFun, SendBleCmd and CalcEnergyValue; nothing in this class assigns it,
    /// so whatever value it holds at completion picks the event sent and the energy earned.
    /// </summary>
    public static ConfigData.Emotion emotion;

    /// <summary>
    /// Pool named "BathPool", looked up in Start; every spawn and despawn here goes through it, so
    /// Start must run before any bubble or gun logic is called.
    /// </summary>
    private SpawnPool bathpool;
    private PrefabPool prefabPool;
    private SpawnPool spawnpool;

    public bool isItemDrop = false;
    public int selectBathItemCnt = 0;
    /// <summary>
    /// Message names handed to FController on register and unregister; Awake and OnDestroy pass the
    /// same list so the two calls match.
    /// </summary>
    private List<string> messageList = new List<string>();

    /// <summary>
    /// Item slots under the pot, added in Start in the order Item_1, Item_2; OnMessage indexes
    /// entries 0 and 1, so both must exist before the first "SelectBathItem" arrives.
    /// </summary>
    private List<Transform> itemList = new List<Transform>();
    /// <summary>
    /// Ids of chosen items, at most two; OnMessage adds and prunes them and BallMove's second
    /// callback empties the list.
    /// </summary>
    private List<int> selectItemList = new List<int>();

    private Transform guo;
    private Transform bar;
    private Transform item_1,item_2;
    private Transform ball;
    private Transform bubbleGun;
    private Transform flushGun;
    
    /// <summary>
    /// effFog is a scene object moved under the AR camera in Awake and toggled by Update; the other
    /// four are prefabs copied with Instantiate for the boom, bubble completion, bubble pop and
    /// bath completion.
    /// </summary>
    public GameObject effBoom,effFog,effBubbleComplete,effBubbleBoom,effBathComplete;

    /// <summary>
    /// Children of the spawned flush gun, cached in StartFlushLogic; Update reads them, so they are
    /// only usable after that call.
    /// </summary>
    private GameObject waterObj;
    private GameObject smokeObj;
    private GameObject smokeObj_end;
    private ParticleSystem smokeObj_middle;
    /// <summary>
    /// Copy of the shape module of "smoke (1)"; Unity's module structs act on the particle system
    /// itself, so setting box on this copy still resizes the emitter.
    /// </summary>
    private ParticleSystem.ShapeModule shape;
    private GameObject shuihuaObj;
    /// <summary>
    /// Heat level set from outside this class; exactly 5 turns on the fog in Update, and 4 or more
    /// turns on steam along the stream and at its end.
    /// </summary>
    public int waterTemperature = 0;
    
    /// <summary>
    /// Sets the singleton, registers for messages, creates the circle recognizer and parks the fog
    /// effect 5 units in front of the AR camera, hidden until Update sees temperature 5. The
    /// recognizer must exist before the first bar touch, since Update calls fg.Init on it.
    /// </summary>
    private void Awake()
    {
        instance = this;
        FController.Instance.RegisterViewCommand(this, messageList.ToArray());
        fg = new FigureGesture();
        effFog.transform.parent = ARManager.instance.arcam.transform;
        effFog.transform.localPosition = new Vector3(0, 0, 5);
        effFog.SetActive(false);
        isFogOn = false;
    }

    /// <summary>
    /// Unregisters with the same name list used in Awake and returns everything spawned from the
    /// bath pool, including the pot, guns and any bubbles.
    /// </summary>
    private void OnDestroy()
    {
        FController.Instance.RemoveViewCommand(this, messageList.ToArray());
        bathpool.DespawnAll();
    }


    /// <summary>
    /// Shots left in the bubble gun; starts at 12, and each shot passes the current value to
    /// BubbleAI.MoveToPet before decrementing, so successive bubbles carry 12, 11, down to 1.
    /// </summary>
    private int _bubbleLeftCnt = 12;
    public int bubbleLeftCnt
    {
        get { return _bubbleLeftCnt; }
        set { _bubbleLeftCnt = value; }
    }

    /// <summary>
    /// Bubbles fired and not yet popped or cleared, kept so HideBubble can despawn them and the pop
    /// step in Update can drop them.
    /// </summary>
    private List<Transform> bubbleList = new List<Transform>();
    /// <summary>
    /// Refills the gun to 12 shots, zeroes the on-pet count and despawns leftover bubbles, so a
    /// repeated bubble phase starts from the same state.
    /// </summary>
    public void InitBubble()
    {
        bubbleLeftCnt = 12;
        _bubbleLeftOnPetCnt = 0;
        HideBubble();
        bubbleList.Clear();
    }

    /// <summary>
    /// Count of bubbles on the pet; CheckBubbleFinish treats 12 or more as done, and during
    /// flushing each bubble the stream pops decrements it, with exactly 0 triggering CompleteFun.
    /// </summary>
    private int _bubbleLeftOnPetCnt = 0;
    public int bubbleLeftOnPetCnt
    {
        get { return _bubbleLeftOnPetCnt; }
        set
        {
            _bubbleLeftOnPetCnt = value;
        }
    }

    public void InitFlush()
    {
        bubbleLeftOnPetCnt = 0;
    }


    /// <summary>
    /// Spawns the flush gun and parents it to the AR camera, using the prefab's world position and
    /// euler angles as local values. It caches the water, steam and splash children and resets all
    /// stream flags with every effect off. Dragging the held stream is refused until the position
    /// tween finishes and sets isFlushGunReady, which also starts the idle bob.
    /// </summary>
    public void StartFlushLogic()
    {
        flushGun = bathpool.Spawn(bathpool.prefabs["FlushGun"], Vector3.zero, Quaternion.identity);
        flushGun.transform.parent = ARManager.instance.arcam.transform;
        flushGun.transform.localPosition = bathpool.prefabs["FlushGun"].transform.position;
        flushGun.transform.localEulerAngles = bathpool.prefabs["FlushGun"].transform.eulerAngles;
        Debug.Log("flushGun.transform.position=========" + flushGun.transform.position);
        waterObj = flushGun.gameObject.FindDeepChild("Water").gameObject;
        smokeObj = flushGun.gameObject.FindDeepChild("Smoke").gameObject;
        smokeObj_middle = flushGun.gameObject.FindDeepChild<ParticleSystem>("Smoke/smoke (1)");
        shape = smokeObj_middle.shape;
        smokeObj_end = flushGun.gameObject.FindDeepChild("Smoke/smoke (2)").gameObject;
        shuihuaObj = flushGun.gameObject.FindDeepChild("Water/shuihua01").gameObject;

        isFlushGunReady = false;
        isHitFlushGun = false;
        waterObj.SetActive(false);
        isHot = false;
        isSuperHot = false;
        smokeObj.SetActive(false);
        isWaterOnPet = false;
        smokeObj_end.SetActive(false);
        
        // Runs when the forward tween ends: marks the gun ready for the drag step in Update and
        // starts bobbing it.
        flushGun.transform.GetComponent<TweenPosition>().SetOnFinished(new EventDelegate(() =>
        {
            Debug.Log("flushGunReady");
            isFloatStart = false;
            isFlushGunReady = true;
            StartCoroutine("GunFloat",flushGun);
        }));
        
        flushGun.transform.GetComponent<TweenPosition>().PlayForward();
    }

    public void ShowTweenFlushGun()
    {
        

        Debug.Log("ShowTweenFlushGun");
        
      
    }

    /// <summary>
    /// Bob state shared by both guns (angle, anchor, running flag), so only one GunFloat should run
    /// at a time; callers check isFloatStart before starting one.
    /// </summary>
    private bool isFloatStart = false;
    private float radian = 0;
    /// <summary>
    /// Step per frame in radians; with radius 0.1 one full up-and-down cycle takes about 2π/0.02 ≈
    /// 314 frames, moving the gun at most 0.1 local units from its anchor.
    /// </summary>
    private float perRadian = 0.02f;
    private float radius = .1f;
    private Vector3 oldPos;
    
    /// <summary>
    /// Bobs the given gun around the local position it had at start until its flag turns true
    /// (isHitFlushGun for the flush gun, isPressBubbleGun for the bubble gun), then restores that
    /// anchor. Any other transform skips the loop but is still reset. Example: after 50 frames the
    /// angle is 1.0 and the gun sits sin(1.0)·0.1 ≈ 0.084 above the anchor.
    /// </summary>
    private IEnumerator GunFloat(Transform floatGun)
    {
        oldPos = floatGun.localPosition;
        isFloatStart = true;
        radian = 0;
        if (floatGun == flushGun)
        {
            while (!isHitFlushGun)
            {
                radian += perRadian;
                float dy = Mathf.Sin(radian) * radius;
                floatGun.localPosition = oldPos + new Vector3(0, dy, 0);
                yield return null;
            }
        }else if (floatGun == bubbleGun)
        {
            while (!isPressBubbleGun)
            {
                radian += perRadian;
                float dy = Mathf.Sin(radian) * radius;
                floatGun.localPosition = oldPos + new Vector3(0, dy, 0);
                yield return null;
            }
        }
        // Removes the bob offset so the gun is back at its rest spot when grabbed or pressed.
        floatGun.localPosition = oldPos;
        isFloatStart = false;
    }


    private void OnPressFlushGun(GameObject o, bool isPressed)
    {
        
    }

    /// <summary>
    /// Once 12 or more bubbles are counted on the pet, plays the completion effect at a fixed local
    /// offset on the AR target. "BubbleFinish" is sent only from that effect's DestroyEffect
    /// callback, so the next step waits for the effect to end. Each call at 12 or more spawns
    /// another effect.
    /// </summary>
    public void CheckBubbleFinish()
    {
        if (bubbleLeftOnPetCnt >= 12)
        {
            GameObject effBubbleComplete = Instantiate(this.effBubbleComplete);
            effBubbleComplete.transform.parent = ARManager.instance.target.transform;
            effBubbleComplete.transform.localPosition = new Vector3(0.011f, 0.55f, 0.01f);
            effBubbleComplete.GetComponent<DestroyEffect>().callback = () =>
            {
                Facade.Instance.SendMessageCommand("BubbleFinish", null);
            };
        }
    }

    /// <summary>
    /// Resets bubble state and starts the boom-and-energy sequence; Update calls it through the
    /// singleton after the tenth circle.
    /// </summary>
    public void StartBubbleLogic()
    {
        InitBubble();
        StartCoroutine("PlayBoom");
    }

    /// <summary>
    /// Spawns the bubble gun under the AR camera, using the prefab's world pose as its local pose,
    /// and wires its click and press handlers. With needPlayWhenUIOpen false, as PlayBoom calls it,
    /// the end of the forward tween also starts BallMove to pull the energy ball into the gun. With
    /// true it only starts bobbing, and in both cases only if no GunFloat is running.
    /// </summary>
    public void InitBubbleGun(bool needPlayWhenUIOpen = true)
    {
        bubbleGun = bathpool.Spawn(bathpool.prefabs["BubbleGun"], bathpool.prefabs["BubbleGun"].transform.position,
            bathpool.prefabs["BubbleGun"].transform.rotation);
        
        bubbleGun.transform.parent = ARManager.instance.arcam.transform;
        bubbleGun.transform.localPosition = bathpool.prefabs["BubbleGun"].transform.position;
        bubbleGun.transform.localEulerAngles = bathpool.prefabs["BubbleGun"].transform.rotation.eulerAngles;
        Debug.Log("bubbleGun localpos is " + bubbleGun.transform.localPosition);
        Debug.Log("bubbleGun pos is " + bubbleGun.transform.position);
        Debug.Log("bubbleGun localEuler is " + bubbleGun.transform.localEulerAngles);
        Debug.Log("bubbleGun rotation is " + bubbleGun.transform.rotation);
        UIEventListener.Get(bubbleGun.gameObject).onClick = OnClickBubbleGun;
        UIEventListener.Get(bubbleGun.gameObject).onPress = OnPressBubbleGun;
        //泡泡枪动画表现
        if (!needPlayWhenUIOpen)
        {
            bubbleGun.transform.GetComponent<TweenPosition>().SetOnFinished(new EventDelegate(() =>
            {
                // The flag becomes BallMove's needPlay, which BallMove forwards to the bubble
                // window; this branch runs only when it is false, so false is what gets passed.
                StartCoroutine("BallMove", needPlayWhenUIOpen);
                if (!isFloatStart)
                {
                    StartCoroutine("GunFloat",bubbleGun);
                }
            }));
            bubbleGun.transform.GetComponent<TweenPosition>().PlayForward();
        }
        else
        {
            // Empties the tween's finish list before adding the bob-only handler, so a BallMove
            // handler left from an earlier call cannot run again.
            bubbleGun.transform.GetComponent<TweenPosition>().onFinished.Clear();
            bubbleGun.transform.GetComponent<TweenPosition>().SetOnFinished(() =>
            {
                if (!isFloatStart)
                {
                    StartCoroutine("GunFloat",bubbleGun);
                }
            });
            
            bubbleGun.transform.GetComponent<TweenPosition>().PlayForward();
        }


    }

    /// <summary>
    /// Plays the boom effect and sound at world point (0, 0, 10) and waits one second of frame
    /// time. It then hides the pot and bath window and switches the AR camera to a zeroed
    /// device-camera view with tracking stopped. Next it plays the energy effect at (0, 0, 15);
    /// when that effect is destroyed, its callback spawns the energy ball 10 units in front of
    /// GunLogic's transform if none exists, plays the ball's particles and brings in the bubble
    /// gun.
    /// </summary>
    IEnumerator PlayBoom()
    {
        Debug.Log("PlayBoom");
        float time = 1f;
        GameObject boomEff = Instantiate(effBoom, Vector3.zero, Quaternion.identity);
        boomEff.transform.position = Vector3.forward * 10;
        boomEff.transform.localScale = Vector3.one;
        SoundManager.instance.PlayingSound(SoundManager.SoundType.SOUND_BATH_STOVE_BOOM);
        // Counts down by Time.deltaTime each frame, so the pause follows the game clock and lasts
        // at least one second.
        while (time > 0)
        {
            time -= Time.deltaTime;
            yield return null;
        }

        instance.HideGuo();
        UIManager.GetInstance().HideWindow(WindowID.WindowID_Bath);
        ARManager.instance.InitAR();
        ARManager.instance.arcameraObj.GetComponent<SmoothCamera>().enabled = false;
        ARManager.instance.arcameraObj.transform.eulerAngles = Vector3.zero;
        ARManager.instance.arcameraObj.transform.position = Vector3.zero;
        Debug.Log(ARManager.instance.arcameraObj.transform.eulerAngles);
        Debug.Log(ARManager.instance.arcameraObj.transform.position);
        ARManager.instance.StartDeviceCamera();
        ARManager.instance.StopTrack();
        GameObject prefab = Resources.Load("Prefabs/Effect_Xuneng") as GameObject;
        GameObject xunengEff = Instantiate(prefab, Vector3.zero, Quaternion.identity);
        xunengEff.transform.position = Vector3.forward * 15;
        xunengEff.transform.GetComponent<DestroyEffect>().callback = () =>
        {
            // Guards against a second energy ball while one is still out; the field is cleared
            // only by BallMove or HideBubbleGun.
            if (ball == null)
            {
                ball = bathpool.Spawn(bathpool.prefabs["BubbleEnergyBall"],
                GunLogic.instance.transform.TransformPoint(Vector3.forward * 10), Quaternion.identity);
                var pars = ball.GetComponentsInChildren<ParticleSystem>();
                for (int i = 0; i < pars.Length; i++)
                {
                    pars[i].Play();
                }
            }
            InitBubbleGun(false);
        };
        
        
    }

    /// <summary>
    /// Moves the energy ball at 4 units per second toward a point 3 world units along z past the
    /// bubble gun, and stops once within 0.2. It then despawns the ball and opens the scan window
    /// with two callbacks. One opens the bubble window with needPlay; the other reopens the bath
    /// window, retracts the bubble gun and clears the item choices. Both ball and gun must exist
    /// when it starts. Example: from 10 units away the trip takes about (10 − 0.2) / 4 ≈ 2.5
    /// seconds.
    /// </summary>
    IEnumerator BallMove(bool needPlay = false)
    {
        Debug.Log("BallMove");
        Vector3 srcPos = ball.transform.position;
        Vector3 tarPos = bubbleGun.transform.position + Vector3.forward * 3;
        while (Vector3.Distance(ball.transform.position, tarPos) > 0.2f)
        {
            ball.transform.position = Vector3.MoveTowards(ball.transform.position, tarPos, Time.deltaTime * 4f);
            yield return null;
        }

        Debug.Log("BallMoveOver");
        ball.transform.parent = bathpool.transform;
        bathpool.Despawn(ball);
        ball = null;
        SoundManager.instance.PlayingSound(SoundManager.SoundType.SOUND_BATH_ENERGYBALL_IN);
        UIManager.GetInstance().ShowWindow(WindowID.WindowID_Scan, new ShowWindowData(new object[] {new Action(() =>
        {
            UIManager.GetInstance().ShowWindow(WindowID.WindowID_Bath_Bubble,new ShowWindowData(needPlay));
        }),new Action(() =>
        {
            UIManager.GetInstance().ShowWindow(WindowID.WindowID_Bath,new ShowWindowData(false));
            HideBubbleGun();
            selectItemList.Clear();
        })}));
    }

    /// <summary>
    /// Fires one bubble from the gun's "shootPos" child while shots remain; once the count reaches
    /// 0 a click does nothing.
    /// </summary>
    private void OnClickBubbleGun(GameObject o)
    {
        if (bubbleLeftCnt > 0)
        {
            
            SoundManager.instance.PlayingSound(SoundManager.SoundType.SOUND_BATH_BUBBLE_SHOOT);
            
            Transform bubble = bathpool.Spawn(bathpool.prefabs["Bubble"],
                bubbleGun.transform.Find("shootPos").transform.position,
                Quaternion.identity);
            bubble.GetComponent<BubbleAI>().MoveToPet(bubbleLeftCnt);
            bubbleList.Add(bubble);                
            bubbleLeftCnt--;
            
        }
    }


    /// <summary>
    /// Pressing ends the bob, because GunFloat's bubble loop exits when isPressBubbleGun turns
    /// true, and restarts the auto-fire loop; stopping it first keeps two copies from running.
    /// Releasing stops auto-fire and restarts bobbing if no bob loop is active.
    /// </summary>
    private void OnPressBubbleGun(GameObject o, bool isPressed)
    {
        isPressBubbleGun = isPressed;
        
        if (isPressed)
        {
            StopCoroutine("PressBubble");
            StartCoroutine("PressBubble");
        }
        else
        {
            StopCoroutine("PressBubble");
            if (!isFloatStart)
            {
                StartCoroutine("GunFloat", bubbleGun);
            }
        }

    }


    /// <summary>
    /// Press state of the bubble gun, read by GunFloat to end the bob loop.
    /// </summary>
    private bool isPressBubbleGun = false;



    /// <summary>
    /// 按下射击时，每隔1s发射一个泡泡
    /// </summary>
    /// <returns></returns>
    private IEnumerator PressBubble()
    {
        // Waits half a second before and after each shot, so the first bubble leaves 0.5 s after
        // pressing and later ones one second apart; holding with 12 shots empties the gun in about
        // 12 seconds, and the loop ends at 0.
        while (bubbleLeftCnt > 0)
        {
            yield return new WaitForSeconds(0.5f);
            SoundManager.instance.PlayingSound(SoundManager.SoundType.SOUND_BATH_BUBBLE_SHOOT);
            Transform bubble = bathpool.Spawn(bathpool.prefabs["Bubble"],
                bubbleGun.transform.Find("shootPos").transform.position,
                Quaternion.identity);
            bubble.GetComponent<BubbleAI>().MoveToPet(bubbleLeftCnt);
            bubbleList.Add(bubble);
            bubbleLeftCnt--;
            yield return new WaitForSeconds(0.5f);
        }
    }

    /// <summary>
    /// Despawns every tracked bubble and empties the list; an empty list is left as it is.
    /// </summary>
    public void HideBubble()
    {
        if (bubbleList.Count > 0)
        {
            for (int i = 0; i < bubbleList.Count; i++)
            {
                bathpool.Despawn(bubbleList[i]);
            }
            
            bubbleList.Clear();
        }
    }

    /// <summary>
    /// Shows the pot with the bar and both item slots hidden, so the selection step in OnMessage
    /// has to reveal them again.
    /// </summary>
    public void ShowGuo()
    {
        bar.gameObject.SetActive(false);
        item_1.gameObject.SetActive(false);
        item_2.gameObject.SetActive(false);
        guo.gameObject.SetActive(true);
    }

    public void HideGuo()
    {
        guo.gameObject.SetActive(false);
    }

    /// <summary>
    /// Stops bobbing, then plays the gun's position tween backward; only when it finishes are the
    /// gun and any energy ball despawned, the fields cleared and onComplete called. With no gun
    /// present nothing happens and onComplete is not called. Stopping by name ends every GunFloat
    /// on this object, including the flush gun's, and leaves the bob offset of that moment in
    /// place.
    /// </summary>
    public void HideBubbleGun(Action onComplete = null)
    {
        if (bubbleGun != null)
        {
            
                isFloatStart = false;
                StopCoroutine("GunFloat");
            
            bubbleGun.transform.GetComponent<TweenPosition>().SetOnFinished(new EventDelegate(() =>
            {
                // Moves the gun from the AR camera back under the pool before despawning, so the
                // pooled instance no longer follows the camera.
                bubbleGun.transform.parent = bathpool.transform;
                bathpool.Despawn(bubbleGun);
                if (ball != null)
                {
                    ball.transform.parent = bathpool.transform;
                    bathpool.Despawn(ball);
                    ball = null;
                }
                bubbleGun = null;
                if (onComplete != null)
                {
                    onComplete();
                }

            }));
            bubbleGun.transform.GetComponent<TweenPosition>().PlayReverse();
        }
    }

    /// <summary>
    /// Flush and bar touch state: ready is set when the gun's forward tween ends, hit flush gun
    /// marks a touch that began on the gun, and hit bar marks one that began on the pot's bar.
    /// </summary>
    private bool isFlushGunReady = false;
    private bool isHitBar = false;
    private bool isHitFlushGun = false;

    /// <summary>
    /// isHot tracks whether steam is shown for the current temperature; isWaterOnPet tracks whether
    /// the stream is shortened to a pet hit.
    /// </summary>
    private bool isHot = false;
    private bool isSuperHot = false;
    private bool isWaterOnPet = false;

    /// <summary>
    /// Screen depth and world offset captured when a drag begins, so the dragged object keeps its
    /// grab point under the finger.
    /// </summary>
    private Vector3 _vec3TargetScreenSpace;
    private Vector3 _vec3MouseScreenSpace;
    private Vector3 _vec3Offset;

    /// <summary>
    /// Stops bobbing and plays the gun's tween backward; when it finishes the gun goes back to the
    /// pool, the field is cleared and ready and hit are reset, so Update ignores the stream until
    /// StartFlushLogic runs again. With no gun present onComplete is not called.
    /// </summary>
    public void HideFlushGun(Action onComplete = null)
    {
        if (flushGun != null)
        {
            isFloatStart = false;
            StopCoroutine("GunFloat");
            
            flushGun.transform.GetComponent<TweenPosition>().SetOnFinished(new EventDelegate(() =>
            {
                // Moves the gun from the AR camera back under the pool before despawning it.
                flushGun.transform.parent = bathpool.transform;
                bathpool.Despawn(flushGun);
                flushGun = null;
                isFlushGunReady = false;
                isHitFlushGun = false;


                if (onComplete != null)
                {
                    onComplete();
                }

            }));
            flushGun.transform.GetComponent<TweenPosition>().PlayReverse();
        }
    }

    private Vector3 lastPos;

    private Vector3 lastModelPos;


    private RaycastHit hitInfo;

    private Vector3 circleStartPos;

    /// <summary>
    /// Circles recognized on the bar; ten of them end the pot phase, and the count then resets.
    /// </summary>
    private int drawCircleCnt = 0;

    /// <summary>
    /// Circle recognizer fed with touch positions during a bar drag.
    /// </summary>
    private FigureGesture fg;

    private Touch touch;

    /// <summary>
    /// Mirrors effFog's active state so Update calls SetActive only when the temperature crosses 5.
    /// </summary>
    private bool isFogOn = false;

    private RaycastHit hit;

    /// <summary>
    /// Toggles fog by temperature, then handles each touch not over the UI by phase. Began checks
    /// for a grab on the bar or the flush gun; Moved or Stationary drags the bar and counts
    /// circles, or aims the held stream; Ended releases both. Touch state lives in shared fields,
    /// so all fingers feed the same bar and gun flags.
    /// </summary>
    private void Update()
    {
        if (waterTemperature==5)
        {
            if (!isFogOn)
            {
                effFog.SetActive(true);
                isFogOn = true;
            }
        }
        else
        {
            if (isFogOn)
            {
                effFog.SetActive(false);
                isFogOn = false;
            }
        }


        for (int i = 0; i < Input.touchCount; i++)
        {
            if (UICamera.isOverUI)
            {
                continue;
            }

            Ray ray;
            if (Input.GetTouch(i).phase == TouchPhase.Began)
            {
                ray = UICamera.currentCamera.ScreenPointToRay(Input.GetTouch(i).position);
                // Picks the bar through UICamera.currentCamera on layer "Bar" with tag "Bar"; the
                // offset stores how far the bar's center sits from the finger at the bar's screen
                // depth.
                if (Physics.Raycast(ray.origin, ray.direction, out hitInfo,
                        Mathf.Infinity, 1 << LayerMask.NameToLayer("Bar")) && hitInfo.collider.CompareTag("Bar"))
                {
                    isHitBar = true;
                    _vec3TargetScreenSpace = Camera.main.WorldToScreenPoint(bar.transform.position);
                    _vec3MouseScreenSpace = new Vector3(Input.GetTouch(i).position.x, Input.GetTouch(i).position.y, _vec3TargetScreenSpace.z);
                    _vec3Offset = (bar.transform.position - Camera.main.ScreenToWorldPoint(_vec3MouseScreenSpace));
                    // The gesture recorder is reset and seeded with the first point, and
                    // circleStartPos anchors the closure test in the move step.
                    fg.Init();
                    fg.swipeDatas.Add(Input.GetTouch(i).position);
                    circleStartPos = Input.GetTouch(i).position;
                }
                // Grabbing the flush gun starts the stream at once, even before the gun is ready;
                // the drag-time steam updates and bubble popping wait for isFlushGunReady.
                if (Physics.Raycast(ray.origin, ray.direction, out hitInfo,
                        Mathf.Infinity, 1 << LayerMask.NameToLayer("Gun")) && hitInfo.collider.CompareTag("FlushGun") && !UICamera.isOverUI)
                {
                    lastPos = Input.GetTouch(i).position;
                    isHitFlushGun = true;
                    
                    // This sound is stopped on touch end and in CompleteFun.
                    SoundManager.instance.PlayingSound(SoundManager.SoundType.SOUND_BATH_FLUSH_SHOOT,true);
                    
                    waterObj.SetActive(true);
                    // The stream starts at full SHOOT_RANGE length and is shortened below if the
                    // gun points at a pet.
                    waterObj.transform.localScale = new Vector3(waterObj.transform.localScale.x,
                        waterObj.transform.localScale.y, SHOOT_RANGE);
                    shape.box = new Vector3(0, SHOOT_RANGE, 0);
                    
                    {
                        // At 4 or more steam shows along the stream; below 4 every steam flag is
                        // cleared.
                        if (waterTemperature >= 4)
                        {
                            smokeObj.SetActive(true);
                            isHot = true;
                        }
                        else
                        {
                            smokeObj.SetActive(false);
                            isHot = false;
                            isSuperHot = false;
                        }
                    }


                    _vec3TargetScreenSpace = Camera.main.WorldToScreenPoint(flushGun.transform.position);
                    _vec3MouseScreenSpace = new Vector3(Input.GetTouch(i).position.x, Input.GetTouch(i).position.y, _vec3TargetScreenSpace.z);
                    _vec3Offset = (flushGun.transform.position - Camera.main.ScreenToWorldPoint(_vec3MouseScreenSpace));

                    // Casts up to 100 units along the gun's forward axis against layer "Pet"; on a
                    // "pet" tag the stream, the smoke box and the end steam are set to the hit
                    // distance. Example: a hit 3.2 units away gives water z scale 3.2, a box of
                    // (0, 3.2, 0) and end steam at local z 3.2.
                    if (Physics.Raycast(flushGun.transform.position, flushGun.transform.TransformDirection(Vector3.forward), out hit,
                        100, 1 << LayerMask.NameToLayer("Pet")))
                    {
                        if (hit.collider.CompareTag("pet"))
                        {
                            PlatformTools.WellevelEventSend(InternalMsgManager._WellevelEvent.Evt_ShowerShoot);
                            waterObj.transform.localScale = new Vector3(waterObj.transform.localScale.x,
                                waterObj.transform.localScale.y, Vector3.Distance(hit.point, flushGun.transform.position));
                            shape.box = new Vector3(0, Vector3.Distance(hit.point, flushGun.transform.position), 0);
                            smokeObj_end.transform.localPosition = new Vector3(smokeObj_end.transform.localPosition.x,
                                smokeObj_end.transform.localPosition.y, Vector3.Distance(hit.point, flushGun.transform.position));
                            shuihuaObj.SetActive(true);
                            isWaterOnPet = true;

                            {
                                // isHot was just set from the temperature, so at 4 or more this
                                // reaches the second branch and shows end steam, while below 4
                                // isHot is already false and nothing changes.
                                if (waterTemperature >= 4)
                                {
                                    if (!isHot)
                                    {
                                        smokeObj_end.SetActive(true);
                                        isHot = true;
                                    }
                                    else if (isWaterOnPet)
                                    {
                                        smokeObj_end.SetActive(true);
                                    }
                                }
                                else
                                {
                                    if (isHot)
                                    {
                                        smokeObj_end.SetActive(false);
                                        isHot = false;
                                        if (isWaterOnPet)
                                        {
                                            smokeObj_end.SetActive(false);
                                        }
                                    }
                                }
                            }
                        }
                    } else if (isWaterOnPet)
                    {
                        // The stream left the pet: restore full length and hide the end steam.
                        waterObj.transform.localScale = new Vector3(waterObj.transform.localScale.x, waterObj.transform.localScale.y, SHOOT_RANGE);
                        shape.box = new Vector3(0, SHOOT_RANGE, 0);
                        smokeObj_end.SetActive(false);
                        isWaterOnPet = false;
                    }
                }
            }
            else if (Input.GetTouch(i).phase == TouchPhase.Moved || Input.GetTouch(i).phase == TouchPhase.Stationary)
            {
                if (isHitBar)
                {
                    // Uses the bar's screen depth stored when the touch began, so the bar stays at
                    // that depth under the finger.
                    _vec3MouseScreenSpace = new Vector3(Input.GetTouch(i).position.x, Input.GetTouch(i).position.y,
                        _vec3TargetScreenSpace.z);
                    bar.transform.position = Camera.main.ScreenToWorldPoint(_vec3MouseScreenSpace) + _vec3Offset;

                    // Each move sample is recorded; the closure test runs once the finger is back
                    // within 40 pixels of circleStartPos after more than 8 samples.
                    fg.swipeDatas.Add(Input.GetTouch(i).position);

                    if (Vector3.Distance(Input.GetTouch(i).position, circleStartPos) < 40 &&
                        fg.swipeDatas.Count > 8)
                    {
                        // Whether or not a circle is recognized, the samples are cleared and the
                        // anchor moves to the current point, so each loop is judged on its own.
                        fg.Motion();
                        if (fg.isCircle)
                        {
                            fg.swipeDatas.Clear();
                            circleStartPos = Input.GetTouch(i).position;
                            // The tenth circle closes the pot and starts the bubble phase through
                            // the singleton, and the counter is reset for a later round.
                            if (++drawCircleCnt >= 10)
                            {
                                HideGuo();
                                
                                UIManager.GetInstance().HideWindow(WindowID.WindowID_Bath);
                                instance.StartBubbleLogic();
                                drawCircleCnt = 0;
                            }
                        }
                        else
                        {
                            fg.swipeDatas.Clear();
                            circleStartPos = Input.GetTouch(i).position;
                        }
                    }

                    ray = ARManager.instance.arcam.ScreenPointToRay(Input.GetTouch(i).position);
                    if (Physics.Raycast(ray.origin, ray.direction, out hitInfo,
                        Mathf.Infinity, 1 << LayerMask.NameToLayer("Bar")) && hitInfo.collider.CompareTag("Bar"))
                    {

                    }
                } // end of isHitBar

                // The held stream updates only once the gun is ready; steam follows temperature
                // changes while the finger stays down.
                if (isHitFlushGun && isFlushGunReady)
                {
                    lastModelPos = ARManager.instance.ARWorldPointToScreen(flushGun.transform.position);

                    if (waterTemperature >= 4)
                    {
                        if (!isHot)
                        {
                            smokeObj.gameObject.SetActive(true);
                            isHot = true;
                        }
                    }
                    else
                    {
                        if (isHot)
                        {
                            smokeObj.gameObject.SetActive(false);
                            isHot = false;
                        }
                    }

                    // A cast on layer "Guo" up to 100 units pops a "Bubble" hit with effect and
                    // sound, returns it to the pool, drops it from bubbleList and decrements the
                    // on-pet count. Reaching exactly 0 finishes the bath. At most one bubble pops
                    // per touch per frame.
                    if (Physics.Raycast(flushGun.transform.position, flushGun.transform.TransformDirection(Vector3.forward), out hit,
                        100, 1 << LayerMask.NameToLayer("Guo")))
                    {
                        if (hit.collider.CompareTag("Bubble"))
                        {
                            GameObject eff = Instantiate(effBubbleBoom, Vector3.zero, Quaternion.identity);
                            eff.transform.position = hit.collider.transform.position;
                            SoundManager.instance.PlayingSound(SoundManager.SoundType.SOUND_BATH_BUBBLE_BOOM);
                            bathpool.Despawn(hit.collider.transform);
                            bubbleList.Remove(hit.collider.transform);
                            if (--bubbleLeftOnPetCnt == 0)
                            {
                                CompleteFun();
                            }
                        }
                    } 
                    
                    if (Physics.Raycast(flushGun.transform.position, flushGun.transform.TransformDirection(Vector3.forward), out hit,
                             100, 1 << LayerMask.NameToLayer("Pet")))
                        {
                            if (hit.collider.CompareTag("pet"))
                            {
                                PlatformTools.WellevelEventSend(InternalMsgManager._WellevelEvent.Evt_ShowerShoot);
                                // Unlike the Began step, the length is set only on the frame the
                                // stream first lands on the pet and keeps that distance while it
                                // stays there.
                                if (!isWaterOnPet)
                                {
                                    waterObj.transform.localScale = new Vector3(waterObj.transform.localScale.x,
                                        waterObj.transform.localScale.y, Vector3.Distance(hit.point, flushGun.transform.position));
                                    shape.box = new Vector3(0, Vector3.Distance(hit.point, flushGun.transform.position), 0);
                                    smokeObj_end.transform.localPosition = new Vector3(smokeObj_end.transform.localPosition.x,
                                        smokeObj_end.transform.localPosition.y, Vector3.Distance(hit.point, flushGun.transform.position));
                                    shuihuaObj.SetActive(true);
                                    isWaterOnPet = true;

                                    {
                                        // isHot already matches the temperature from the steam
                                        // step above, so at 4 or more the end steam shows, and
                                        // below 4 nothing changes.
                                        if (waterTemperature >= 4)
                                        {
                                            if (!isHot)
                                            {
                                                smokeObj_end.SetActive(true);
                                                isHot = true;
                                            }
                                            else if (isWaterOnPet)
                                            {
                                                smokeObj_end.SetActive(true);
                                            }
                                        }
                                        else
                                        {
                                            if (isHot)
                                            {
                                                smokeObj_end.SetActive(false);
                                                isHot = false;
                                                if (isWaterOnPet)
                                                {
                                                    smokeObj_end.SetActive(false);
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }else if (isWaterOnPet)
                        {
                            {
                                // The stream left the pet: restore full length and hide the end
                                // steam.
                                waterObj.transform.localScale = new Vector3(waterObj.transform.localScale.x, waterObj.transform.localScale.y, SHOOT_RANGE);
                                shape.box = new Vector3(0, SHOOT_RANGE, 0);
                                smokeObj_end.SetActive(false);
                                isWaterOnPet = false;
                            }
                        }
                    lastPos = Input.GetTouch(i).position;
                } //end of isHitFlushGun && isFlushGunReady
            }
            else if (Input.GetTouch(i).phase == TouchPhase.Ended)
            {
                if (isHitBar)
                {
                    // The final point is added and the gesture evaluated, but the result is not
                    // acted on; only circles recognized while moving are counted.
                    fg.swipeDatas.Add(Input.GetTouch(i).position);
                    fg.Motion();
                    if (fg.isCircle)
                    {
                    }
                }

                if (isHitFlushGun)
                {
                    // Releasing the gun turns off the water and stream steam, stops the sound and
                    // restarts bobbing if none is running.
                    waterObj.SetActive(false);
                    smokeObj.SetActive(false);
                    SoundManager.instance.StopSound(SoundManager.SoundType.SOUND_BATH_FLUSH_SHOOT);
                    isHitFlushGun = false;
                    
                    if (!isFloatStart)
                    {
                        StartCoroutine("GunFloat",flushGun);
                    }
                }
                // Both grab flags clear on any touch end, even one from a finger that grabbed
                // nothing.
                isHitBar = false;
                isHitFlushGun = false;
            }
        }

    }

    void CompleteFun()
    {
        // Ends the bath: sends the event for the current emotion, stops pet collisions and plays
        // the star effect 10 units in front of the AR camera. It then saves the bath energy,
        // broadcasts "BathSuccess" with the same value, stops the stream sound and retracts the
        // flush gun. CalcEnergyValue runs twice, and with unchanged emotion and pet level both
        // calls give the same number.
        SendBleCmd(emotion);
        Debug.Log("清洗完成");
        ARManager.instance.StopPetCollider();
        //播放星星闪烁的特效
        GameObject effTemp = Instantiate(effBathComplete, Vector3.zero, Quaternion.identity);
        effTemp.transform.parent = ARManager.instance.arcam.transform;
        effTemp.transform.position = ARManager.instance.arcam.transform.TransformPoint(Vector3.forward * 10);
        SoundManager.instance.PlayingSound(SoundManager.SoundType.SOUND_BATH_STAR_BLINK);
        //计算并保存洗澡获得的能量值
        GameData.SaveEnergy(UIMain.FunType.Fun_Bath,CalcEnergyValue());

        Facade.Instance.SendMessageCommand("BathSuccess", CalcEnergyValue());
        SoundManager.instance.StopSound(SoundManager.SoundType.SOUND_BATH_FLUSH_SHOOT);
        HideFlushGun();
    }

    void SendBleCmd(ConfigData.Emotion type)
    {
        // Maps each of the five emotions to its platform event; any other value sends nothing.
        switch (type)
        {
            //爽
            case ConfigData.Emotion.Happy:
                PlatformTools.WellevelEventSend(InternalMsgManager._WellevelEvent.Evt_ShowerLike);
                break;
            //超爽
            case ConfigData.Emotion.Vhappy:
                PlatformTools.WellevelEventSend(InternalMsgManager._WellevelEvent.Evt_ShowerBest);
                break;
            //一般爽
            case ConfigData.Emotion.Normal:
                PlatformTools.WellevelEventSend(InternalMsgManager._WellevelEvent.Evt_ShowerNormal);
                break;
            //不爽
            case ConfigData.Emotion.Unhappy:
                PlatformTools.WellevelEventSend(InternalMsgManager._WellevelEvent.Evt_ShowerUnLike);
                break;
            //超不爽
            case ConfigData.Emotion.Vunhappy:
                PlatformTools.WellevelEventSend(InternalMsgManager._WellevelEvent.Evt_ShowerDisgust);
                break;
        }
    }

    /// <summary>
    /// 计算洗澡获取的能量值
    /// </summary>
    /// <returns>洗澡获取的能量值</returns>
    int CalcEnergyValue()
    {
        // Uses the first energy config row whose level equals the pet's current level. The base is
        // bathBaseRatio × level: Happy keeps it, Vhappy adds one level, and Normal, Unhappy and
        // Vunhappy subtract one, two and three levels. Example: ratio 5 and level 3 give a base of
        // 15, so 18, 15, 12, 9 and 6 from very happy down to very unhappy. No matching row or an
        // unlisted emotion gives 0, and a ratio below 3 makes Vunhappy negative (ratio 2, level 3
        // gives −3).
        int resValue = 0;
        GameData.Player curPlayerData = GameData.curPlayer;
        for (int i = 0; i < ConfigData.instance.energyConfig.Count; i++)
        {
            if (ConfigData.instance.energyConfig[i].level == curPlayerData.mPet.GetLvByType(curPlayerData.mPet.charType))
            {
                var configData = ConfigData.instance.energyConfig[i];
                if (emotion == ConfigData.Emotion.Happy)
                {
                    resValue = configData.bathBaseRatio * configData.level;
                }
                else if (emotion == ConfigData.Emotion.Vhappy)
                {
                    resValue = configData.bathBaseRatio * configData.level + configData.level;
                }
                else if (emotion == ConfigData.Emotion.Normal)
                {
                    resValue = configData.bathBaseRatio * configData.level - configData.level;
                }
                else if (emotion == ConfigData.Emotion.Unhappy)
                {
                    resValue = configData.bathBaseRatio * configData.level - 2 * configData.level;
                }
                else if (emotion == ConfigData.Emotion.Vunhappy)
                {
                    resValue = configData.bathBaseRatio * configData.level - 3 * configData.level;
                }
                else
                {
                    resValue = 0;
                }
                break;
            }
        }

        return resValue;
    }

    void IView.OnMessage(IMessage message)
    {
        // Handles "SelectBathItem" with a body of { int item id, bool selected }. Selecting adds
        // the id only while fewer than two are stored, so a repeated id can fill both slots;
        // deselecting removes every copy. Slots are shown by count, not by id, and the bar appears
        // only with two choices. Example: select 3 then 5 and both slots and the bar show;
        // deselect 3 and slot 1 stays while slot 2 and the bar hide.
        switch (message.Name)
        {
            case "SelectBathItem":
                object[] array = (object[])message.Body;
                if ((bool)array[1])
                {
                    if (selectItemList.Count < 2)
                    {
                        selectItemList.Add((int)array[0]);
                    }
                }else
                {
                    for (int i = selectItemList.Count - 1; i >= 0; i--)
                    {
                        if (selectItemList[i] == (int)array[0])
                        {
                            selectItemList.RemoveAt(i);
                        }
                    }
                    
                }
                int j = 0;
                
                for (j = 0; j < selectItemList.Count; j++)
                {
                    itemList[j].gameObject.SetActive(true);
                }
                
                for (; j < 2; j++)
                {
                    itemList[j].gameObject.SetActive(false);
                }
                bar.gameObject.SetActive(selectItemList.Count >= 2);
                break;
        }
    }

    public void DespawnAll()
    {
        spawnpool.DespawnAll();
    }
    
    // Use this for initialization
    void Start()
    {
        // Clears the lists, fetches the bath pool, spawns the pot at the prefab's own pose and
        // caches its bar and slot children; slot order matters because OnMessage shows index 0
        // first.
        itemList.Clear();
        selectItemList.Clear();
        bathpool = PoolManager.Pools["BathPool"];
        guo = bathpool.Spawn(bathpool.prefabs["Guo"], bathpool.prefabs["Guo"].transform.position, bathpool.prefabs["Guo"].transform.rotation);
        bar = guo.transform.Find("Bar");
        item_1 = guo.transform.Find("Item_1");
        item_2 = guo.transform.Find("Item_2");
        itemList.Add(item_1);
        itemList.Add(item_2);
    }
}
