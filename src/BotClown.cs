/*
 * Drives a navmesh enemy that walks a routine of points, chases the player on sight, answers
 * alarms, can be stunned, and ends the run when it reaches the player. Update branches on
 * clownLogicState every frame. Short coroutines poll line of sight, and longer timed coroutines
 * decide when a chase gives up and the routine resumes. ChangeState is the only place that assigns
 * clownLogicState; it also clears canGo and stops the timed coroutines. Destinations go through
 * SetDestination, which snaps player targets to the ground, mirrors the chosen spot in the shared
 * targetPoint object and is gated by canSetDestination. Results are passed on to GameManager,
 * AudioManager and the animator connector.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.AI;

public class BotClown : MonoBehaviour
{
    /// <summary>
    /// Subscribers receive the new Ground when ChangeSoundEnter sees a different ground, and on
    /// every ChangeSoundExit call.
    /// </summary>
    public delegate void ClownChangedWalkingSound(Ground ground);
    public ClownChangedWalkingSound onClownChangedWalkingSound;
    public GameObject breakNearest;
    public GameObject breakNearestOld;
    public InteractableItem window;
    /// <summary>
    /// Street spot the clown currently heads for. PlayerRaycastToGround returns its mySpot before
    /// any other target, and Update widens the catch radius near it. It is the last entry of
    /// notAccesibles, or null once that list empties or the run ends.
    /// </summary>
    public NotAccesible notAccesible;
    /// <summary>
    /// Checked by GroundDeath: ground contact ends the run only when this is set and its jumpDeath
    /// flag is on.
    /// </summary>
    public NotAccesible notAccesibleJump;
    Coroutine coroutine;
    /// <summary>
    /// Handle of the running NextPoint or ExitPointAnimation coroutine. Alarms, stuns and
    /// ResetCanSetDestinationInMove use it to stop the pending routine step.
    /// </summary>
    Coroutine _moveCoroutine;
    /// <summary>
    /// Handle of the running StayAndDelayStreet. Each new street wait stops the previous one
    /// through this handle before starting, so only one street wait runs at a time.
    /// </summary>
    Coroutine _StayOnStreetCoroutine;
    /// <summary>
    /// Street spots the clown is currently inside, in the order it entered them; the newest entry
    /// is the active notAccesible.
    /// </summary>
    List<NotAccesible> notAccesibles = new List<NotAccesible>();
    Vector3 destinationSpot = Vector3.zero;
    /// <summary>
    /// Position recorded at the previous stuck check of ResetDestinationCoroutine. If the current
    /// position equals it exactly, the clown counts as stuck.
    /// </summary>
    Vector3 previousPosition = Vector3.zero;
    int difficultyLevel = 1;
    /// <summary>
    /// False while the player is hidden, as set by HideUnhide. It makes RaycastToPlayer fail and
    /// blocks every catch check in Update.
    /// </summary>
    bool canSee = true;

    /// <summary>
    /// World-space marker of the current navigation goal. A position of Vector3.zero means no goal,
    /// and ResetDestinationCoroutine skips its stuck check while that holds.
    /// </summary>
    public GameObject targetPoint;
    /// <summary>
    /// Sektor looked up from GameManager for the last connector the clown left. It is passed to
    /// InChaseRoutineCatch whenever a chase or a catch ends and the routine resumes.
    /// </summary>
    Sektor currentSectorConn;

    public NavMeshAgent agent;
    public int groundLevel;
    int routineCounter;

    public ClownSideCollides SideCollides { get; set; }

    public Ground ground;

    /// <summary>
    /// Current behaviour state. Only ChangeState assigns it, so switching through ChangeState keeps
    /// speed, props and timed coroutines consistent.
    /// </summary>
    public StateOfClown clownLogicState = StateOfClown.inPoint;

    /// <summary>
    /// Names the timed coroutine allowed to act when its wait ends (seePlayer, resetInChase,
    /// stayAndDelay, stayAndDelayStreet). A coroutine that finds another value does nothing.
    /// ChangeState resets it to none, which disarms all of them.
    /// </summary>
    CanGoInFunction _canGo;
    public CanGoInFunction canGo { get { return _canGo; } set { _canGo = value; } }

    public Routine currentRoutine;
    public Sektor currentSektor;
    public int currentPoint;

    Point destinationPoint;
    Transform destinationTransform;

    public Animator anim;
    AnimatorConnector animConnector;
    GameObject player;
    GameObject alarmObject;

    /// <summary>
    /// Each flag is true while a one-pass line-of-sight coroutine is running. The coroutine clears
    /// its flag after its short wait, and Update then starts a fresh one. In effect the front check
    /// polls about every 0.02 seconds and the rear check about every 0.05 seconds.
    /// </summary>
    bool isEnemyInWay;
    bool isEnemyehind;
    bool onRoad;

    [System.NonSerialized]
    public float lookWeight;
    public float lookSmoother = 3f;
    public Transform targetHead;
    public Transform eyes;
    public Camera camForEnd;
    /// <summary>
    /// Maximum distance at which a sighted player starts a chase.
    /// </summary>
    public float distancePlayer = 50f;
    public GameObject broom;
    public GameObject pendrek;

    /// <summary>
    /// Navmesh speeds picked by ChangeSpeed from environment and state: walking is 1.9 inside and
    /// 2.5 outside, chasing is 2.3 inside and 3.1 outside.
    /// </summary>
    float defaultSpeedInside = 1.9f;
    float defaultSpeedOutside = 2.5f;
    float chaseSpeedInside = 2.3f;
    float chaseSpeedOutside = 3.1f;

    /// <summary>
    /// Half-angle in degrees of the view cone used by GetMeEnemyInFront. The player counts as in
    /// front when the angle between the eyes-to-player vector and transform.forward is under 70.
    /// </summary>
    float fov = 70f;
    /// <summary>
    /// Start time shared by SeePlayer, StayAndDelay, StayAndDelayStreet and ResetInChase. When a
    /// newer one of these starts, it overwrites the value. An older one then finds that less time
    /// has passed than it waited, and returns without acting.
    /// </summary>
    float timedelay;

    /// <summary>
    /// Gate for issuing a new navmesh path. In chase and alarm states, SetDestination closes it
    /// after one path. Callers set it to true right before a call that must take effect.
    /// </summary>
    bool canSetDestination = true;
    Enviroment enviroment = Enviroment.inside;

    /// <summary>
    /// Extra activity carried out while walking a routine. While it is not none, the next
    /// SetClownAnim call ends it and restores the normal speed.
    /// </summary>
    private enum AdditionalWork
    {
        none,
        brooming
    }

    private AdditionalWork additionalWork = AdditionalWork.none;

    /// <summary>
    /// targetPoint is unparented so the marker stays fixed in world space instead of moving with
    /// the clown. The clown subscribes to both GameManager alert events and starts the stuck check,
    /// which runs for the whole life of the object.
    /// </summary>
    void Awake()
    {
        targetPoint.transform.parent = null;
        agent = GetComponent<NavMeshAgent>();
        ChangeSpeed();

        animConnector = anim.GetComponent<AnimatorConnector>();
        player = GameManager.instance.player;
        targetHead = player.transform;
        GameManager.instance.onAlert += Alarm;
        GameManager.instance.onMustComeAlert += AlarmMustCome;
        StartCoroutine(ResetDestinationCoroutine());
    }

    void Update()
    {
        // All behaviour pauses while the game is stopped, for example after StopClown or
        // GroundDeath, until ResetMe sets the flag again.
        if (GameManager.instance.gameIsRuning)
        {
            switch (clownLogicState)
            {
                case StateOfClown.inPoint:

                    // At a point, the catch uses the full 3D distance with a radius of 1.5. The
                    // method returns right after StopClown so nothing else runs in the frame that
                    // ends the game.
                    if (Vector3.Distance(transform.position, player.transform.position) < 1.5f && canSee)
                    {
                        StopClown();
                        return;
                    }
                    // Starts a single sight check if none is running. Because the coroutine clears
                    // the flag itself, this line starts another one on the frame after it
                    // finishes.
                    if (!isEnemyInWay)
                    {
                        isEnemyInWay = true;
                        StartCoroutine(CheckIfPlayerInMyWay());
                    }
                    if (GameManager.instance.canViewBehind && !isEnemyehind)
                    {
                        isEnemyehind = true;
                        StartCoroutine(CheckIfPlayerInBehind());
                    }
                    break;
                case StateOfClown.inMove:
                    // Points with a wait must be reached more closely than pass-through points. A
                    // point with duration above 0 starts turning to its rotation within 1 unit and
                    // is entered within 0.3. A point with duration 0 turns within 1.5 and is
                    // entered within 1. EnteredPoint switches to inPoint, so entering fires once
                    // per arrival.
                    if (currentRoutine.points[currentPoint].duration > 0)
                    {
                        if (Vector3.Distance(transform.position, currentRoutine.points[currentPoint].transform.position) < 1f)
                        {
                            transform.rotation = Quaternion.RotateTowards(transform.rotation, currentRoutine.points[currentPoint].transform.rotation, 200 * Time.deltaTime);

                            if (Vector3.Distance(transform.position, currentRoutine.points[currentPoint].transform.position) < 0.3f)
                            {
                                EnteredPoint(currentPoint);
                            }
                        }
                    }
                    else if (Vector3.Distance(transform.position, currentRoutine.points[currentPoint].transform.position) < 1.5f)
                    {
                        transform.rotation = Quaternion.RotateTowards(transform.rotation, currentRoutine.points[currentPoint].transform.rotation, 200 * Time.deltaTime);

                        if (Vector3.Distance(transform.position, currentRoutine.points[currentPoint].transform.position) < 1f)
                        {
                            EnteredPoint(currentPoint);
                        }
                    }
                    // Sight checks pause while the street wait holds the clown, including the
                    // extra 4 seconds that StreetDelayOff keeps after it switches back to inMove.
                    if (canGo != CanGoInFunction.stayAndDelayStreet)
                    {
                        if (!isEnemyInWay)
                        {
                            isEnemyInWay = true;
                            StartCoroutine(CheckIfPlayerInMyWay());
                        }
                        if (GameManager.instance.canViewBehind && !isEnemyehind)
                        {
                            isEnemyehind = true;
                            StartCoroutine(CheckIfPlayerInBehind());
                        }
                    }
                    break;
                case StateOfClown.inChase:
                    // A catch requires the player to be within 1.7 vertically, so a player a floor
                    // above is not caught. It then requires 1.2 horizontally. For example, 1.0
                    // apart horizontally and 0.5 vertically is a catch, while 1.0 horizontally and
                    // 2.0 vertically is not.
                    if (Mathf.Abs(transform.position.y - player.transform.position.y) < 1.7f)
                    {
                        if (Vector2.Distance(new Vector2(transform.position.x, transform.position.z),
                            new Vector2(player.transform.position.x, player.transform.position.z)) < 1.2f && canSee)
                        {
                            StopClown();
                            return;
                        }
                        // When parked within 0.2 of the street spot, or of the window break
                        // position if there is no street spot, the horizontal catch radius grows
                        // to 1.7 and the clown idles there instead of running.
                        if (notAccesible != null)
                        {
                            if (Vector3.Distance(new Vector3(transform.position.x, transform.position.y, transform.position.z), new Vector3(notAccesible.mySpot.transform.position.x, notAccesible.mySpot.transform.position.y, notAccesible.mySpot.transform.position.z)) < 0.2f)
                            {
                                if (Vector2.Distance(new Vector2(transform.position.x, transform.position.z),
                                    new Vector2(player.transform.position.x, player.transform.position.z))<1.7f && canSee)
                                {
                                    StopClown();
                                    return;
                                }
                                SetClownAnim("AnimState", ClownAnimState.idleWthroughWindow);
                            }
                        }
                        else if (window != null)
                        {
                            if (Vector3.Distance(new Vector3(transform.position.x, transform.position.y, transform.position.z), new Vector3(window.GetBreakPos().transform.position.x, window.GetBreakPos().transform.position.y, window.GetBreakPos().transform.position.z)) < 0.2f)
                            {
                                if (Vector2.Distance(new Vector2(transform.position.x, transform.position.z),
                                    new Vector2(player.transform.position.x, player.transform.position.z)) < 1.7f && canSee)
                                {
                                    StopClown();
                                    return;
                                }
                                SetClownAnim("AnimState", ClownAnimState.idleWthroughWindow);
                            }
                        }
                    }
                    // Within 1.5 of its goal, the chase re-targets the player. On a road with a
                    // street spot, the clown turns to the spot's rotation and starts the 17 second
                    // street wait, unless that wait is already armed.
                    if (Vector3.Distance(targetPoint.transform.position, transform.position) < 1.5f)
                    {
                        canSetDestination = true;
                        SetDestination(player.transform);
                        if (onRoad && notAccesible != null)
                        {
                            transform.rotation = Quaternion.RotateTowards(transform.rotation, notAccesible.mySpot.transform.rotation, 200 * Time.deltaTime);
                            if (canGo != CanGoInFunction.stayAndDelayStreet)
                            {
                                if (_StayOnStreetCoroutine != null)
                                {
                                    StopCoroutine(_StayOnStreetCoroutine);
                                }
                                canGo = CanGoInFunction.stayAndDelayStreet;
                                _StayOnStreetCoroutine = StartCoroutine(StayAndDelayStreet());
                            }
                        }
                    }

                    if (!isEnemyInWay)
                    {
                        isEnemyInWay = true;
                        StartCoroutine(CheckIfPlayerInMyWay());
                    }


                    break;
                case StateOfClown.inDoor:
                    break;
                case StateOfClown.inAlarm:

                    // In an alarm the catch radius is 1.2 in full 3D distance.
                    if (Vector3.Distance(transform.position, player.transform.position) < 1.2f && canSee)
                    {
                        StopClown();
                        return;
                    }
                    // On reaching the alarm object within 1 unit, the goal marker is cleared to
                    // zero, alarmObject is pointed at the marker, the clown idles, and
                    // InAlarmPauseDelay resumes the unsighted chase after 1.3 seconds.
                    if (Vector3.Distance(transform.position, alarmObject.transform.position) < 1f)
                    {
                        targetPoint.transform.position = Vector3.zero;

                        alarmObject = targetPoint;
                        SetClownAnim("AnimState", ClownAnimState.idleWthroughWindow);
                        StartCoroutine(InAlarmPauseDelay());

                        return;
                    }
                    // Within 0.5 of the goal, ResetCanSetDestinationInAlarm either starts the 7
                    // second wait (player hidden) or re-targets the player.
                    if (Vector3.Distance(targetPoint.transform.position, transform.position) < 0.5f)
                    {
                        ResetCanSetDestinationInAlarm();
                    }
                    if (!isEnemyInWay)
                    {
                        isEnemyInWay = true;
                        StartCoroutine(CheckIfPlayerInMyWay());
                    }
                    break;
                case StateOfClown.inChaseDontSee:
                    // The unsighted chase uses the alarm's 1.2 catch radius, and 1.7 once parked
                    // at a street spot or window.
                    if (Vector3.Distance(transform.position, player.transform.position) < 1.2f && canSee)
                    {
                        StopClown();
                        return;
                    }
                    if (notAccesible != null)
                    {
                        // On a road, the clown turns to the spot's rotation only while it is
                        // between 0.13 and 1 from the spot, so it faces the set direction as it
                        // arrives. Turning stops once it is practically standing on the spot.
                        if (onRoad && Vector3.Distance(new Vector3(transform.position.x, transform.position.y, transform.position.z), new Vector3(notAccesible.mySpot.transform.position.x, notAccesible.mySpot.transform.position.y, notAccesible.mySpot.transform.position.z)) > 0.13f && Vector3.Distance(new Vector3(transform.position.x, transform.position.y, transform.position.z), new Vector3(notAccesible.mySpot.transform.position.x, notAccesible.mySpot.transform.position.y, notAccesible.mySpot.transform.position.z)) < 1f)
                        {
                            transform.rotation = Quaternion.RotateTowards(transform.rotation, notAccesible.mySpot.transform.rotation, 200 * Time.deltaTime);
                        }
                        if (Vector3.Distance(new Vector3(transform.position.x, transform.position.y, transform.position.z), new Vector3(notAccesible.mySpot.transform.position.x, notAccesible.mySpot.transform.position.y, notAccesible.mySpot.transform.position.z)) < 0.2f)
                        {
                            if (Vector3.Distance(transform.position, player.transform.position) < 1.7f && canSee)
                            {
                                StopClown();
                                return;
                            }
                            SetClownAnim("AnimState", ClownAnimState.idleWthroughWindow);
                        }
                    }
                    else if (window != null)
                    {
                        if (Vector3.Distance(new Vector3(transform.position.x, transform.position.y, transform.position.z), new Vector3(window.GetBreakPos().transform.position.x, window.GetBreakPos().transform.position.y, window.GetBreakPos().transform.position.z)) < 0.2f)
                        {
                            if (Vector3.Distance(transform.position, player.transform.position) < 1.7f && canSee)
                            {
                                StopClown();
                                return;
                            }
                            SetClownAnim("AnimState", ClownAnimState.idleWthroughWindow);
                        }
                    }
                    // Arriving within 1.5 of the goal hands over to
                    // ResetCanSetDestinationInChaseDontSee, which either starts the 7 second wait
                    // or re-targets the player.
                    if (Vector3.Distance(targetPoint.transform.position, transform.position) < 1.5f)
                    {
                        ResetCanSetDestinationInChaseDontSee();

                        if (onRoad && notAccesible != null)
                        {
                            transform.rotation = Quaternion.RotateTowards(transform.rotation, notAccesible.mySpot.transform.rotation, 200 * Time.deltaTime);
                        }
                    }
                    if (!isEnemyInWay)
                    {
                        isEnemyInWay = true;
                        StartCoroutine(CheckIfPlayerInMyWay());
                    }
                    break;
                case StateOfClown.inStunned:
                    break;
                default:
                    break;
            }
        }
    }

    /// <summary>
    /// Re-sends the current goal when the clown is travelling. The call is ignored while it stands
    /// at a point or is stunned.
    /// </summary>
    public void ResetSamePoint()
    {
        if (clownLogicState != StateOfClown.inPoint && clownLogicState != StateOfClown.inStunned)
        {
            SetDestination(targetPoint.transform);
        }
    }

    /// <summary>
    /// Stuck check that runs every 2.5 seconds. If the clown has a non-zero goal and is at exactly
    /// the position of the previous check, the destination is re-issued. After 0.01 seconds, in a
    /// travelling state, if the computed path ends more than 1 unit above or below the goal, the
    /// agent is pointed straight at the goal again. previousPosition is only updated while a goal
    /// exists.
    /// </summary>
    IEnumerator ResetDestinationCoroutine()
    {
        while (true)
        {
            if (clownLogicState != StateOfClown.inPoint && clownLogicState != StateOfClown.inStunned && targetPoint.transform.position != Vector3.zero)
            {
                if (previousPosition == transform.position)
                {

                    canSetDestination = true;
                    SetDestination(targetPoint.transform);
                    yield return new WaitForSeconds(0.01f);
                    bool needToRepath = false;
                    // The state is read again after the 0.01 second wait, because it may have
                    // changed since the loop's entry check. inPoint and inDoor skip the height
                    // re-path.
                    switch (clownLogicState)
                    {
                        case StateOfClown.inPoint:
                            break;
                        case StateOfClown.inMove:
                            needToRepath = true;
                            break;
                        case StateOfClown.inChase:
                            needToRepath = true;
                            break;
                        case StateOfClown.inDoor:
                            break;
                        case StateOfClown.inAlarm:
                            needToRepath = true;
                            break;
                        case StateOfClown.inChaseDontSee:
                            needToRepath = true;
                            break;
                    }
                    if (needToRepath)
                    {
                        if (Mathf.Abs(agent.pathEndPosition.y - targetPoint.transform.position.y) > 1f)
                        {
                            agent.SetDestination(targetPoint.transform.position);
                        }
                    }
                }
                previousPosition = transform.position;
            }
            yield return new WaitForSeconds(2.5f);
        }

    }


    /// <summary>
    /// A player target is replaced by a ground point from PlayerRaycastToGround, or by a point 0.65
    /// below the player if that returns zero, and the result is stored in targetPoint. In chase and
    /// alarm states, a new path is sent only when the agent's destination is more than 1.3 from the
    /// player, and the gate then closes. Other states compare against the goal itself and leave the
    /// gate open.
    /// </summary>
    public void SetDestination(Transform transPos)
    {
        if (transPos.tag == "Player")
        {
            if (canSetDestination)
            {
                // While the player is above y -2 with z above -10, the clown only idles and no new
                // path is sent.
                if (transPos.position.y > -2f)
                {
                    if (transPos.position.z > -10f)
                    {
                        SetClownAnim("AnimState", ClownAnimState.idleWthroughWindow);
                        return;
                    }
                }

                // Both branches snap the target to the ground. The first, for a player above y -2
                // with z above -30, also marks the clown as on the road and turns head rotation
                // on.
                if (transPos.position.y > -2f && transPos.position.z > -30f)
                {
                    Vector3 temp = PlayerRaycastToGround();
                    onRoad = true;
                    animConnector.rotateHead = true;
                    if (temp != Vector3.zero)
                    {
                        targetPoint.transform.position = temp;

                        transPos = targetPoint.transform;
                    }
                    else
                    {
                        targetPoint.transform.position = new Vector3(transPos.position.x, transPos.position.y - 0.65f, transPos.position.z);
                        transPos = targetPoint.transform;
                    }
                }
                else
                {
                    Vector3 tTemp = PlayerRaycastToGround();
                    if (tTemp != Vector3.zero)
                    {
                        targetPoint.transform.position = tTemp;

                        transPos = targetPoint.transform;
                    }
                    else
                    {
                        targetPoint.transform.position = new Vector3(transPos.position.x, transPos.position.y - 0.65f, transPos.position.z);
                        transPos = targetPoint.transform;
                    }
                }
            }
        }
        destinationTransform = transPos;
        if (clownLogicState == StateOfClown.inChase || clownLogicState == StateOfClown.inChaseDontSee || clownLogicState == StateOfClown.inAlarm)
        {
            // The distance is measured to the player, not to the snapped goal. For example, a
            // current destination 1.0 from the player keeps the path, while 2.0 sends a new path
            // to the new ground point and closes the gate.
            if (canSetDestination && Vector3.Distance(agent.destination, player.transform.position) > 1.3f)
            {
                canSetDestination = false;
                targetPoint.transform.position = transPos.position;
                if (targetPoint.transform.position == Vector3.zero)
                {
                    Debug.Log("evo ga 0");
                }
                agent.SetDestination(transPos.position);
                StartCoroutine(CheckDestinationPoint());
                SetAnim();
            }
        }
        else
        {
            // Outside chase states the distance is measured to the goal itself. For example, a
            // routine point 1.0 from the current destination is not re-sent, which is why callers
            // that need a fresh path first reopen the gate.
            if (canSetDestination && Vector3.Distance(agent.destination, transPos.position) > 1.3f)
            {
                if (targetPoint.transform.position == Vector3.zero)
                {
                    Debug.Log("evo ga 0");
                }
                targetPoint.transform.position = transPos.position;
                agent.SetDestination(transPos.position);
                StartCoroutine(CheckDestinationPoint());
                if (onRoad && clownLogicState == StateOfClown.inChase)
                {

                    if (_StayOnStreetCoroutine != null)
                    {
                        StopCoroutine(_StayOnStreetCoroutine);
                    }
                    canGo = CanGoInFunction.stayAndDelayStreet;
                    _StayOnStreetCoroutine = StartCoroutine(StayAndDelayStreet());
                }

            }
        }
    }

    IEnumerator CheckDestinationPoint()
    {
        yield return new WaitForSeconds(2f);
        bool needToRepath = false;
        switch (clownLogicState)
        {
            case StateOfClown.inPoint:
                break;
            case StateOfClown.inMove:
                needToRepath = true;
                break;
            case StateOfClown.inChase:
                needToRepath = true;
                break;
            case StateOfClown.inDoor:
                break;
            case StateOfClown.inAlarm:
                needToRepath = true;
                break;
            case StateOfClown.inChaseDontSee:
                needToRepath = true;
                break;
        }
        if (needToRepath)
        {
            if (Mathf.Abs(agent.pathEndPosition.y - targetPoint.transform.position.y) > 1f)
            {
            }
        }
    }

    /// <summary>
    /// Ends an alarm run once the goal is reached. With the player hidden, the clown switches to
    /// inChaseDontSee, clears the goal, idles, plays a sound and arms the 7 second StayAndDelay.
    /// With the player visible, it switches to inChaseDontSee and heads for the player. canGo is
    /// set after ChangeState because ChangeState had just armed seePlayer, and replacing it makes
    /// that SeePlayer run do nothing.
    /// </summary>
    private void ResetCanSetDestinationInAlarm()
    {
        if (!canSee)
        {
            ChangeState(StateOfClown.inChaseDontSee);
            canSetDestination = true;
            targetPoint.transform.position = Vector3.zero;
            SetClownAnim("AnimState", ClownAnimState.idleWthroughWindow);
            StopCoroutine(StayAndDelay());
            canGo = CanGoInFunction.stayAndDelay;

            StartCoroutine(StayAndDelay());


            AudioManager.instance.PlayEffectFromFolder("Kad te trazi i stoji pored tebe");
        }
        else
        {
            if (canSee)
            {
                ChangeState(StateOfClown.inChaseDontSee);
                canSetDestination = true;
                SetDestination(GameManager.instance.player.transform);
            }
        }

    }
    /// <summary>
    /// Walking-state version of the same decision. It acts only when no timed wait is armed. With
    /// the player hidden, it also stops the pending routine step, so the clown waits 7 seconds
    /// instead of walking on.
    /// </summary>
    private void ResetCanSetDestinationInMove()
    {
        if (canGo == CanGoInFunction.none)
        {
            if (!canSee)
            {
                if (_moveCoroutine != null)
                {
                    StopCoroutine(_moveCoroutine);
                }
                canSetDestination = true;
                targetPoint.transform.position = Vector3.zero;
                SetClownAnim("AnimState", ClownAnimState.idleWthroughWindow);
                StopCoroutine(StayAndDelay());
                canGo = CanGoInFunction.stayAndDelay;

                StartCoroutine(StayAndDelay());


                AudioManager.instance.PlayEffectFromFolder("Kad te trazi i stoji pored tebe");
            }
            else
            {
                if (canSee)
                {
                    canSetDestination = true;
                    SetDestination(GameManager.instance.player.transform);
                }
            }
        }
    }

    /// <summary>
    /// Acts only when some timed wait is armed. Entering inChaseDontSee arms seePlayer, so this
    /// normally passes; once the 7 second wait is armed, repeated arrivals restart that wait.
    /// </summary>
    private void ResetCanSetDestinationInChaseDontSee()
    {
        if (canGo != CanGoInFunction.none)
        {
            if (!canSee)
            {
                canSetDestination = true;
                targetPoint.transform.position = Vector3.zero;
                SetClownAnim("AnimState", ClownAnimState.idleWthroughWindow);
                StopCoroutine(StayAndDelay());
                canGo = CanGoInFunction.stayAndDelay;

                StartCoroutine(StayAndDelay());


                AudioManager.instance.PlayEffectFromFolder("Kad te trazi i stoji pored tebe");
            }
            else
            {
                if (canSee)
                {
                    canSetDestination = true;
                    SetDestination(GameManager.instance.player.transform);
                }
            }
        }
    }

    /// <summary>
    /// After the 1.3 second pause at an alarm, the clown switches to the unsighted chase, reopens
    /// the gate and heads for the player. SetAnim then picks run or idle from the new path.
    /// </summary>
    IEnumerator InAlarmPauseDelay()
    {
        yield return new WaitForSeconds(1.3f);
        Debug.LogError("InAlarmPauseDelay");
        ChangeState(StateOfClown.inChaseDontSee);
        canSetDestination = true;
        SetDestination(player.transform);
        SetAnim();
    }

    /// <summary>
    /// Chooses the arrival animation: the point's own clown animation if set, otherwise idle for a
    /// timed point and walk for a pass-through point. A point without an exit animation plays its
    /// start animation if named and moves on after its duration through NextPoint. A point with an
    /// exit animation goes through ExitPointAnimation, which adds one more second.
    /// </summary>
    public void EnteredPoint(int pointPos)
    {
        ChangeState(StateOfClown.inPoint);
        currentPoint = pointPos;
        if (currentRoutine.points[currentPoint].animationNameOnClown != ClownAnimState.none)
        {
            SetClownAnim("AnimState", currentRoutine.points[currentPoint].animationNameOnClown);
        }
        else if (currentRoutine.points[currentPoint].duration > 0)
        {
            SetClownAnim("AnimState", ClownAnimState.idleWthroughWindow);
        }
        else
        {
            SetClownAnim("AnimState", ClownAnimState.walk);
        }
        if (currentRoutine.points[currentPoint].animationNameOnClownExit == ClownAnimState.none)
        {
            if (!string.IsNullOrEmpty(currentRoutine.points[currentPoint].animationNameStart))
            {
                currentRoutine.points[currentPoint].AnimStart();
            }
            _moveCoroutine = StartCoroutine(NextPoint(currentRoutine.points[currentPoint].duration));
        }
        else
        {
            _moveCoroutine = StartCoroutine(ExitPointAnimation(currentRoutine.points[currentPoint].duration));
        }
    }

    IEnumerator ExitPointAnimation(float duration)
    {
        // Called before the wait so that brooming, if that is the exit animation, starts while the
        // clown stands at the point.
        CheckAdditionalWorkOn(currentRoutine.points[currentPoint].animationNameOnClownExit);

        yield return new WaitForSeconds(duration);
        if (currentRoutine.points[currentPoint].animationNameOnClownExit != ClownAnimState.none)
        {
            SetClownAnim("AnimState", currentRoutine.points[currentPoint].animationNameOnClownExit);
        }

        //continue to next
        _moveCoroutine = StartCoroutine(NextPoint(1f));
    }


    /// <summary>
    /// After the wait, advances to the next point or asks GameManager for a new random routine at
    /// the end. Example: with 3 points and currentPoint 2, the check 3 &gt; 3 fails, so a new
    /// routine is chosen.
    /// </summary>
    public IEnumerator NextPoint(float duration)
    {
        yield return new WaitForSeconds(duration);
        if (currentRoutine.points.Length > currentPoint + 1)
        {
            currentPoint++;
            SetNextPointToGo();
        }
        else
        {
            GameManager.instance.SetRandomRoutine();
        }


    }

    /// <summary>
    /// Chase and alarm states keep their state, and only other states switch to inMove. The walk
    /// animation is skipped while brooming, because a SetClownAnim call would end the brooming and
    /// restore the normal speed.
    /// </summary>
    public void SetNextPointToGo()
    {
        if (currentRoutine.points.Length > currentPoint)
        {
            if (clownLogicState != StateOfClown.inChase && clownLogicState != StateOfClown.inAlarm && clownLogicState != StateOfClown.inChaseDontSee)
            {
                ChangeState(StateOfClown.inMove);
            }
            canSetDestination = true;
            SetDestination(currentRoutine.points[currentPoint].transform);
            if (additionalWork!=AdditionalWork.brooming)
            {
                SetClownAnim("AnimState", ClownAnimState.walk);
            }
        }
        else
        {
            GameManager.instance.SetRandomRoutine();
        }
    }

    /// <summary>
    /// Writes the state as an integer animator parameter. Any active extra work ends first. While
    /// the game is stopped the animator is left untouched, so the catch pose set by StopClown stays
    /// in place.
    /// </summary>
    void SetClownAnim(string nameOFAnim, ClownAnimState clownAnimState)
    {
        if (additionalWork != AdditionalWork.none)
        {
            CheckAdditionalWorkOff();
        }
        if (GameManager.instance.gameIsRuning)
            anim.SetInteger(nameOFAnim, (int)clownAnimState);
    }


    /// <summary>
    /// Same as SetClownAnim but also applies while the game is stopped. StopClown relies on it for
    /// the grab animation, because it has already cleared gameIsRuning at that point.
    /// </summary>
    void SetClownMustAnim(string nameOFAnim, ClownAnimState clownAnimState)
    {
        if (additionalWork != AdditionalWork.none)
        {
            CheckAdditionalWorkOff();
        }
        anim.SetInteger(nameOFAnim, (int)clownAnimState);
    }


    public void StairsUp()
    {
        SetClownAnim("AnimState", ClownAnimState.stairsUp);
    }

    public void StairsDown()
    {
        SetClownAnim("AnimState", ClownAnimState.stairsDown);
    }

    public void FlatGround()
    {
        SetClownAnim("AnimState", ClownAnimState.walk);
    }

    public void Wait()
    {
        SetClownAnim("AnimState", ClownAnimState.idleWthroughWindow);
    }

    /// <summary>
    /// A single pass of the front sight check. Seeing the player within distancePlayer starts
    /// inChase toward the player. Losing sight during inChase drops to inChaseDontSee. In
    /// inChaseDontSee with the player not hidden, the clown keeps re-targeting. The flag is cleared
    /// after 0.02 seconds, so the loop ends after one pass.
    /// </summary>
    IEnumerator CheckIfPlayerInMyWay()
    {
        while (isEnemyInWay)
        {
            if (GetMeEnemyInFront() && Vector3.Distance(transform.position, player.transform.position) < distancePlayer)
            {
                ChangeState(StateOfClown.inChase);
                SetDestination(GameManager.instance.player.transform);
            }
            else if (clownLogicState == StateOfClown.inChase)
            {
                ChangeState(StateOfClown.inChaseDontSee);
            }
            else if (clownLogicState == StateOfClown.inChaseDontSee && canSee)
            {
                SetDestination(GameManager.instance.player.transform);
            }

            yield return new WaitForSeconds(0.02f);
            isEnemyInWay = false;
        }
    }

    /// <summary>
    /// A single pass of the all-round check, limited to 3 units and without the view cone. Update
    /// starts it at points and while walking when GameManager.canViewBehind is on.
    /// </summary>
    IEnumerator CheckIfPlayerInBehind()
    {
        while (isEnemyehind)
        {
            Vector3 direction = player.transform.position - eyes.position;
            if (RaycastToPlayer(eyes.position, direction, 3) && Vector3.Distance(transform.position, player.transform.position) < distancePlayer)
            {
                ChangeState(StateOfClown.inChase);
                SetDestination(GameManager.instance.player.transform);
            }
            else
            {
                if (clownLogicState == StateOfClown.inChase)
                {
                    ChangeState(StateOfClown.inChaseDontSee);
                }
                // This is a separate if rather than an else, so a clown that was just dropped from
                // inChase also re-targets the player in the same pass.
                if (clownLogicState == StateOfClown.inChaseDontSee)
                {
                    SetDestination(GameManager.instance.player.transform);
                }
            }

            yield return new WaitForSeconds(0.05f);
            isEnemyehind = false;
        }
    }

    /// <summary>
    /// Casts a ray only when the player is inside the 70 degree cone. For example, a player 80
    /// degrees off the facing direction returns false with no raycast.
    /// </summary>
    public bool GetMeEnemyInFront()
    {
        Vector3 direction = player.transform.position - eyes.position;
        float angle = Vector3.Angle(player.transform.position - eyes.position, transform.forward);
        if (angle < fov)
        {
            return RaycastToPlayer(eyes.position, direction);
        }
        return false;
    }

    /// <summary>
    /// Returns true only when canSee is on and the first collider hit within maxDist is tagged
    /// Player and lies outside the region where y &gt; -2 and z &gt; -10. The inverted mask makes
    /// the ray skip the layers in the original mask and hit all others.
    /// </summary>
    bool RaycastToPlayer(Vector3 from, Vector3 dir, float maxDist = 50)
    {
        if (canSee)
        {
            RaycastHit hit;

            int layerMask = 20;
            //invert the mask.
            layerMask = ~layerMask;

            Ray rayToDestination = new Ray(from, dir);
            Debug.DrawLine(from, dir, Color.green);


            if (Physics.Raycast(rayToDestination, out hit, maxDist, layerMask))
            {
                if (hit.transform.tag == "Player")
                {
                    if (hit.point.y > -2f)
                    {
                        if (hit.point.z > -10f)
                        {
                            return false;
                        }
                    }
                    return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Target priority is the active street spot, then, without a street spot, the window break
    /// position. Otherwise a ray up to 6 units straight down from the player gives the ground, with
    /// a fallback 0.65 below the player. The nearest navmesh edge replaces that point when it is
    /// within 1.4 horizontally: an edge 1.0 away is used, while one 2.0 away leaves the raw point.
    /// Returns zero when no navmesh edge is found, and callers treat zero as no point.
    /// </summary>
    Vector3 PlayerRaycastToGround()
    {
        if (notAccesible != null)
        {
            return notAccesible.mySpot.transform.position;
        }

        if (window == null)
        {
            RaycastHit hit;

            int layerMask = 20;
            //invert the mask.
            layerMask = ~layerMask;

            Ray rayToDestination = new Ray(player.transform.position, -Vector3.up);


            Debug.DrawLine(player.transform.position, -Vector3.up, Color.green);

            Vector3 destination = Vector3.zero;

            if (Physics.Raycast(rayToDestination, out hit, 6, layerMask))
            {
                destination = hit.point;
            }
            if (destination == Vector3.zero)
            {
                destination = new Vector3(player.transform.position.x, player.transform.position.y - 0.65f, player.transform.position.z);
            }
            NavMeshHit navHit;
            if (NavMesh.FindClosestEdge(destination, out navHit, -1))
            {
                if (Vector2.Distance(new Vector2(navHit.position.x, navHit.position.z),
                    new Vector2(destination.x, destination.z)) < 1.4f)
                {
                    return navHit.position;
                }
                return destination;
            }
        }
        else
        {
            return window.GetBreakPos().transform.position;
        }


        return Vector3.zero;
    }

    /// <summary>
    /// Debug outline on the XZ plane made of 30 segments. Each step adds 12 degrees, so segment 0
    /// runs from angle 0 to 12 degrees and the last one closes the circle at 360.
    /// </summary>
    void DrawCircle(Vector3 center, float radius, Color color)
    {
        Vector3 start = center + new Vector3(radius, 0, 0);
        for (int i = 0; i < 30; i++)
        {
            float angle = (i + 1) / 30f * Mathf.PI * 2.0f;

            Vector3 end = center + new Vector3(Mathf.Cos(angle) * radius, 0, Mathf.Sin(angle) * radius);

            Debug.DrawLine(start, end, color);

            start = end;
        }
    }

    /// <summary>
    /// Waits 16 seconds inside or 1 second outside, then acts only if not superseded and still
    /// armed with seePlayer. If the player cannot be seen, the clown moves on to ResetInChase; if
    /// it can, it re-targets the player. A hidden player always leads to ResetInChase, because
    /// RaycastToPlayer returns false while canSee is off.
    /// </summary>
    IEnumerator SeePlayer()
    {
        timedelay = Time.timeSinceLevelLoad;
        float seePlayerDelay = 1;
        if (enviroment == Enviroment.inside)
        {
            seePlayerDelay = 16;
        }
        yield return new WaitForSeconds(seePlayerDelay);
        // If another timed coroutine restarted the shared clock during the wait, less time has
        // elapsed and this run stops here.
        if (Time.timeSinceLevelLoad - timedelay < seePlayerDelay)
        {
            yield return null;
        }
        else if (canGo == CanGoInFunction.seePlayer)
        {
            if (canSee || (!canSee && Vector3.Distance(transform.position, player.transform.position) >= 1.5f))
            {
                Vector3 direction = player.transform.position - eyes.position;
                if (!RaycastToPlayer(eyes.position, direction))
                {
                    Debug.LogError("SeePlayer callResetinchase");
                    StopCoroutine(ResetInChase());
                    canGo = CanGoInFunction.resetInChase;

                    StartCoroutine(ResetInChase());

                    SetAnim();
                }
                else
                {
                    Debug.LogError("SeePlayer SetDestination");
                    canSetDestination = true;
                    SetDestination(GameManager.instance.player.transform);
                }
            }
            else
            {
                Debug.LogError("Cannot SeePlayer don't return");
                StopCoroutine(ResetInChase());
                canGo = CanGoInFunction.resetInChase;

                StartCoroutine(ResetInChase());

                SetAnim();
            }
        }
    }

    /// <summary>
    /// Sends an iOS haptic of type None. It is called 10 seconds after a light impact through
    /// Invoke, and from ResetMe.
    /// </summary>
    void HapticDelay()
    {
        iOSHapticFeedback.Instance.Trigger(iOSHapticFeedback.iOSFeedbackType.None);
    }

    /// <summary>
    /// A 7 second wait with the head fixed, used after the player hides from a chase or alarm. If
    /// the wait is not superseded, the device vibrates. If stayAndDelay is still armed, the patrol
    /// resumes: the blood screen is hidden, GameManager resumes the routine for currentSectorConn,
    /// and speed and animation are reset. A clown not in inMove is switched to inMove, which also
    /// clears canGo.
    /// </summary>
    IEnumerator StayAndDelay()
    {
        timedelay = Time.timeSinceLevelLoad;
        animConnector.rotateHead = false;
        yield return new WaitForSeconds(7);
        if (Time.timeSinceLevelLoad - timedelay < 7)
        {
            Debug.LogError("stayAndDelay return");
            yield return null;
        }
        else
        {
            Debug.LogError("stayAndDelay");

            if (iOSHapticFeedback.Instance.IsSupported())
            {
                iOSHapticFeedback.Instance.Trigger(iOSHapticFeedback.iOSFeedbackType.ImpactLight);
                // Invoke looks the method up by name, so this string must match HapticDelay.
                Invoke("HapticDelay", 10);
            }
            else
                Handheld.Vibrate();

            if (canGo == CanGoInFunction.stayAndDelay)
            {
                if (clownLogicState != StateOfClown.inMove)
                {
                    ChangeState(StateOfClown.inMove);
                }
                else
                {
                    canGo = CanGoInFunction.none;

                    StopCoroutine(StayAndDelay());
                    if (_StayOnStreetCoroutine != null)
                    {
                        StopCoroutine(_StayOnStreetCoroutine);
                    }
                    StopCoroutine(SeePlayer());
                    StopCoroutine(ResetInChase());
                    StopCoroutine(CheckIfPlayerInMyWay());
                    StopCoroutine(CheckIfPlayerInBehind());
                }
                GameManager.instance.guiManager.imgBloodScreen.gameObject.SetActive(false);
                GameManager.instance.InChaseRoutineCatch(currentSectorConn);
                ChangeSpeed();

                SetAnim();
            }
        }
    }


    /// <summary>
    /// The street version of the 7 second wait: 17 seconds with head rotation on. A clown not yet
    /// in inMove is switched to inMove but keeps canGo at stayAndDelayStreet for 4 more seconds
    /// through StreetDelayOff, so Update skips sight checks while it walks away.
    /// </summary>
    IEnumerator StayAndDelayStreet()
    {
        timedelay = Time.timeSinceLevelLoad;
        animConnector.rotateHead = true;
        yield return new WaitForSeconds(17);
        if (Time.timeSinceLevelLoad - timedelay < 17)
        {
            Debug.LogError("stayAndDelay return");
            yield return null;
        }
        else
        {
            Debug.LogError("stayAndDelay");

            if (iOSHapticFeedback.Instance.IsSupported())
            {
                iOSHapticFeedback.Instance.Trigger(iOSHapticFeedback.iOSFeedbackType.ImpactLight);
                Invoke("HapticDelay", 10);
            }
            else
                Handheld.Vibrate();

            if (canGo == CanGoInFunction.stayAndDelayStreet)
            {
                if (clownLogicState != StateOfClown.inMove)
                {
                    ChangeState(StateOfClown.inMove);
                    // ChangeState has just reset canGo to none, so it is set back here to keep the
                    // sight checks paused.
                    canGo = CanGoInFunction.stayAndDelayStreet;
                    StopCoroutine(StreetDelayOff());
                    StartCoroutine(StreetDelayOff());
                }
                else
                {
                    canGo = CanGoInFunction.none;

                    StopCoroutine(StayAndDelay());
                    if (_StayOnStreetCoroutine != null)
                    {
                        StopCoroutine(_StayOnStreetCoroutine);
                    }
                    StopCoroutine(SeePlayer());
                    StopCoroutine(ResetInChase());

                    StopCoroutine(CheckIfPlayerInMyWay());
                    StopCoroutine(CheckIfPlayerInBehind());
                }
                GameManager.instance.guiManager.imgBloodScreen.gameObject.SetActive(false);
                GameManager.instance.InChaseRoutineCatch(currentSectorConn);
                ChangeSpeed();

                SetAnim();
            }
        }
    }

    /// <summary>
    /// After 4 seconds, clears the street hold so that Update resumes the sight checks in inMove.
    /// </summary>
    IEnumerator StreetDelayOff()
    {
        yield return new WaitForSeconds(4f);
        canGo = CanGoInFunction.none;
    }

    /// <summary>
    /// Idles when within 0.2 of the agent's destination. Otherwise it runs in chase and alarm
    /// states and walks in all other states.
    /// </summary>
    void SetAnim()
    {

        if (Vector3.Distance(agent.destination, transform.position) > 0.2f)
        {
            if (clownLogicState != StateOfClown.inChase && clownLogicState != StateOfClown.inAlarm && clownLogicState != StateOfClown.inChaseDontSee)
            {
                SetClownAnim("AnimState", ClownAnimState.walk);
            }
            else
            {
                SetClownAnim("AnimState", ClownAnimState.run);
            }
        }
        else
        {
            SetClownAnim("AnimState", ClownAnimState.idleWthroughWindow);
        }
    }

    /// <summary>
    /// A 6 second wait after the unsighted chase fails to find the player. If it is not superseded
    /// and still armed, the clown returns to inMove. If it cannot see the player, it resumes its
    /// routine through GameManager with reset speed. If it can see the player, it heads for the
    /// player through the non-chase path of SetDestination.
    /// </summary>
    IEnumerator ResetInChase()
    {
        timedelay = Time.timeSinceLevelLoad;
        yield return new WaitForSeconds(6);
        if (Time.timeSinceLevelLoad - timedelay < 6)
        {
            Debug.LogError("ResetInChase return");
            yield return null;
        }
        else
        {
            Debug.LogError("ResetInChase don't return");

            if (canGo == CanGoInFunction.resetInChase)
            {
                if (canSee || (!canSee && Vector3.Distance(transform.position, player.transform.position) >= 1.5f))
                {
                    Vector3 direction = player.transform.position - eyes.position;
                    if (!RaycastToPlayer(eyes.position, direction))
                    {
                        Debug.LogError("ResetInChase inmove");

                        GameManager.instance.guiManager.imgBloodScreen.gameObject.SetActive(false);
                        ChangeState(StateOfClown.inMove);
                        GameManager.instance.InChaseRoutineCatch(currentSectorConn);
                        ChangeSpeed();
                        SetAnim();
                    }
                    else
                    {
                        canSetDestination = true;
                        Debug.LogError("ResetInChase SetDestination");
                        ChangeState(StateOfClown.inMove);
                        SetDestination(GameManager.instance.player.transform);
                    }
                }
                else
                {
                    Debug.LogError("Cannot ResetInChase inmove");
                    GameManager.instance.guiManager.imgBloodScreen.gameObject.SetActive(false);
                    ChangeState(StateOfClown.inMove);
                    GameManager.instance.InChaseRoutineCatch(currentSectorConn);
                    ChangeSpeed();
                    SetAnim();
                }
            }
        }
    }


    /// <summary>
    /// Stops the agent by pointing it at its own position and plays the door animation.
    /// DoorContinue then resumes toward targetPoint 0.035 seconds later. Stopping DoorContinue
    /// first keeps repeated doors from stacking resumes.
    /// </summary>
    public void StopAndOpenDoor(Connector conn)
    {
        agent.SetDestination(transform.position);
        SetClownAnim("AnimState", ClownAnimState.openDoor);
        StopCoroutine(DoorContinue());
        StartCoroutine(DoorContinue());
    }

    public IEnumerator DoorContinue()
    {
        yield return new WaitForSeconds(0.035f);
        agent.SetDestination(targetPoint.transform.position);
        SetAnim();
    }

    /// <summary>
    /// Updates the speed for the entered room's environment, stores the matching Sektor and raises
    /// its difficulty. This happens on every connector the clown leaves.
    /// </summary>
    public void ExitConnector(Connector enteredSector)
    {
        ChangeClownSector(enteredSector.mySektor);
        currentSectorConn = GameManager.instance.GetSektorForRoom(enteredSector.mySektor);
        currentSectorConn.IncreaseDifficulty();
    }

    /// <summary>
    /// Reopens the path gate on every state change except inChase to inChaseDontSee. Losing sight
    /// therefore does not allow an immediate new path, and the agent keeps the destination it
    /// already had.
    /// </summary>
    void CheckSetDest(StateOfClown clownState)
    {
        if (!(clownLogicState == StateOfClown.inChase && clownState == StateOfClown.inChaseDontSee))
        {
            canSetDestination = true;
        }
    }

    /// <summary>
    /// A change to the same state is ignored, so repeated calls do not reset timers or replay
    /// sounds. Otherwise the pending timed coroutines are disarmed and stopped before the new
    /// state's setup runs.
    /// </summary>
    void ChangeState(StateOfClown clownState)
    {
        if (clownLogicState == clownState)
        {
            return;
        }
        CheckSetDest(clownState);
        clownLogicState = clownState;
        canGo = CanGoInFunction.none;
        StopCoroutine(StayAndDelay());
        if (_StayOnStreetCoroutine != null)
        {
            StopCoroutine(_StayOnStreetCoroutine);
        }
        StopCoroutine(SeePlayer());
        StopCoroutine(ResetInChase());
        StopCoroutine(CheckIfPlayerInMyWay());
        StopCoroutine(CheckIfPlayerInBehind());
        // Only the two chase states set the speed here. inMove, inPoint and inDoor keep the
        // current speed until ChangeSpeed runs, for example at the end of StayAndDelay or
        // ResetInChase.
        switch (clownLogicState)
        {
            case StateOfClown.inChase:
                animConnector.rotateHead = true;

                pendrek.SetActive(true);
                agent.speed = (enviroment == Enviroment.inside) ? chaseSpeedInside : chaseSpeedOutside;
                SetClownAnim("AnimState", ClownAnimState.run);
                AudioManager.instance.PlayEffectFromFolder("Kada trci za tobom, pored koraka");
                break;
            case StateOfClown.inChaseDontSee:
                agent.speed = (enviroment == Enviroment.inside) ? chaseSpeedInside : chaseSpeedOutside;
                SetClownAnim("AnimState", ClownAnimState.run);
                // canGo is armed before SeePlayer starts, so its check at the end passes unless
                // something else changes canGo first.
                canGo = CanGoInFunction.seePlayer;

                StartCoroutine(SeePlayer());

                AudioManager.instance.PlayEffectFromFolder("Kada trci za tobom, pored koraka");
                break;
            case StateOfClown.inMove:
                animConnector.rotateHead = false;
                pendrek.SetActive(false);
                break;
            case StateOfClown.inPoint:
                animConnector.rotateHead = false;
                pendrek.SetActive(false);
                break;
            case StateOfClown.inDoor:
                animConnector.rotateHead = false;
                pendrek.SetActive(false);
                break;
            case StateOfClown.inStunned:
                animConnector.rotateHead = false;
                StunnedStart();
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Ignored while chasing or stunned. An alarm in the clown's own sector stops the routine step,
    /// switches to inAlarm at chase speed and heads for the player. An alarm in another sector only
    /// disables the NavMeshLink found under the alarm object.
    /// </summary>
    void Alarm(Sektor where, GameObject alarm)
    {
        if (clownLogicState != StateOfClown.inChase && clownLogicState != StateOfClown.inStunned)
        {
            Debug.LogError("Alarm");
            if (currentSektor == where)
            {
                StopCoroutine(_moveCoroutine);
                alarmObject = alarm;
                ChangeState(StateOfClown.inAlarm);

                agent.speed = (enviroment == Enviroment.inside) ? chaseSpeedInside : chaseSpeedOutside;
                canSetDestination = true;
                SetDestination(GameManager.instance.player.transform);
            }
            else
            {
                NavMeshLink nmlAlarm = alarm.GetComponentInChildren<NavMeshLink>();
                if (nmlAlarm != null)
                {
                    nmlAlarm.gameObject.SetActive(false);
                }
            }
        }
    }

    /// <summary>
    /// Like Alarm, but the clown responds whatever sector the alarm is in.
    /// </summary>
    void AlarmMustCome(Sektor where, GameObject alarm)
    {
        if (clownLogicState != StateOfClown.inChase && clownLogicState != StateOfClown.inStunned)
        {
            StopCoroutine(_moveCoroutine);
            Debug.LogError("AlarmMustCome!!!!!");
            alarmObject = alarm;
            ChangeState(StateOfClown.inAlarm);
            SetClownAnim("AnimState", ClownAnimState.run);
            agent.speed = (enviroment == Enviroment.inside) ? chaseSpeedInside : chaseSpeedOutside;
            canSetDestination = true;
            SetDestination(GameManager.instance.player.transform);
        }
    }

    /// <summary>
    /// Stuns the clown where it stands. The goal and the agent's destination are both set to its
    /// own position before ChangeState runs StunnedStart.
    /// </summary>
    public void HitByThrowable()
    {
        AudioManager.instance.PlayEffect("Udarac u klovna");
        // Any pending routine step is stopped, so the clown does not walk on while it is stunned.
        StopCoroutine(_moveCoroutine);
        targetPoint.transform.position = transform.position;
        agent.SetDestination(transform.position);
        ChangeState(StateOfClown.inStunned);
    }

    /// <summary>
    /// The start pose follows SideCollides: none and front share the front pose, back uses the back
    /// pose, booth uses the standing pose. Snoring starts 0.2 seconds later, and StunnedDelay
    /// handles the 30 second recovery.
    /// </summary>
    void StunnedStart()
    {
        animConnector.rotateHead = false;
        switch (SideCollides)
        {
            case ClownSideCollides.none:
                SetClownAnim("AnimState", ClownAnimState.stunnedStartFront);
                break;
            case ClownSideCollides.front:
                SetClownAnim("AnimState", ClownAnimState.stunnedStartFront);
                break;
            case ClownSideCollides.back:
                SetClownAnim("AnimState", ClownAnimState.stunnedStartBack);
                break;
            case ClownSideCollides.booth:
                SetClownAnim("AnimState", ClownAnimState.stunnedStartStand);
                break;
        }
        StartCoroutine(SoundSnoringDelay());

        StartCoroutine(StunnedDelay());
    }

    IEnumerator SoundSnoringDelay()
    {
        yield return new WaitForSeconds(0.2f);
        AudioManager.instance.PlayTelephoneEffect("Snoring Sound Effect");
    }

    /// <summary>
    /// The GUI is told about the 30 second stun. Afterwards the matching stop pose plays, and
    /// StunnedStop switches to inChaseDontSee one second later, so the recovered clown starts
    /// searching for the player.
    /// </summary>
    IEnumerator StunnedDelay()
    {
        GUIManager.instance.StunnedState(true, 30f);
        yield return new WaitForSeconds(30);
        switch (SideCollides)
        {
            case ClownSideCollides.none:
                SetClownAnim("AnimState", ClownAnimState.stunnedStopFront);
                break;
            case ClownSideCollides.front:
                SetClownAnim("AnimState", ClownAnimState.stunnedStopFront);
                break;
            case ClownSideCollides.back:
                SetClownAnim("AnimState", ClownAnimState.stunnedStopBack);
                break;
            case ClownSideCollides.booth:
                SetClownAnim("AnimState", ClownAnimState.stunnedStopStand);
                break;
            default:
                break;
        }
        StartCoroutine(StunnedStop());
    }

    IEnumerator StunnedStop()
    {
        yield return new WaitForSeconds(1);
        ChangeState(StateOfClown.inChaseDontSee);
    }

    /// <summary>
    /// Ends the run when the clown catches the player, and only once, because it clears
    /// gameIsRuning. The grab animation goes through SetClownMustAnim, because SetClownAnim is
    /// ignored once the game is stopped.
    /// </summary>
    public void StopClown()
    {
        if(GameManager.instance.gameIsRuning)
        {
            if (iOSHapticFeedback.Instance.IsSupported())
            {
                iOSHapticFeedback.Instance.Trigger(iOSHapticFeedback.iOSFeedbackType.Warning);
            }
            else
            {
                Handheld.Vibrate();
            }

            camForEnd.gameObject.SetActive(true);
            if (window != null)
            {
                window.entered = new bool[2];
            }
            GameManager.instance.GotYouOnPlayer(true);
            GameManager.instance.gameIsRuning = false;
            animConnector.rotateHead = true;
            transform.LookAt(GameManager.instance.player.transform);
            // Keeps only the y and w components of the look rotation, so the clown stays upright
            // instead of tilting toward the player.
            transform.rotation = new Quaternion(0, transform.rotation.y, 0, transform.rotation.w);
            ChangeSpeed();

            canGo = CanGoInFunction.none;

            StopCoroutine(StayAndDelay());
            if (_StayOnStreetCoroutine != null)
            {
                StopCoroutine(_StayOnStreetCoroutine);
            }
            StopCoroutine(SeePlayer());
            StopCoroutine(ResetInChase());

            // The destination is saved in destinationSpot, and the agent is then stopped by
            // pointing it at its own position.
            destinationSpot = agent.destination;
            agent.SetDestination(transform.position);

            ChangeState(StateOfClown.inPoint);
            pendrek.SetActive(true);

            SetClownMustAnim("AnimState", ClownAnimState.grabPlayer);
            GameManager.instance.StartGameOverEffect();
            animConnector.rotateHead = true;
            animConnector.ChangeFokus(camForEnd.transform);

            // While lives remain, the catch sound plays; with none left, the death sound plays
            // instead.
            if (GameManager.instance.leftLives > 0)
            {
                AudioManager.instance.PlayEffectFromFolder("Kad te uhvati klovn");
            }
            else
            {
                AudioManager.instance.PlayEffect("YouAreDead04");
            }

            AudioManager.instance.ChangeBackgroundSound("HELLO IT SFX Klovn hvatanje 1");
            notAccesible = null;
            if (GameManager.instance.listenLastMessage)
            {
                GameManager.instance.RestartCounter++;
            }
        }
    }

    /// <summary>
    /// Reverses StopClown for a new attempt. The player's focus, the walking routine and the agent
    /// are restored, and GameManager restarts ShootRayCast. gameIsRuning is set before
    /// SetClownAnim, because that method ignores animation changes while the game is stopped.
    /// </summary>
    public void ResetMe()
    {
        if (agent == null)
        {
            Debug.LogError("agent = null");
        }
        HapticDelay();
        pendrek.SetActive(false);
        ChangeSpeed();
        GameManager.instance.gameIsRuning = true;
        
        StopCoroutine(GameManager.instance.ShootRayCast());
        StartCoroutine(GameManager.instance.ShootRayCast());
        GameManager.instance.GotYouOnPlayer(false);
        AudioManager.instance.ChangeBackgroundSound("HELLO IT Level theme (outdoors)");
        GameManager.instance.InChaseRoutineCatch(currentSectorConn);
        SetClownAnim("AnimState", ClownAnimState.walk);
        animConnector.ChangeFokus(player.transform);
        animConnector.rotateHead = false;
        camForEnd.gameObject.SetActive(false);
        agent.enabled = true;
    }

    /// <summary>
    /// The brooming animation is set before additionalWork becomes brooming. If the order were
    /// reversed, SetClownAnim would treat the brooming as active and end it at once.
    /// </summary>
    void CheckAdditionalWorkOn(ClownAnimState animName)
    {
        switch (animName)
        {
            case ClownAnimState.brooming:
                Debug.LogError("Brooming");
                broom.SetActive(true);
                SetClownAnim("AnimState", ClownAnimState.brooming);
                additionalWork = AdditionalWork.brooming;
                // Brooming walks at 0.3. CheckAdditionalWorkOff sets the speed for the state and
                // environment afterwards.
                agent.speed = 0.3f;
                break;
            default:
                additionalWork = AdditionalWork.none;
                break;
        }
    }
    /// <summary>
    /// Hides the broom and restores the state and environment speed after brooming's 0.3.
    /// additionalWork is cleared in every case.
    /// </summary>
    void CheckAdditionalWorkOff()
    {
        switch (additionalWork)
        {
            case AdditionalWork.brooming:
                broom.SetActive(false);
                ChangeSpeed();
                break;
            default:
                break;
        }
        additionalWork = AdditionalWork.none;
    }


    /// <summary>
    /// Restarts ForceClownToFollowPlayer through its handle, so only the latest sector entry leads
    /// to a routine change.
    /// </summary>
    public void PlayerEnteredSector()
    {
        if (coroutine != null)
        {
            StopCoroutine(coroutine);
        }
        coroutine = StartCoroutine(ForceClownToFollowPlayer());
    }

    /// <summary>
    /// Does nothing while extra work such as brooming runs. Otherwise, after 2 seconds, a clown at
    /// a point, walking or at a door gets a new random routine from GameManager. Chasing, alarmed
    /// and stunned clowns are left alone.
    /// </summary>
    IEnumerator ForceClownToFollowPlayer()
    {

        if (additionalWork == AdditionalWork.none)
        {
            yield return new WaitForSeconds(2);
            Debug.LogError("GameManager.instance.SetRandomRoutine();");
            switch (clownLogicState)
            {
                case StateOfClown.inPoint:
                    GameManager.instance.SetRandomRoutine();
                    break;
                case StateOfClown.inMove:
                    GameManager.instance.SetRandomRoutine();
                    break;
                case StateOfClown.inChase:
                    break;
                case StateOfClown.inDoor:
                    GameManager.instance.SetRandomRoutine();
                    break;
                case StateOfClown.inAlarm:
                    break;
                case StateOfClown.inChaseDontSee:
                    break;
                case StateOfClown.inStunned:
                    break;
                default:
                    break;
            }
        }
    }

    /// <summary>
    /// Only patrol states adopt the new environment and its speed. Chasing and alarmed clowns keep
    /// their speed and their stored environment.
    /// </summary>
    public void ChangeClownSector(Room cSector)
    {
        switch (clownLogicState)
        {
            case StateOfClown.inChase:
                break;
            case StateOfClown.inPoint:
            case StateOfClown.inMove:
            case StateOfClown.inDoor:
                ChangeSpeed(GameManager.instance.GetEnviroment(cSector));
                break;
            case StateOfClown.inAlarm:
                break;
            case StateOfClown.inChaseDontSee:
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Recalculates the speed only when the environment actually changes.
    /// </summary>
    void ChangeSpeed(Enviroment tmpEnvirro)
    {
        if (tmpEnvirro != enviroment)
        {
            enviroment = tmpEnvirro;
            ChangeSpeed();
        }
    }

    /// <summary>
    /// Picks the walking speed at a point or while walking, and the chase speed in every other
    /// state. Example: an alarmed clown outside gets 3.1, while the same clown at a point inside
    /// gets 1.9.
    /// </summary>
    void ChangeSpeed()
    {
        if (enviroment == Enviroment.outside)
        {
            if (clownLogicState == StateOfClown.inMove || clownLogicState == StateOfClown.inPoint)
            {
                agent.speed = defaultSpeedOutside;
            }
            else
            {
                agent.speed = chaseSpeedOutside;
            }
        }
        else
        {
            if (clownLogicState == StateOfClown.inMove || clownLogicState == StateOfClown.inPoint)
            {
                agent.speed = defaultSpeedInside;
            }
            else
            {
                agent.speed = chaseSpeedInside;
            }
        }
    }

    /// <summary>
    /// Sets canSee from the hide flag and stops the sight timers. Outside inMove, the goal marker
    /// moves to the ground point near the player, or 0.65 below the player. Hiding during inChase
    /// turns canSee back on and calls PlayerEnteredSector on GameManager's clown.
    /// </summary>
    public void HideUnhide(bool hide)
    {
        canSee = !hide;
        StopCoroutine(SeePlayer());
        StopCoroutine(ResetInChase());
        if (clownLogicState != StateOfClown.inMove)
        {
            Vector3 temp = PlayerRaycastToGround();
            if (temp != Vector3.zero)
            {
                targetPoint.transform.position = temp;
            }
            else
            {
                targetPoint.transform.position = new Vector3(player.transform.position.x, player.transform.position.y - 0.65f, player.transform.position.z);
            }
        }

        if (hide && clownLogicState == StateOfClown.inChase)
        {
            canSee = true;
            GameManager.instance.clown.PlayerEnteredSector();
        }
    }

    /// <summary>
    /// Notifies subscribers only when the ground differs from the current one.
    /// </summary>
    public void ChangeSoundEnter(Ground grnd)
    {
        if (grnd != ground)
        {
            ground = grnd;
            if (onClownChangedWalkingSound != null)
            {
                onClownChangedWalkingSound(ground);
            }
        }
    }
    /// <summary>
    /// Notifies subscribers on every exit, even when the ground is unchanged.
    /// </summary>
    public void ChangeSoundExit(Ground grnd)
    {
        ground = grnd;
        if (onClownChangedWalkingSound != null)
        {
            onClownChangedWalkingSound(ground);
        }
    }

    /// <summary>
    /// Ends the run like StopClown, but only when the active jump spot has jumpDeath on and the
    /// game is running. The jump spot is cleared first, so the run ends once. GameManager shows its
    /// ground ending instead of the catch camera and grab animation.
    /// </summary>
    public void GroundDeath()
    {
        if (notAccesibleJump!=null&&notAccesibleJump.jumpDeath && GameManager.instance.gameIsRuning)
        {
            if (iOSHapticFeedback.Instance.IsSupported())
            {
                iOSHapticFeedback.Instance.Trigger(iOSHapticFeedback.iOSFeedbackType.Warning);
            }
            else
            {
                Handheld.Vibrate();
            }
            notAccesibleJump = null;
            if (window != null)
            {
                window.entered = new bool[2];
            }
            GameManager.instance.gameIsRuning = false;
            ChangeSpeed();

            canGo = CanGoInFunction.none;

            StopCoroutine(StayAndDelay());
            if (_StayOnStreetCoroutine != null)
            {
                StopCoroutine(_StayOnStreetCoroutine);
            }
            StopCoroutine(SeePlayer());
            StopCoroutine(ResetInChase());

            destinationSpot = agent.destination;
            agent.SetDestination(transform.position);

            ChangeState(StateOfClown.inPoint);

            GameManager.instance.EndGameGround();
            AudioManager.instance.ChangeBackgroundSound("HELLO IT SFX Klovn hvatanje 1");
            notAccesible = null;
            if (GameManager.instance.listenLastMessage)
            {
                GameManager.instance.RestartCounter++;
            }
        }
    }

    /// <summary>
    /// Adds the spot once and makes it active. In chase, alarm and unsighted chase states, the
    /// clown is redirected to the spot when its goal differs by more than 0.01, with the gate
    /// reopened so the new path takes effect. A stunned clown only records the spot.
    /// </summary>
    public void AddOnStreetNotAccesible(NotAccesible notAcc)
    {
        if (!notAccesibles.Contains(notAcc))
        {
            notAccesibles.Add(notAcc);
        }
        notAccesible = notAcc;
        onRoad = true;
        if (clownLogicState != StateOfClown.inStunned)
        {
            switch (clownLogicState)
            {
                case StateOfClown.inChase:
                    if (Vector3.Distance(targetPoint.transform.position, notAcc.mySpot.transform.position) > 0.01f)
                    {
                        canSetDestination = true;
                        SetDestination(notAcc.mySpot.transform);
                    }
                    break;
                case StateOfClown.inAlarm:
                    if (Vector3.Distance(targetPoint.transform.position, notAcc.mySpot.transform.position) > 0.01f)
                    {
                        canSetDestination = true;
                        SetDestination(notAcc.mySpot.transform);
                    }
                    break;
                case StateOfClown.inChaseDontSee:
                    if (Vector3.Distance(targetPoint.transform.position, notAcc.mySpot.transform.position) > 0.01f)
                    {
                        canSetDestination = true;
                        SetDestination(notAcc.mySpot.transform);
                    }
                    break;
                default:
                    break;
            }
            animConnector.rotateHead = true;
        }
    }

    /// <summary>
    /// After removal, the most recently entered remaining spot becomes active. When none remain,
    /// the clown leaves the road and head rotation turns off.
    /// </summary>
    public void RemoveOnStreetNotAccesible(NotAccesible notAcc)
    {
        if (notAccesibles.Contains(notAcc))
        {
            notAccesibles.Remove(notAcc);
        }
        if (notAccesibles.Count > 0)
        {
            notAccesible = notAccesibles.Last();
        }
        else
        {
            onRoad = false;
            notAccesible = null;
            animConnector.rotateHead = false;
        }
    }
}
