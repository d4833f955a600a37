/*
 * Runs one creature object as a per-frame state machine. Update reads the externally set flags
 * canBeCollect and isHitByGun, picks an ElfinState and swaps between the creature and ball models,
 * then DoAIBehaviour moves the object for that state. Holding the gun on it for over two seconds
 * pulls it into the gun, where it returns to the "Elfin" pool and a catch message is sent. When it
 * cannot be collected it is thrown along an arc from the gun to the AR target and despawned on
 * landing.
 */
using UnityEngine;
using PathologicalGames;

public class ElfinAI : MonoBehaviour
{
    public enum ElfinState
    {
        None,
        RandomMove,
        Shake,
        MoveToGun,
        BackToAim,
        JumpToPet
    }
    public enum ElfinModelState
    {
        None,
        Ball_Type,
        Elfin_Type,
    }

    /// <summary>
    /// Seconds of continuous gun contact needed before the pull to the gun starts; the speeds below
    /// are in world units per second.
    /// </summary>
    const float COLLECT_NEED_TIME = 2f;
    const float SPEED_MOVE_TO_GUN = 16f;
    const float SPEED_RANDOM_MOVE = 2f;
    const float SPEED_BACK_TO_AIM = 30f;
    /// <summary>
    /// Flight duration in seconds and vertical acceleration used to aim the arc; with 1.5 and -20
    /// the launch gets an extra 15 upward, so gravity brings it back to the start height after 1.5
    /// s.
    /// </summary>
    public float time = 1.5f;
    public float g = -20f;
    public float slideDis = 100f;

    [HideInInspector]
    public GameObject target;
    [HideInInspector]
    public ElfinState elfinState = ElfinState.RandomMove;
    [HideInInspector]
    public bool canBeCollect;
    public int elfinType;
    public GameObject ElfinObj, BallObj;
    public bool isHitByGun;
    float hitTime;
    Transform pointA;
    Transform pointB;
    Vector3 foodPlacePos;
    Vector3 tarScale = Vector3.zero;
    ElfinModelState modelState = ElfinModelState.Elfin_Type;

    Vector3 srcPos, tarPos;
    Vector3 speed;
    Vector3 Gravity;
    bool dropped;
    /// <summary>
    /// Seconds elapsed in the current jump; it accumulates and drives both the gravity term and the
    /// landing check.
    /// </summary>
    public float dTime;


    //震动参数
    Vector3 originPosition;
    Quaternion originRotation;
    public float shake_decay;
    public float shake_intensity;


    // Use this for initialization
    void Start()
    {
        pointA = GunLogic.instance.gun.transform;
        pointB = ARManager.instance.target.transform;

        // Solves for a launch velocity that reaches pointB after time seconds: horizontal parts
        // are distance over time, and the vertical part adds -0.5*g*time to cancel gravity, e.g. a
        // rise of 3 gives 3/1.5 + 15 = 17.
        speed = new Vector3((pointB.position.x - pointA.position.x) / time, (pointB.position.y - pointA.position.y) / time - 0.5f * g * time, (pointB.position.z - pointA.position.z) / time);

        Gravity = Vector3.zero;
    }


    /// <summary>
    /// Records the model state and shows exactly one of the two child objects; None only records
    /// the state and leaves both as they are.
    /// </summary>
    public void SetModelState(ElfinModelState type)
    {
        modelState = type;

        if (type == ElfinModelState.Ball_Type)
        {
            ElfinObj.SetActive(false);
            BallObj.SetActive(true);
        }
        else if (type == ElfinModelState.Elfin_Type)
        {
            ElfinObj.SetActive(true);
            BallObj.SetActive(false);
        }
    }

    // Update is called once per frame
    void Update()
    {
        // When collecting is off, the jump replaces whatever state was active, including a pull in
        // progress.
        if (canBeCollect)
        {
            if (isHitByGun)
            {
                // MoveToGun and BackToAim run to completion, so gun contact neither restarts nor
                // extends them.
                if (elfinState != ElfinState.MoveToGun && elfinState != ElfinState.BackToAim)
                {
                    hitTime += Time.deltaTime;
                    // The shake centres on where the creature was when it was first hit.
                    if (elfinState != ElfinState.Shake)
                    {
                        originPosition = transform.position;
                        originRotation = transform.rotation;
                    }
                    elfinState = ElfinState.Shake;

                    if (modelState == ElfinModelState.Elfin_Type)
                    {
                        SetModelState(ElfinModelState.Ball_Type);
                    }
                }
            }
            else
            {
                // Losing contact resets the timer, so the two seconds must be continuous; at 60
                // frames per second that is about 121 hit frames.
                hitTime = 0;

                if (elfinState != ElfinState.MoveToGun && elfinState != ElfinState.BackToAim)
                {
                    elfinState = ElfinState.RandomMove;
                    hitTime = 0;

                    if (modelState == ElfinModelState.Ball_Type)
                    {
                        SetModelState(ElfinModelState.Elfin_Type);
                    }
                }
            }

            // hitTime can only be above zero here while the gun is on the creature, since the
            // other branch zeroes it first; it is cleared on switching so a later hit starts
            // counting from zero.
            if (hitTime > COLLECT_NEED_TIME)
            {
                elfinState = ElfinState.MoveToGun;
                hitTime = 0;

                if (modelState == ElfinModelState.Elfin_Type)
                {
                    SetModelState(ElfinModelState.Ball_Type);
                }
            }
        }
        else
        {
            elfinState = ElfinState.JumpToPet;

            if (modelState == ElfinModelState.Elfin_Type)
            {
                SetModelState(ElfinModelState.Ball_Type);
            }
        }

        DoAIBehaviour();
    }

