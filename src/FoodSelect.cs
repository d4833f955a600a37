/*
 * Shows the foods of one type on a rotating ring of 3D models. The player drags to spin the ring
 * and taps a food either to buy it or to feed it to the pet in AR, and the class also works out
 * the energy that feeding gives. ChangeType rebuilds the ring through ChangeTableFood, after an
 * exit slide if the ring is on screen. The EnterScreen coroutine slides the ring in and then
 * installs ScreenUpdate as the per-frame handler through the OnUpdate event. Visible foods form a
 * doubly linked chain of FoodItem nodes over tableFoods. Models, plates and marker objects are
 * taken from stacks held in fields and are pushed back onto them when recycled.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class FoodSelect : MonoBehaviour
{
    /// <summary>
    /// Camera used for every screen-edge test (WorldToScreenPoint) and every tap raycast on the
    /// ring. It is turned off while the AR feed flow runs, and the scan window's restore action
    /// puts its pose back.
    /// </summary>
    public Camera foodCam;
    /// <summary>
    /// SetBuyCam turns this camera on and parents it under the clicked food's root for a close-up.
    /// HideBuyCam detaches it and turns it off again.
    /// </summary>
    public Camera buyCam;
    [SerializeField]
    private Transform flashPoolObj;
    [SerializeField]
    private GameObject shadowCam1, shadowCam2;
    [SerializeField]
    private GameObject unLockFoodPreb, platePreb, flashPreb, tagNewPreb, unbuyPreb;
    [SerializeField]
    private Vector3 anchorPoint = new Vector3(0, 0, 0);
    [SerializeField]
    private Vector3 startPos = new Vector3(0, -0.5f, -1);
    [SerializeField]
    private float deltaSpeed = 10f, smooth = 10f, foodPlaceRadius = 1.265f, foodInterval = 0.1f, reverseStrength = 10f, noLoopSpd = 2, clickCountDown = 2;
    [SerializeField]
    private float enterTime = 2, flashDuration = 2;
    [SerializeField]
    private AnimationCurve InCurve;
    /// <summary>
    /// Ends of the visible chain of FoodItem nodes. ScreenUpdate adds and recycles nodes only at
    /// these two ends.
    /// </summary>
    private FoodItem leftmostFood, rightmostFood;
    /// <summary>
    /// Config entries for the shown type. They are kept as owned (state 2) first, then purchasable
    /// (state 1), then locked (state 0). ownAmount and unBuyAmount are the sizes of the first two
    /// blocks.
    /// </summary>
    private List<ConfigData.CFoodItem> tableFoods = new List<ConfigData.CFoodItem>();
    /// <summary>
    /// Pooled placeholder models for locked foods; every one carries id -1.
    /// </summary>
    private Stack<Food> unlockFoodPool = new Stack<Food>();
    private Stack<GameObject> platePool = new Stack<GameObject>(), flashPool = new Stack<GameObject>(), tagNewPool = new Stack<GameObject>(),
                              unBuyPool = new Stack<GameObject>();
    /// <summary>
    /// Pooled models per food id. GetFoodByID creates each id's stack on first use, and RecycleFood
    /// and RecycleFoods rely on that when they index foodPool directly.
    /// </summary>
    private Dictionary<int, Stack<Food>> foodPool = new Dictionary<int, Stack<Food>>();
    private delegate void VoidDelegate();
    /// <summary>
    /// Per-frame handler called by Update. EnterScreen clears it at the start of every transition
    /// and sets it to ScreenUpdate only once the ring has slid in, so touches are ignored during
    /// slides.
    /// </summary>
    private event VoidDelegate OnUpdate;
    /// <summary>
    /// Ids that became owned or purchasable while this object ran. GetFoodByID gives them a flash
    /// and a new tag until TryRecycleFlash is called with removeNew.
    /// </summary>
    private List<int> newFood = new List<int>();
    /// <summary>
    /// Every food object currently taken from the pools, in the order taken. RecycleFoods returns
    /// them all, and ChangeTableFood reads it by index to centre the ring.
    /// </summary>
    private List<Food> shownFoods = new List<Food>();
    [HideInInspector]
    public int ownAmount, unBuyAmount, shownType = -1;
    private Food clickFood;
    /// <summary>
    /// dx is the current spin input. reverseX is the angle still left to spring back, and eulerY is
    /// the angle being sprung back to. clickTime is when a tap on a food began, or -1 when no tap
    /// is pending. enterMoment is entry progress, from 0 (out) to enterTime (fully in).
    /// </summary>
    private float dx, reverseX, eulerY, clickTime, enterMoment;
    /// <summary>
    /// loop is true when there are more foods than fit on screen and the ring wraps. startReverse
    /// is true while springing back. isQuit holds the direction of the last transition.
    /// </summary>
    private bool loop, startReverse, isQuit;

    private void Start ()
    {

    }

    private void Update()
    {
        if (OnUpdate != null) OnUpdate();
    }

    /// <summary>
    /// Returns at once if the type is already shown. If the ring is in or partly in (enterMoment
    /// not 0), it first slides out and rebuilds in that callback, so the new foods are laid out off
    /// screen and then slide in. Otherwise it rebuilds and slides in straight away.
    /// </summary>
    public void ChangeType(int type)
    {
        if (shownType == type) return;
        shownType = type;
        if (enterMoment != 0)
            StartEnterScreen(true, () => { ChangeTableFood(type); StartEnterScreen(false); });
        else
        {
            ChangeTableFood(type);
            StartEnterScreen(false);
        }
    }

    public void ChangeTableFood(int type)
    {
        // Set when a food becomes owned or purchasable here, so the save happens only once, at the
        // end.
        bool dataModified = false;

        GameData.Player player = GameData.curPlayer;
        List<int> haveFoods = player.GetFoodByType(type), unlockFoods = player.GetUnlockFoodByType(type);
        tableFoods.Clear();
        newFood.Clear();
        ownAmount = 0;
        unBuyAmount = 0;
        rightmostFood = null;
        // Example with config order A owned, B locked, C purchasable, D newly qualifying and free.
        // A goes to slot 0 (own 1). B is appended. C goes to slot 1 (unbuy 1). D is inserted at
        // slot 1 (own 2). The final order is A, D, C, B.
        foreach (ConfigData.CFoodItem item in ConfigData.instance.foodsConfig[type])
        {
            //先判断具有的、解锁的食物，再去解锁
            if (haveFoods.Contains(item.id))
            {
                // Inserting at ownAmount keeps owned entries together at the front in config order
                // and pushes the purchasable block back one place.
                tableFoods.Insert(ownAmount++, item);
                item.state = 2;
                continue;
            }
            if (unlockFoods.Contains(item.id))
            {
                // Goes after the owned block and after earlier purchasable entries, but ahead of
                // every locked entry.
                tableFoods.Insert(ownAmount + unBuyAmount++, item);
                item.state = 1;
                continue;
            }
            //当角色达到条件时解锁
            if (player.mPet.GetLvByType(item.charRqd) >= item.levelRqd)
            {
                // The level requirement is met. A free food is granted at once and counts as
                // owned; a priced one becomes purchasable. Either way its id joins newFood, so its
                // model gets a flash and a new tag.
                if (item.price == 0)
                {
                    haveFoods.Add(item.id);
                    newFood.Add(item.id);
                    tableFoods.Insert(ownAmount++, item);
                    item.state = 2;
                    dataModified = true;
                    Facade.Instance.SendMessageCommand("FoodGain");
                }
                else
                {
                    unlockFoods.Add(item.id);
                    newFood.Add(item.id);
                    tableFoods.Insert(ownAmount + unBuyAmount++, item);
                    item.state = 1;
                    dataModified = true;
                }
                continue;
            }
            //不满足条件的食物放在最后
            {
                // Locked entries are appended, so they always stay behind both inserted blocks.
                tableFoods.Add(item);
                item.state = 0;
            }
        }
        // sqrR is R². startP is the front point (0, 0, R) where the first food sits. pivotEuler
        // collects the turn that keeps the placed foods centred.
        float sqrR = foodPlaceRadius * foodPlaceRadius;
        float z = 0, x = 0, deltaAngle;
        bool needMutiRefresh = false;
        int i;
        Vector3 nextPos;
        Vector3 startP = new Vector3(0, 0, foodPlaceRadius);
        Vector3 pivotEuler = Vector3.zero;
        Food tableFood0;
        // If nothing is owned or purchasable, tableFoods[0] is a locked entry and the first slot
        // shows the placeholder. If only purchasable foods exist, the first one is dimmed and gets
        // the unbuy marker.
        if (ownAmount + unBuyAmount != 0)
        {
            tableFood0 = GetFoodByID(tableFoods[0].id);
            if (ownAmount == 0)
            {
                tableFood0.Darkness();
                GetUnbuyObj(tableFood0.transform);
            }
            else tableFood0.Brightness();
        }
        else
            tableFood0 = GetUnLockFood();
        tableFood0.config = tableFoods[0];
        // The ring is zeroed so that the world positions from GetNextPosition equal positions
        // around the origin. It is moved to startPos at the end of this method.
        transform.position = Vector3.zero;
        transform.eulerAngles = Vector3.zero;
        tableFood0.transform.parent = transform;
        tableFood0.transform.position = startP;
        tableFood0.transform.LookAt(transform.position);
        // This local hides the leftmostFood field, which is assigned after the loop. lastItem
        // walks the chain as it grows.
        FoodItem leftmostFood = new FoodItem(tableFood0, 0), lastItem = leftmostFood, nextItem;

        // Each later entry is placed next to the previous one, at the chord distance from
        // GetNextPosition, until one would fall off screen.
        for (i = 1; i < tableFoods.Count; i++)
        {
            Food tableFood;
            if (tableFoods[i].state == 0)
                tableFood = GetUnLockFood();
            else
            {
                tableFood = GetFoodByID(tableFoods[i].id);
                tableFood.config = tableFoods[i];
                if (tableFoods[i].state == 1)
                {
                    tableFood.Darkness();
                    GetUnbuyObj(tableFood.transform);
                }
                else
                    tableFood.Brightness();
            }
            // Set here as well so the locked placeholder branch also gets its config entry.
            tableFood.config = tableFoods[i];

            nextPos = GetNextPosition(lastItem.food, tableFood.Radius, true);
            x = nextPos.x;
            z = nextPos.z;

            tableFood.transform.parent = transform;
            tableFood.transform.position = nextPos;
            tableFood.transform.LookAt(transform.position);
            nextItem = new FoodItem(tableFood, i);
            lastItem.next = nextItem;
            nextItem.last = lastItem;
            lastItem = nextItem;

            // While everything still fits, the ring is turned back so the placed foods stay
            // centred. A chord d on a circle of radius R spans acos(1 − d²/2R²); for d = R that is
            // acos(0.5) = 60°. With i even (an odd number of foods) it uses the full angle to the
            // middle food, shownFoods[i/2]. With i odd it turns halfway to the second food of the
            // middle pair. This relies on shownFoods holding this ring's foods in placement order.
            if (!needMutiRefresh)
            {
                if (i % 2 == 0)
                {
                    deltaAngle = Vector3.Distance(shownFoods[i / 2].transform.position, startP);
                    deltaAngle = Mathf.Acos(1 - deltaAngle * deltaAngle / (2 * sqrR)) * Mathf.Rad2Deg;
                    pivotEuler.y -= deltaAngle;
                }
                else
                {
                    deltaAngle = Vector3.Distance(shownFoods[i / 2 + 1].transform.position, startP);
                    deltaAngle = Mathf.Acos(1 - deltaAngle * deltaAngle / (2 * sqrR)) * Mathf.Rad2Deg * 0.5f;
                    pivotEuler.y -= deltaAngle;
                }
                // Builds a test point on the ring at the first food's angle minus deltaAngle, on
                // the negative-x side and pulled in by the first food's radius, then projects it.
                // If it falls left of or below the screen, the foods no longer fit centred: the
                // last turn is not applied and needMutiRefresh marks the layout as overflowing.
                deltaAngle = Mathf.Asin(tableFood0.transform.position.z / foodPlaceRadius) * Mathf.Rad2Deg - deltaAngle;
                nextPos = new Vector3(-foodPlaceRadius * Mathf.Cos(deltaAngle * Mathf.Deg2Rad) - tableFood0.Radius / 2, 0, foodPlaceRadius * Mathf.Sin(deltaAngle * Mathf.Deg2Rad) - tableFood0.Radius);
                nextPos = foodCam.WorldToScreenPoint(nextPos);
                if (nextPos.x <= 0 || nextPos.y <= 0)
                {
                    needMutiRefresh = true;
                    // From here on, each new food is tested at a point one radius toward −x from
                    // its centre. When that point is past the right screen edge or below the
                    // bottom, this food becomes rightmostFood and placement stops.
                    nextPos = new Vector3(x - lastItem.food.Radius, 0, z);
                    nextPos = foodCam.WorldToScreenPoint(nextPos);
                    if (nextPos.x >= Screen.width || nextPos.y <= 0)
                    {
                        rightmostFood = lastItem;
                        break;
                    }
                }
                else
                    transform.eulerAngles = pivotEuler;
            }
            else
            {
                nextPos = new Vector3(x - lastItem.food.Radius, 0, z);
                nextPos = foodCam.WorldToScreenPoint(nextPos);
                if (nextPos.x >= Screen.width || nextPos.y <= 0)
                {
                    rightmostFood = lastItem;
                    break;
                }
            }
        }
        loop = false;
        this.leftmostFood = leftmostFood;
        // With no break, every entry fit, so the chain simply ends at the last one and loop stays
        // false.
        if (rightmostFood == null)
            rightmostFood = lastItem;
        else if (needMutiRefresh && rightmostFood.listIndex != tableFoods.Count - 1)
        {
            if (tableFoods[tableFoods.Count - 1].state == 0)
            {
                tableFood0 = GetUnLockFood();
                tableFood0.config = tableFoods[tableFoods.Count - 1];
            }
            else
            {
                tableFood0 = GetFoodByID(tableFoods[tableFoods.Count - 1].id);
                tableFood0.config = tableFoods[tableFoods.Count - 1];
                if (tableFood0.config.state == 1)
                {
                    tableFood0.Darkness();
                    GetUnbuyObj(tableFood0.transform);
                }
                else
                    tableFood0.Brightness();
            }

            // Tests a point at the rightmost food's x minus the previous food's radius. If it
            // projects past the right edge, the rightmost food is not visible, so it goes back to
            // its pool and the chain end moves back one node.
            nextPos = rightmostFood.last.food.transform.position;
            nextPos.x = x - rightmostFood.last.food.Radius;
            nextPos = foodCam.WorldToScreenPoint(nextPos);
            if (nextPos.x >= Screen.width || nextPos.y <= 0)
            {
                RecycleFood(rightmostFood.food);
                rightmostFood = rightmostFood.last;
            }

            tableFood0.transform.parent = transform;
            tableFood0.transform.position = GetNextPosition(leftmostFood.food, tableFood0.Radius, false);
            tableFood0.transform.LookAt(transform.position);
            // Giving this node listIndex Count − 1 lets ScreenUpdate keep wrapping with modulo
            // arithmetic from it.
            this.leftmostFood = new FoodItem(tableFood0, tableFoods.Count - 1);
            this.leftmostFood.next = leftmostFood;
            leftmostFood.last = this.leftmostFood;

            loop = true;
        }
        // Parks the ring at startPos; EnterScreen then moves it to the origin.
        transform.position = startPos;
        if (dataModified)
            GameData.Save(false);
    }

    /// <summary>
    /// Returns a point on the ring (radius R about the origin, in the XZ plane) that lies the two
    /// radii plus foodInterval (dist) away from baseFood. Such a point P with base B meets P·B = R²
    /// − dist²/2 (y1) and |P| = R. Removing z gives R²x² + bx + c = 0, with b = −2·y1·Bx and c =
    /// y1² − Bz²R², and the code solves this quadratic.
    /// </summary>
    private Vector3 GetNextPosition(Food baseFood, float nextRadius, bool isRight)
    {
        Vector3 nextPos = new Vector3();
        nextPos.y = 0;
        float sqrR = foodPlaceRadius * foodPlaceRadius;
        float b, c, dist = nextRadius + baseFood.Radius + foodInterval;
        float y1 = sqrR - dist * dist / 2;
        c = baseFood.transform.position.z;
        c = y1 * y1 - c * c * sqrR;
        b = -2 * y1 * baseFood.transform.position.x;
        // When Bz is 0 the dot-product line gives x directly. The sign of z is then picked from
        // isRight and the side the base is on.
        if (baseFood.transform.position.z == 0)
        {
            nextPos.x = y1 / foodPlaceRadius;
            if (isRight)
                nextPos.z = baseFood.transform.position.x > 0 ? -Mathf.Sqrt(sqrR - nextPos.x * nextPos.x) : Mathf.Sqrt(sqrR - nextPos.x * nextPos.x);
            else
                nextPos.z = baseFood.transform.position.x > 0 ? Mathf.Sqrt(sqrR - nextPos.x * nextPos.x) : -Mathf.Sqrt(sqrR - nextPos.x * nextPos.x);
        }
        else
        {
            // Example: R = 1.265, base at (0, 0, R), dist = R. Then y1 = R²/2, b = 0 and c = −¾R⁴.
            // The root term is √3·R³, so the roots are ±0.866R ≈ ±1.096. isRight with Bz ≥ 0 takes
            // x ≈ 1.096, which gives z = √(R² − x²) ≈ 0.633, exactly R from the base.
            y1 = Mathf.Sqrt(b * b - 4 * sqrR * c);
            if (isRight)
            {
                if (baseFood.transform.position.z >= 0)
                    nextPos.x = Mathf.Max((-b - y1) / (2 * sqrR), (-b + y1) / (2 * sqrR));
                else
                    nextPos.x = Mathf.Min((-b - y1) / (2 * sqrR), (-b + y1) / (2 * sqrR));
            }
            else
            {
                if (baseFood.transform.position.z >= 0)
                    nextPos.x = Mathf.Min((-b - y1) / (2 * sqrR), (-b + y1) / (2 * sqrR));
                else
                    nextPos.x = Mathf.Max((-b - y1) / (2 * sqrR), (-b + y1) / (2 * sqrR));
            }
            // z is tried positive first. If that point is not within 0.1 of dist from the base,
            // the mirrored point with negative z is the one on the line.
            nextPos.z = Mathf.Sqrt(sqrR - nextPos.x * nextPos.x);
            nextPos.z = Mathf.Abs(Vector3.Distance(nextPos, baseFood.transform.position) - dist) <= 0.1f ? nextPos.z : -nextPos.z;
        }
        return nextPos;
    }

    /// <summary>
    /// Re-runs the unlock check for the shown type after the pet levels up. It moves each newly
    /// qualifying food into the slot just after the current owned and purchasable blocks and
    /// increments unBuyAmount; a free one then swaps to the end of the owned block instead.
    /// </summary>
    public void CheckNewUnlock()
    {
        // Does nothing while the ring has been sent out (isQuit) or before any type has been
        // shown.
        if (isQuit || shownType == -1)
            return;

        GameData.Player player = GameData.curPlayer;
        List<ConfigData.CFoodItem> foods = ConfigData.instance.foodsConfig[shownType];
        ConfigData.CFoodItem item;
        List<int> haveFoods = player.GetFoodByType(shownType), unlockFoods = player.GetUnlockFoodByType(shownType);

        if (tableFoods.Count == 0) return;
        bool dataModified = false;
        for (int i = 0; i < foods.Count; i++)
        {
            item = foods[i];
            if (haveFoods.Contains(item.id))
                continue;
            if (unlockFoods.Contains(item.id))
                continue;
            if (player.mPet.GetLvByType(item.charRqd) >= item.levelRqd)
            {
                // The search runs backward because locked entries sit at the end of tableFoods.
                for (int j = tableFoods.Count - 1; j >= 0; j--)
                {
                    if (tableFoods[j].id == item.id)
                    {
                        ConfigData.CFoodItem tc = tableFoods[j];
                        // Example: ownAmount 2, unBuyAmount 1, match at j = 5. The entry swaps
                        // with slot 3 and unBuyAmount becomes 2. If the food is free, unBuyAmount
                        // drops back to 1, the first purchasable entry moves from slot 2 to slot
                        // 3, the new one takes slot 2 and ownAmount becomes 3.
                        tableFoods[j] = tableFoods[ownAmount + unBuyAmount];
                        tableFoods[ownAmount + unBuyAmount++] = tc;
                        if (item.price == 0)
                        {
                            tableFoods[ownAmount + --unBuyAmount] = tableFoods[ownAmount];
                            tableFoods[ownAmount++] = tc;
                            haveFoods.Add(item.id);
                            newFood.Add(item.id);
                            item.state = 2;
                            dataModified = true;
                            Facade.Instance.SendMessageCommand("FoodGain");
                        }
                        else
                        {
                            unlockFoods.Add(item.id);
                            newFood.Add(item.id);
                            item.state = 1;
                            dataModified = true;
                        }
                        break;
                    }
                }
            }
        }
        // Only tableFoods, the two counters and the item states change here. Models already on the
        // ring are not relit or given markers in this method.
        if (dataModified) GameData.Save(false);
    }

    /// <summary>
    /// Started by string name so the string form of StopCoroutine can cancel a transition that is
    /// still running. Both arguments travel in one object array because the string form passes a
    /// single parameter.
    /// </summary>
    public void StartEnterScreen(bool isQuit, Action callBack = null)
    {
        StopCoroutine("EnterScreen");
        StartCoroutine("EnterScreen", new object[] { isQuit, callBack });
    }

    /// <summary>
    /// Per-frame handler installed by EnterScreen. First spring-back, edge stops or wrap upkeep
    /// adjust dx, and dx follows the drag or fades. Then touch phases are read for taps. Last, the
    /// ring turns by the clamped dx.
    /// </summary>
    private void ScreenUpdate()
    {
        #region 停止惯性自动转动
        // While springing back, the pull grows with the angle still left to eulerY. The
        // spring-back ends once the angle is back at or past eulerY on the near side (less than
        // 180° away), and dx is then cut to a fifth to soften the stop.
        if (startReverse)
        {
            if (reverseStrength < 0)
            {
                if (transform.eulerAngles.y <= eulerY && eulerY - transform.eulerAngles.y < 180)
                {
                    startReverse = false;
                    reverseX = 0;
                    dx /= 5;
                }
                else
                    reverseX = Mathf.Abs(transform.eulerAngles.y - eulerY) > 180 ? 360 - eulerY + transform.eulerAngles.y : transform.eulerAngles.y - eulerY;
            }
            else
            {
                if (transform.eulerAngles.y >= eulerY && transform.eulerAngles.y - eulerY < 180)
                {
                    startReverse = false;
                    reverseX = 0;
                    dx /= 5;
                }
                else
                    reverseX = Mathf.Abs(transform.eulerAngles.y - eulerY) > 180 ? 360 + eulerY - transform.eulerAngles.y : eulerY - transform.eulerAngles.y;
            }
            float f = 0;
            if (Input.touchCount == 1)
            {
                if (Input.GetTouch(0).phase == TouchPhase.Moved)
                    f = Input.GetAxis("Mouse X");
            }
            // The pull is reverseStrength × reverseX. Drag input still adds to it, but only within
            // 30° of the target.
            dx += reverseStrength * reverseX + (reverseX > 30 ? 0 : f);
            if (reverseX < 0) Debug.Log(reverseX);
        }
        #endregion
        else
        {
        #region 超出的与超出的环形衔接/添加新的食物到即将露出的地方
        // In a looping ring, nodes that leave the screen are recycled and the next list entry is
        // added at whichever end is coming into view, so only about one screen of models exists at
        // a time.
        if (loop)
        {
            if (dx != 0)
            {
                if (dx > 0)
                {
                    // Turning with dx > 0: drop the rightmost food once its neighbour's edge is
                    // off the right of the screen. Add a node left of leftmostFood once that
                    // food's centre is on screen; its index wraps, so (0 − 1 + N) % N = N − 1.
                    Vector3 nextPos = new Vector3(rightmostFood.last.food.transform.position.x - rightmostFood.last.food.Radius, 0, rightmostFood.last.food.transform.position.z);
                    nextPos = foodCam.WorldToScreenPoint(nextPos);
                    if (nextPos.x >= Screen.width || nextPos.y <= 0)
                    {
                        RecycleFood(rightmostFood.food);
                        rightmostFood = rightmostFood.last;
                        rightmostFood.next = null;
                    }

                    nextPos = new Vector3(leftmostFood.food.transform.position.x, 0, leftmostFood.food.transform.position.z);
                    nextPos = foodCam.WorldToScreenPoint(nextPos);
                    if (nextPos.x >= 0 && nextPos.y >= 0)
                    {
                        int nextI = (leftmostFood.listIndex - 1 + tableFoods.Count) % tableFoods.Count;
                        Food tableFood;
                        if (tableFoods[nextI].state == 0)
                            tableFood = GetUnLockFood();
                        else
                        {
                            tableFood = GetFoodByID(tableFoods[nextI].id);
                            if (tableFoods[nextI].state == 1)
                            {
                                tableFood.Darkness();
                                GetUnbuyObj(tableFood.transform);
                            }
                            else
                                tableFood.Brightness();
                        }
                        tableFood.config = tableFoods[nextI];

                        FoodItem nextItem = new FoodItem(tableFood, nextI);
                        nextItem.food.transform.parent = transform;
                        nextItem.food.transform.position = GetNextPosition(leftmostFood.food, nextItem.food.Radius, false);
                        nextItem.food.transform.LookAt(transform.position);

                        leftmostFood.last = nextItem;
                        nextItem.next = leftmostFood;
                        leftmostFood = nextItem;
                    }
                }
                else if (dx < 0)
                {
                    // Mirror case for dx < 0: drop leftmostFood once the next food's edge leaves
                    // the left. Add a node after the rightmost food once its centre is on screen,
                    // with index (N − 1 + 1) % N = 0.
                    Vector3 nextPos = new Vector3(leftmostFood.next.food.transform.position.x + leftmostFood.next.food.Radius, 0, leftmostFood.next.food.transform.position.z);
                    nextPos = foodCam.WorldToScreenPoint(nextPos);
                    if (nextPos.x <= 0 || nextPos.y <= 0)
                    {
                        RecycleFood(leftmostFood.food);
                        leftmostFood = leftmostFood.next;
                        leftmostFood.last = null;
                    }

                    nextPos = new Vector3(rightmostFood.food.transform.position.x, 0, rightmostFood.food.transform.position.z);
                    nextPos = foodCam.WorldToScreenPoint(nextPos);
                    if (nextPos.x <= Screen.width && nextPos.y >= 0)
                    {
                        int nextI = (rightmostFood.listIndex + 1) % tableFoods.Count;
                        Food tableFood;
                        if (tableFoods[nextI].state == 0)
                            tableFood = GetUnLockFood();
                        else
                        {
                            tableFood = GetFoodByID(tableFoods[nextI].id);
                            if (tableFoods[nextI].state == 1)
                            {
                                tableFood.Darkness();
                                GetUnbuyObj(tableFood.transform);
                            }
                            else
                                tableFood.Brightness();
                        }
                        tableFood.config = tableFoods[nextI];

                        FoodItem nextItem = new FoodItem(tableFood, nextI);
                        nextItem.food.transform.parent = transform;
                        nextItem.food.transform.position = GetNextPosition(rightmostFood.food, nextItem.food.Radius, true);
                        nextItem.food.transform.LookAt(transform.position);

                        rightmostFood.next = nextItem;
                        nextItem.last = rightmostFood;
                        rightmostFood = nextItem;
                    }
                }
            }
        }
        #endregion
        #region 停止无追加旋转
        else
        {
            // Without looping, the ring stops at its ends. Once the leftmost food's outer edge is
            // on screen, the current angle is stored and a spring-back with negative
            // reverseStrength begins.
            if (dx > 0)
            {
                Vector3 nextPos = new Vector3(leftmostFood.food.transform.position.x - leftmostFood.food.Radius, 0, leftmostFood.food.transform.position.z - leftmostFood.food.Radius);
                nextPos = foodCam.WorldToScreenPoint(nextPos);
                if (nextPos.x >= 0 && nextPos.y >= 0)
                {
                    eulerY = transform.eulerAngles.y;
                    if (reverseStrength > 0)
                        reverseStrength = -reverseStrength;
                    startReverse = true;
                }
            }
            else if (dx < 0)
            {
                // Same stop at the other end: when the rightmost food's edge is on screen, the
                // spring-back runs with positive reverseStrength.
                Vector3 nextPos = new Vector3(rightmostFood.food.transform.position.x + rightmostFood.food.Radius, 0, rightmostFood.food.transform.position.z - rightmostFood.food.Radius);
                nextPos = foodCam.WorldToScreenPoint(nextPos);
                if (nextPos.x <= Screen.width && nextPos.y >= 0)
                {
                    eulerY = transform.eulerAngles.y;
                    if (reverseStrength < 0)
                        reverseStrength = -reverseStrength;
                    startReverse = true;
                }
            }
        }
        #endregion
            // While one finger drags, dx is the horizontal axis. Otherwise dx fades: smooth 10 at
            // 60 fps moves it one sixth of the way to 0 each frame, so 1 becomes about 0.83.
            if (Input.touchCount == 1 && Input.GetTouch(0).phase == TouchPhase.Moved)
            {
                dx = Input.GetAxis("Mouse X");
            }
            else
                dx = Mathf.Lerp(dx, 0, Mathf.Clamp01(Time.deltaTime * smooth));
        }
        #region 转动
        // A tap counts only when one touch begins and ends on the same food, within clickCountDown
        // seconds, without a large move between, and not over the UI.
        if (Input.touchCount == 1 && !UICamera.isOverUI)
        {
            Touch touch = Input.GetTouch(0);
            if (touch.phase == TouchPhase.Began)
            {
                Debug.Log("Began call");
                Ray ray = foodCam.ScreenPointToRay(touch.position);
                // Set to -1 first so that a touch starting off a food can never count as a tap.
                clickTime = -1;
                RaycastHit hit;
                if (Physics.Raycast(ray, out hit, 100, 1 << LayerMask.NameToLayer("Feed")))
                {
                    Debug.Log("collider name is" + hit.collider.name);
                    if (hit.collider.CompareTag("Food"))
                    {
                        clickTime = Time.time;
                        clickFood = hit.collider.GetComponentInParent<Food>();
                        Debug.Log("clickFood is " + clickFood.name);
                    }
                }
            }
          
            else
                if (touch.phase == TouchPhase.Ended && !UICamera.isOverUI)
            {
                Debug.Log("Ended call");
                Ray ray = foodCam.ScreenPointToRay(touch.position);
                RaycastHit hit;
                if (Physics.Raycast(ray, out hit, 100, 1 << LayerMask.NameToLayer("Feed")))
                {
                    Debug.Log("collider name is" + hit.collider.name);
                    Debug.Log("clickTime" + clickTime);
                    Debug.Log("tagfood" + hit.collider.CompareTag("Food"));
                    Debug.Log("==CLICKFOOD" + (hit.collider.GetComponentInParent<Food>() == clickFood));
                    Debug.Log("Time.time - clickTime <= clickCountDown" + (Time.time - clickTime <= clickCountDown));
                        if (clickTime != -1 &&
                        hit.collider.CompareTag("Food") && hit.collider.GetComponentInParent<Food>() == clickFood
                        && Time.time - clickTime <= clickCountDown)
                    {
                        SoundManager.instance.PlayingSound(SoundManager.SoundType.COMMON_CONFIRM);
                        Debug.Log("clickFoodState is " + clickFood.config.state);
                        // Purchasable foods (state 1) open the buy close-up and send
                        // ClickUnlockFood. Owned foods (state 2) start the AR feed flow. Locked
                        // placeholders do nothing.
                        if (clickFood.config.state == 1)
                        {
                            SetBuyCam();
                            Facade.Instance.SendMessageCommand("ClickUnlockFood", clickFood);
                        }
                        else if (clickFood.config.state == 2)
                        {
                            // Hides the ring cameras and starts the AR camera and tracking. The
                            // scan window gets two actions. The first drops the food in AR with
                            // lost, eaten and leave callbacks. The second brings the ring back.
                            shadowCam1.SetActive(false);
                            shadowCam2.SetActive(false);
                            foodCam.gameObject.SetActive(false);
                            ARManager.instance.StartDeviceCamera();
                            ARManager.instance.StartTrack();
                            UIManager.GetInstance().ShowWindow(WindowID.WindowID_Scan, new ShowWindowData((object)new object[]{
                    new Action(() => {
                        // Strips the flash and the new tag from the food about to be dropped.
                        // removeNew is false, so its id stays in newFood.
                        TryRecycleFlash(clickFood,false);
                        ARManager.instance.DropObj(clickFood,
                            ()=> { OnTargetLost(); },
                            ()=>{ OnEatFinish(); },
                            ()=> {
                                GameManager.Instance.LoadGameScene("MainScene", () =>
                                {
                                    UIManager.GetInstance().ShowWindow(WindowID.WindowID_Main, new ShowWindowData((object)null));
                                    EnergyDecreaseUtility.instance.DoEnergyDecrease(UIMain.FunType.Fun_Feed);
                                }, false, true);
                            });
                        UIManager.GetInstance().HideWindow(WindowID.WindowID_Scan, null);
                        // The scan's bar is still shown: hidden first, so it comes back with this back action.
                        UIManager.GetInstance().HideWindow(WindowID.WindowID_Navigation);
					  UIManager.GetInstance().ShowWindow(WindowID.WindowID_Navigation, new ShowWindowData((object)new object[]{0,
						new Action(() => {
							ARManager.instance.StopDeviceCamera();
							ARManager.instance.StopTrack();
							UIManager.GetInstance().CleanUp();
							GameManager.Instance.LoadGameScene("MainScene", () =>
					     	{
								UIManager.GetInstance().ShowWindow(WindowID.WindowID_Main, new ShowWindowData((object)null));
								EnergyDecreaseUtility.instance.DoEnergyDecrease(UIMain.FunType.Fun_Feed);
							}, false, true);
						})
					}));
                    }),
                    new Action(() => {
                        // Restore action: turns the shadow cameras back on, resets foodCam's pose
                        // and re-enables this component. Subtracting (x, 0) brings the ring's x
                        // back to 0, and then it slides in again.
                        shadowCam1.SetActive(true);
                        shadowCam2.SetActive(true);
                        foodCam.transform.position = new Vector3(0, 0.4f, 0.428f);
                        foodCam.transform.eulerAngles = new Vector3(20, 0, 0);
                        foodCam.transform.FindChild("background").gameObject.SetActive(true);
                        enabled = true;
                        transform.position -= new Vector3(transform.position.x, 0);
                        StartEnterScreen(false);
                        ChangeType(shownType);
                        UIManager.GetInstance().ShowWindow(WindowID.WindowID_FoodSelect);
                    })
                }));
                            // Reset clears enterMoment, and disabling the component stops Update.
                            // Subtracting x + 1000 leaves x at −1000, so the ring sits far to the
                            // side while AR is shown.
                            Reset();
                            enabled = false;
                            transform.position -= new Vector3(transform.position.x + 1000, 0);
                        }
                    }
                }
            }
            else
                if (touch.phase == TouchPhase.Moved && !UICamera.isOverUI)
            {
                // A move past 0.2 on either axis cancels the pending tap, so a drag that ends on a
                // food does not select it.
                if (Input.GetAxis("Mouse X") > 0.2f || Input.GetAxis("Mouse Y") > 0.2f ||
                    Input.GetAxis("Mouse X") < -0.2f || Input.GetAxis("Mouse Y") < -0.2f)
                {
                    clickTime = -1;
                    Debug.Log("moved call");
                }

            }
        }
        #endregion

        // Caps spin speed: with noLoopSpd 2, |dx| ≤ 2 without looping and ≤ 4 with it. At
        // deltaSpeed 10 and 60 fps, dx 4 turns the ring about 0.67° per frame.
        if (dx != 0)
        {
            if (!loop)
                dx = Mathf.Clamp(dx, -noLoopSpd, noLoopSpd);
            else
                dx = Mathf.Clamp(dx, 2 * -noLoopSpd, 2 * noLoopSpd);
            transform.RotateAround(anchorPoint, Vector3.up, deltaSpeed * Time.deltaTime * dx);
        }
    }
    /// <summary>
    /// Hides the drop window and shows the scan window again with two actions. The first shows
    /// navigation with a back-to-main action, hides the scan window and shows the drop window
    /// again. The second stops AR and returns to the main scene.
    /// </summary>
    private void OnTargetLost()
    {
        UIManager.GetInstance().HideWindow(WindowID.WindowID_Drop, null);
        UIManager.GetInstance().ShowWindow(WindowID.WindowID_Scan, (new ShowWindowData(new object[] {
                            new Action(()=>{
                                UIManager.GetInstance().ShowWindow(WindowID.WindowID_Navigation, new ShowWindowData( new object[] {0 ,
                                    new Action(() => {
                                        GameManager.Instance.LoadGameScene("MainScene", () =>
                                        {
                                            UIManager.GetInstance().ShowWindow(WindowID.WindowID_Main, new ShowWindowData((object)null));
                                            EnergyDecreaseUtility.instance.DoEnergyDecrease(UIMain.FunType.Fun_Feed);
                                        }, false, true);
                                    })
                                 }));
                                UIManager.GetInstance().HideWindow(WindowID.WindowID_Scan, null);
					            UIManager.GetInstance().ShowWindow(WindowID.WindowID_Drop);
                            }),
                            new Action(()=>{
                                ARManager.instance.StopDeviceCamera();
						        ARManager.instance.StopTrack();
                                GameManager.Instance.LoadGameScene("MainScene", () => {
                                    UIManager.GetInstance().ShowWindow(WindowID.WindowID_Main, new ShowWindowData((object)null));
                                }, false, true);
                                EnergyDecreaseUtility.instance.DoEnergyDecrease(UIMain.FunType.Fun_Feed);
                            })
                        })));}

    /// <summary>
    /// Rolls the energy value once, saves it for the feed function, stops AR and loads the main
    /// scene. The same value is passed to the main window with the feed function type.
    /// </summary>
    private void OnEatFinish()
    {
        int fVal = CalcEnergyValue();
        GameData.SaveEnergy(UIMain.FunType.Fun_Feed, fVal);
        ARManager.instance.StopDeviceCamera();
        ARManager.instance.StopTrack();
        GameManager.Instance.LoadGameScene("MainScene", () => {
            UIManager.GetInstance().ShowWindow(WindowID.WindowID_Main, new ShowWindowData(new object[] { (int)UIMain.FunType.Fun_Feed, fVal }));
            EnergyDecreaseUtility.instance.DoEnergyDecrease(UIMain.FunType.Fun_Feed);
            Dictionary<string, string> nDictionary = new Dictionary<string, string>();
            nDictionary["功能名称"] = "喂食功能";
            Umeng.Analytics.Event("functions_finish_cnt", nDictionary);
            Facade.Instance.SendMessageCommand("FeedComplete");
        }, false, true);
    }

    /// <summary>
    /// Param 0 is the direction (true means slide out) and param 1 is the optional callback.
    /// Clearing OnUpdate and dx first stops input and leftover spin during the slide.
    /// </summary>
    private IEnumerator EnterScreen(object[] param)
    {
        OnUpdate = null;

        //清除惯性
        dx = 0;
        isQuit = (bool)param[0];
        Action callBack = (Action)param[1];
        yield return null;
        // rateAdd = −startPos. With the default startPos (0, −0.5, −1) it is (0, 0.5, 1), so a
        // curve value of 1 lands exactly on the origin.
        Vector3 rateAdd = Vector3.zero - startPos;
        if (isQuit)
        {
            // Slides out from the current position to startPos over whatever entry time has built
            // up. If the ring was fully in after 2 s, leaving takes 2 s and is halfway once 1 s is
            // left.
            Vector3 basePos = transform.position;
            float quitTime = enterMoment;
            while (enterMoment > 0)
            {
                enterMoment -= Time.deltaTime;
                transform.position = Vector3.Lerp(startPos, basePos, enterMoment / quitTime);
                yield return null;
            }
            enterMoment = 0;
        }
        else
        {
            // Entry resumes from the current enterMoment, so an interrupted slide continues rather
            // than restarting.
            while (enterMoment < enterTime)
            {
                enterMoment += Time.deltaTime;
                transform.position = InCurve.Evaluate(enterMoment / enterTime) * rateAdd + startPos;
                yield return null;
            }
            enterMoment = enterTime;
        }
        // Snaps to the exact end point, since the last frame of either loop can overshoot.
        transform.position = isQuit ? startPos : Vector3.zero;
        if (!isQuit)
            OnUpdate = ScreenUpdate;
        else
        {
            // After sliding out, every shown food goes back to its pool, so the callback's
            // ChangeTableFood builds from an empty ring.
            RecycleFoods();
        }
        yield return null;
        if (callBack != null) callBack();
    }

    //工具函数
    #region
    private Food GetFoodByID(int id)
    {
        // Id -1 marks the locked placeholder, which comes from its own pool.
        if (id == -1) return GetUnLockFood();
        Food food;
        Stack<Food> stack;

        if (!foodPool.TryGetValue(id, out stack))
        {
            stack = new Stack<Food>();
            foodPool[id] = stack;
        }

        // Loads from the Resources path "Models/Items/" plus the id; for example, id 12 gives
        // "Models/Items/12". Only the food's root object is put on the Feed layer.
        if (stack.Count == 0)
        {
            food = Instantiate(Resources.Load<GameObject>(string.Format("{0}{1}", "Models/Items/", id))).GetComponent<Food>();
            food.TableReset();
            food.root.gameObject.layer = LayerMask.NameToLayer("Feed");
            food.id = id;
        }
        else
        {
            food = stack.Pop();
            food.gameObject.SetActive(true);
        }

        // Plates are pooled apart from foods and reattached using the food's own scale and offset.
        if (food.usePlate)
        {
            GameObject plate = GetPlate();
            plate.transform.parent = food.transform;
            plate.transform.localScale = food.plateScale;
            plate.transform.localPosition = food.plateOffset;
            food.plate = plate;
        }

        // Recorded so RecycleFoods and RecycleFood can return the object later.
        shownFoods.Add(food);

        // Foods unlocked while this object ran get a flash and a new tag each time they are taken
        // from the pool.
        if (newFood.Contains(food.id))
        {
            GetFlashObj(food.transform, food.flashScale);
            GetTagNewObj(food.transform);
        }

        return food;
    }

    /// <summary>
    /// Takes a locked placeholder from its pool or makes one. A new placeholder is given id -1 and
    /// its whole hierarchy goes on the Feed layer.
    /// </summary>
    private Food GetUnLockFood()
    {
        Food food;

        if (unlockFoodPool.Count != 0)
        {
            food = unlockFoodPool.Pop();
            food.gameObject.SetActive(true);
        }
        else
        {
            food = Instantiate(unLockFoodPreb).GetComponent<Food>();
            GameUtility.ChangeLayerRecursively(food.transform, LayerMask.NameToLayer("Feed"));
            food.id = -1;
        }

        if (food.usePlate)
        {
            GameObject plate = GetPlate();
            plate.transform.parent = food.transform;
            plate.transform.localScale = food.plateScale;
            plate.transform.localPosition = food.plateOffset;
            food.plate = plate;
        }

        shownFoods.Add(food);

        return food;
    }

    /// <summary>
    /// The object and its first child both get the food's flash scale. It is placed at the food's
    /// first BoxCollider centre, with the centre's z used for local y and y for local z, each
    /// scaled by the collider transform's local scale.
    /// </summary>
    private GameObject GetFlashObj(Transform parent, float scale)
    {
        GameObject go;
        if (flashPool.Count != 0)
            go = flashPool.Pop();
        else
            go = Instantiate(flashPreb);
        go.transform.parent = parent;
        go.transform.localScale = scale * Vector3.one;
        go.transform.GetChild(0).localScale = scale * Vector3.one;
        BoxCollider temp = parent.GetComponentInChildren<BoxCollider>();
        go.transform.localPosition = new Vector3(temp.center.x * temp.transform.localScale.x,
            temp.center.z * temp.transform.localScale.z, temp.center.y * temp.transform.localScale.y);
        go.SetActive(true);
        return go;
    }

    /// <summary>
    /// Placed with zero local rotation at a height of the collider's size.z times its transform's z
    /// scale.
    /// </summary>
    private GameObject GetTagNewObj(Transform parent)
    {
        GameObject go;
        if (tagNewPool.Count != 0)
            go = tagNewPool.Pop();
        else
            go = Instantiate(tagNewPreb);
        Transform tempTrans = go.transform;
        tempTrans.parent = parent;
        tempTrans.localEulerAngles = Vector3.zero;
        BoxCollider temp = parent.GetComponentInChildren<BoxCollider>();
        Vector3 tempScale = temp.transform.localScale;
        go.transform.localPosition = new Vector3(0, temp.size.z * tempScale.z);
        go.SetActive(true);
        return go;
    }

    /// <summary>
    /// localScale is set before parenting. Because assigning parent keeps world scale, the final
    /// local scale depends on the new parent. The marker sits at the food's origin, turned 180°
    /// about y, on the Unbuy layer.
    /// </summary>
    private GameObject GetUnbuyObj(Transform parent)
    {
        GameObject go;
        if (unBuyPool.Count != 0)
            go = unBuyPool.Pop();
        else
            go = Instantiate(unbuyPreb);
        Transform tempTrans = go.transform;
		tempTrans.localScale = 0.134436f * new Vector3 (1.6881721f, 1, 1);
        tempTrans.parent = parent;
        tempTrans.localEulerAngles = new Vector3(0, -180, 0);
        BoxCollider temp = parent.GetComponentInChildren<BoxCollider>();
        Vector3 tempScale = temp.transform.localScale;
        go.transform.localPosition = new Vector3(0, 0);
        GameUtility.ChangeLayerRecursively(go.transform, LayerMask.NameToLayer("Unbuy"));
        go.SetActive(true);
        return go;
    }

    /// <summary>
    /// Markers are found by the "(Clone)" names Unity gives to instances, so only the first flash
    /// and first tag child are returned. They are hidden under flashPoolObj. With removeNew, the id
    /// also leaves newFood and the unbuy marker is removed.
    /// </summary>
    public void TryRecycleFlash(Food fd,bool removeNew = false)
    {
        if (removeNew)
        {
            if (newFood.Contains(fd.id)) newFood.Remove(fd.id);
            TryRecycleUnbuy(fd);
        }

        Transform flash = fd.transform.FindChild("unlock(Clone)");
         
        if (flash != null)
        {
            flashPool.Push(flash.gameObject);
            flash.parent = flashPoolObj;
            flash.gameObject.SetActive(false);
        }
        Transform tagNew = fd.transform.FindChild("tagNew(Clone)");
        if (tagNew != null)
        {
            tagNewPool.Push(tagNew.gameObject);
            tagNew.parent = flashPoolObj;
            tagNew.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Returns the unbuy marker, if any, to its pool under flashPoolObj and hides it.
    /// </summary>
    public void TryRecycleUnbuy(Food fd)
    {
        Transform unbuy = fd.transform.FindChild("tipUnbuy(Clone)");
        if (unbuy != null)
        {
            unBuyPool.Push(unbuy.gameObject);
            unbuy.parent = flashPoolObj;
            unbuy.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Returns every shown food, its plate and its markers to their pools, then empties shownFoods.
    /// </summary>
    private void RecycleFoods()
    {
        for (int i = 0; i < shownFoods.Count; i++)
        {
            Food fd = shownFoods[i];
            fd.gameObject.SetActive(false);
            if (fd.id == -1)
                unlockFoodPool.Push(fd);
            else
                foodPool[fd.id].Push(fd);
            if (fd.usePlate)
            {
                platePool.Push(fd.plate);
                fd.plate = null;
            }

            TryRecycleFlash(fd);
            TryRecycleUnbuy(fd);
        }
        shownFoods.Clear();
    }

    /// <summary>
    /// Recycles one food when it scrolls off the ring, removing it from shownFoods as well.
    /// </summary>
    private void RecycleFood(Food food)
    {
        if (food.id == -1)
            unlockFoodPool.Push(food);
        else
            foodPool[food.id].Push(food);

        shownFoods.Remove(food);

        if (food.usePlate)
        {
            platePool.Push(food.plate);
            food.plate = null;
        }

        TryRecycleFlash(food);
        TryRecycleUnbuy(food);
        food.gameObject.SetActive(false);
    }

    /// <summary>
    /// Pooled plates are shown again; new ones are made and put on the Feed layer.
    /// </summary>
    private GameObject GetPlate()
    {
        GameObject go;

        if (platePool.Count != 0)
        {
            go = platePool.Pop();
            go.SetActive(true);
        }
        else
        {
            go = Instantiate(platePreb);
            GameUtility.ChangeLayerRecursively(go.transform, LayerMask.NameToLayer("Feed"));
        }
        return go;
    }

    /// <summary>
    /// Puts the camera at the clicked food's own close-up pose and size. The food's hierarchy moves
    /// to the Goods layer, and its "bubian" child, if present, moves to the GoodsPlate layer.
    /// </summary>
    private void SetBuyCam()
    {
        Transform cam = buyCam.transform;
        cam.parent = clickFood.root;
        cam.localPosition = clickFood.buyCamPos;
        cam.localEulerAngles = clickFood.buyCamAngle;
        buyCam.orthographicSize = clickFood.buyCamSize;
        buyCam.gameObject.SetActive(true);
        GameUtility.ChangeLayerRecursively(clickFood.root, LayerMask.NameToLayer("Goods"));

        Transform plate = clickFood.root.FindChild("bubian");
        if (plate != null)
            plate.gameObject.layer = LayerMask.NameToLayer("GoodsPlate");
        clickFood.BuyLight();
    }

    /// <summary>
    /// Reverses SetBuyCam for clickFood, so clickFood must still be the food passed to SetBuyCam.
    /// The "bubian" child goes to the Plate layer rather than Feed.
    /// </summary>
    public void HideBuyCam()
    {
        buyCam.transform.parent = null;
        buyCam.gameObject.SetActive(false);
        GameUtility.ChangeLayerRecursively(clickFood.root, LayerMask.NameToLayer("Feed"));
        Transform plate = clickFood.root.FindChild("bubian");
        if (plate != null)
            plate.gameObject.layer = LayerMask.NameToLayer("Plate");
    }

    /// <summary>
    /// This is a two-stage roll. Pet type and food subType give like, hate and normal weights, with
    /// normal = 100 − like − hate. A like result then rolls Vhappy against Happy using the food's
    /// likeChance. An unhappy result rolls Vunhappy against Unhappy using hateChance.
    /// </summary>
    private int CalcEnergyValue()
    {
        GameData.Player player = GameData.curPlayer;
        ConfigData.FeedEmotion temp = ConfigData.instance.feedEmojiConfig[player.mPet.charType][clickFood.config.subType];
        RandomItem<ConfigData.Emotion> chanceItem = new RandomItem<ConfigData.Emotion>();
        RandomItem<ConfigData.Emotion> detailItem = new RandomItem<ConfigData.Emotion>();
        chanceItem.AddItem(ConfigData.Emotion.Happy, temp.likeChance);
        chanceItem.AddItem(ConfigData.Emotion.Unhappy, temp.hateChance);
        // The normal weight is the rest of 100; for example, like 30 and hate 20 leave 50.
        chanceItem.AddItem(ConfigData.Emotion.Normal, 100 - temp.likeChance - temp.hateChance);
        ConfigData.Emotion emotion = chanceItem.GetItem();
        if (emotion == ConfigData.Emotion.Happy)
        {
            detailItem.AddItem(ConfigData.Emotion.Vhappy, clickFood.config.likeChance);
            detailItem.AddItem(ConfigData.Emotion.Happy, 100f - clickFood.config.likeChance);
            emotion = detailItem.GetItem();
        }
        else if (emotion == ConfigData.Emotion.Unhappy)
        {
            detailItem.AddItem(ConfigData.Emotion.Vunhappy, clickFood.config.hateChance);
            detailItem.AddItem(ConfigData.Emotion.Unhappy, 100f - clickFood.config.hateChance);
            emotion = detailItem.GetItem();
        }
        int result = 0;
        ConfigData.EnergyItem eItem;
        // Uses the first energy row whose level equals the pet's level. If none matches, the
        // result stays 0. Example with foodBaseRatio 3 and level 4: Happy gives 12, Vhappy 16,
        // Normal 8, and the final branch (Vunhappy) gives −12.
        for (int i = 0; i < ConfigData.instance.energyConfig.Count; i++)
        {
            if (ConfigData.instance.energyConfig[i].level == player.mPet.GetLvByType(player.mPet.charType))
            {
                eItem = ConfigData.instance.energyConfig[i];
                if (emotion == ConfigData.Emotion.Happy)
                {
                    result = eItem.foodBaseRatio * eItem.level;
                    PlatformTools.WellevelEventSend(InternalMsgManager._WellevelEvent.Evt_FeedLike);
                }
                else if (emotion == ConfigData.Emotion.Vhappy)
                {
                    result = eItem.foodBaseRatio * eItem.level + eItem.level;
                    PlatformTools.WellevelEventSend(InternalMsgManager._WellevelEvent.Evt_FeedBest);
                }
                else if (emotion == ConfigData.Emotion.Normal)
                {
                    result = eItem.foodBaseRatio * eItem.level - eItem.level;
                    PlatformTools.WellevelEventSend(InternalMsgManager._WellevelEvent.Evt_FeedNormal);
                }
                else if (emotion == ConfigData.Emotion.Unhappy)
                {
                    result = eItem.foodBaseRatio * eItem.level - eItem.foodBaseRatio * eItem.level;
                    PlatformTools.WellevelEventSend(InternalMsgManager._WellevelEvent.Evt_FeedUnLike);
                }
                else
                {
                    result = -eItem.foodBaseRatio * eItem.level;
                    PlatformTools.WellevelEventSend(InternalMsgManager._WellevelEvent.Evt_FeedDisgust);
                }
                break;
            }
        }
        return result;
    }

    /// <summary>
    /// Clearing enterMoment makes the next ChangeType rebuild directly instead of sliding out
    /// first.
    /// </summary>
    private void Reset()
    {
        transform.position = startPos;
        enterMoment = 0;
        isQuit = false;
    }

    /// <summary>
    /// Node of the visible chain. listIndex points into tableFoods, so the next or previous entry
    /// can be found with modulo arithmetic when the ring wraps.
    /// </summary>
    private class FoodItem
    {
        public FoodItem last, next;
        public Food food;
        public int listIndex;

        public FoodItem(Food food, int index)
        {
            this.food = food;
            this.listIndex = index;
        }
    }
    #endregion
}