    bool CheckElfin()
    {
        // Random.Range with integer bounds excludes the upper bound, so this is true about half
        // the time.
        return (Random.Range(0, 2) == 0) ? true : false;
    }

    void DoAIBehaviour()
    {
        switch (elfinState)
        {
            case ElfinState.RandomMove:
                {
                    // With no target the creature stays still in this state.
                    if (target != null)
                    {
                        transform.LookAt(target.transform);
                        transform.Translate(Vector3.forward * Time.deltaTime * SPEED_RANDOM_MOVE, Space.Self);
                    }
                    break;
                }
            case ElfinState.Shake:
                {
                    // The origin is kept from the first frame of the shake, so the jitter stays
                    // around that point.
                    shake_intensity = 0.1f;
                    shake_decay = 0.002f;

                    Shake();
                    break;
                }
            case ElfinState.MoveToGun:
                {
                    transform.LookAt(GunLogic.instance.gun.transform);
                    transform.Translate(Vector3.forward * Time.deltaTime * SPEED_MOVE_TO_GUN, Space.Self);
                    // Arrival within one unit ends the pull: both this object and its target go
                    // back to the pool, and the catch is reported with elfinType.
                    if (Vector3.Distance(transform.position, GunLogic.instance.gun.transform.position) < 1f)
                    {
                        elfinState = ElfinState.None;
                        SpawnPool pool = PathologicalGames.PoolManager.Pools["Elfin"];
                        pool.Despawn(this.transform);
                        pool.Despawn(target.transform);

                        Facade.Instance.SendMessageCommand("CatchElfinRight", elfinType);
                        SoundManager.instance.PlayingSound(SoundManager.SoundType.SOUND_CURE_ENERGY_IN);
                    }
                    break;
                }
            case ElfinState.BackToAim:
                {
                    if (modelState == ElfinModelState.Ball_Type)
                    {
                        SetModelState(ElfinModelState.Elfin_Type);
                    }

                    // Point 20 units ahead of the GunLogic object along its forward axis,
                    // recomputed each frame so it follows the gun.
                    Vector3 tarPos = GunLogic.instance.transform.TransformPoint(Vector3.forward * 20f);

                    // MoveTowards caps the step at 30 units per second and does not overshoot the
                    // point.
                    transform.position = Vector3.MoveTowards(transform.position, tarPos, Time.deltaTime * SPEED_BACK_TO_AIM);

                    if (Vector3.Distance(transform.position, tarPos) < 1f)
                    {
                        elfinState = ElfinState.RandomMove;
                    }

                    break;
                }
            case ElfinState.JumpToPet:
                {
                    pointA = GunLogic.instance.gun.transform;
                    pointB = ARManager.instance.target.transform;

                    // Velocity is solved again each frame from the current gun and target
                    // positions, so the arc follows them if they move.
                    speed = new Vector3((pointB.position.x - pointA.position.x) / time, (pointB.position.y - pointA.position.y) / time - 0.5f * g * time, (pointB.position.z - pointA.position.z) / time);

                    Gravity = Vector3.zero;

                    Vector3 srcPos = GunLogic.instance.gun.transform.position, tarPos = ARManager.instance.target.transform.position;

                    // Vertical fall speed grows linearly with dTime; adding it each frame
                    // accumulates gravity over the flight.
                    Gravity.y = g * (dTime += Time.deltaTime);

                    transform.Translate(speed * Time.deltaTime);		// S1=vt
                    transform.Translate(Gravity * Time.deltaTime);      // S2 = 0.5*gt*t

                    // Lands when within one unit of the target, or, after time minus 0.5 seconds
                    // (1 s with defaults), once below the target's height.
                    if (Vector3.Distance(transform.position, tarPos) < 1f || (dTime > time - 0.5f && transform.position.y < tarPos.y))
                    {
                        elfinState = ElfinState.None;
                        SpawnPool pool = PathologicalGames.PoolManager.Pools["Elfin"];
                        pool.Despawn(this.transform);

                        Debug.Log("JUMP TO PET FINISH");

                        PlatformTools.WellevelEventSend(InternalMsgManager._WellevelEvent.Evt_CureShoot);
                        Facade.Instance.SendMessageCommand("CureInjectOneTimesFinish", null);
                    }
                    break;
                }
            default:
                break;
        }
    }

    void Shake()
    {
        // Each frame picks a fresh offset within a sphere of radius shake_intensity around the
        // saved origin, and moves each rotation component by up to a fifth of that intensity (0.02
        // at 0.1).
        transform.position = originPosition + Random.insideUnitSphere * shake_intensity;
        transform.rotation = new Quaternion(
            originRotation.x + Random.Range(-shake_intensity, shake_intensity) * .2f,
            originRotation.y + Random.Range(-shake_intensity, shake_intensity) * .2f,
            originRotation.z + Random.Range(-shake_intensity, shake_intensity) * .2f,
            originRotation.w + Random.Range(-shake_intensity, shake_intensity) * .2f);
    }
}
