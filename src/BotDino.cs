/*
 * Drives a NavMeshAgent enemy through a state machine held in dinoState. It patrols the waypoints
 * in GameManager.instance.allPoints, switches to a chase when a sight raycast reaches the player,
 * and ends the run when it gets within a short catch distance. Update runs per-state distance
 * tests each frame and keeps one short sight-check coroutine of each kind running; these call
 * ChangeState and SetDestination. SetDestination turns the player's transform into a ground point
 * held by the detached targetPoint object, and sends the agent there only while the
 * canSetDestination gate is open. Timed coroutines share the timedelay stamp and the canGo tag,
 * and each checks both before acting.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.AI;

public class BotDino : MonoBehaviour
{
    /// <summary>
    /// Signature of the listeners told about a new ground; ChangeSoundEnter and ChangeSoundExit
    /// invoke it with the ground just stored.
    /// </summary>
    public delegate void ClownChangedWalkingSound(Ground ground);
    public ClownChangedWalkingSound onClownChangedWalkingSound;
    public ClownSideCollides SideCollides { get; set; }

    public GameObject breakNearest;
    public GameObject breakNearestOld;
    /// <summary>
    /// When set, PlayerRaycastToGround returns its break position as the chase target, and the
    /// chase branches of Update hold the idle animation once standing there; StopClown and
    /// GroundDeath replace its entered array.
    /// </summary>
    public InteractableItem window;

    /// <summary>
    /// Current blocking spot. It takes priority over window in PlayerRaycastToGround and in the
    /// Update chase checks, and it is kept in step with notAccesibles by the Add/Remove methods.
    /// </summary>
    public NotAccesible notAccesible;
    /// <summary>
    /// Read only by GroundDeath: when set and its jumpDeath is true while the game runs, the run
    /// ends.
    /// </summary>
    public NotAccesible notAccesibleJump;

    /// <summary>
    /// Every spot added and not yet removed, without duplicates; RemoveOnStreetNotAccesible falls
    /// back to the last entry.
    /// </summary>
    private List<NotAccesible> notAccesibles = new List<NotAccesible>();
    /// <summary>
    /// Handle of ForceDinoToFollowPlayer, kept so PlayerEnteredSector can cancel a pending run
    /// before starting a new one.
    /// </summary>
    private Coroutine coroutine;
    /// <summary>
    /// Handle of the NextPoint/ExitPointAnimation chain started in EnteredPoint;
    /// ResetCanSetDestinationInMove stops it before a stay.
    /// </summary>
    private Coroutine _moveCoroutine;
    private Coroutine _StayOnStreetCoroutine;

    /// <summary>
    /// Holds the current goal position. Awake unparents it so moving the enemy does not drag it
    /// along. A position of exactly Vector3.zero makes ResetDestinationCoroutine skip its stuck
    /// check.
    /// </summary>
    public GameObject targetPoint;
    public NavMeshAgent agent;
    /// <summary>
    /// Records agent.destination at the moment of a catch or a ground death, just before the agent
    /// is stopped.
    /// </summary>
    private Vector3 destinationSpot = Vector3.zero;
    /// <summary>
    /// Position sampled on the previous 2.5 s tick of ResetDestinationCoroutine; exact equality
    /// with the current position counts as stuck.
    /// </summary>
    private Vector3 previousPosition = Vector3.zero;
    private int difficultyLevel = 1;
    public int groundLevel;
    public Ground ground;
    /// <summary>
    /// Central state, written only inside ChangeState; Update, the timers and most methods branch
    /// on it.
    /// </summary>
    public StateOfClown dinoState;
    
    /// <summary>
    /// Tags which timed behaviour may act: each timer sets it before starting and acts after its
    /// wait only if the tag is unchanged. ChangeState resets it to none.
    /// </summary>
    public CanGoInFunction canGo {
        get
        {
            return _canGo;
        }
        set
        {
            _canGo = value;
        }
    }
    private CanGoInFunction _canGo;

    [System.NonSerialized]
    public float lookWeight;
    /// <summary>
    /// False while the player is hidden (HideUnhide). RaycastToPlayer then always reports no sight,
    /// and every catch test in Update requires it.
    /// </summary>
    private bool canSee = true;
    public float lookSmoother = 3f;
    /// <summary>
    /// Index into GameManager.instance.allPoints for the waypoint being walked to or waited at.
    /// </summary>
    public int currentPoint;
    Point destinationPoint;
    Transform destinationTransform;
    public Animator anim;
    public Transform targetHead;
    public Transform eyes;
    public Camera camForEnd;

    /// <summary>
    /// Sight checks start a chase only when the player is closer than this, on top of the raycast's
    /// own range.
    /// </summary>
    public float distancePlayer = 50;

    /// <summary>
    /// ChangeSpeed uses defaultSpeed in inMove and inPoint and chaseSpeed in every other state.
    /// </summary>
    private float defaultSpeed = 1.9f;
    private float chaseSpeed = 2.3f;
    /// <summary>
    /// Shared start stamp of SeePlayer, StayAndDelay, StayAndDelayStreet and ResetInChase.
    /// Whichever starts last overwrites it, which makes every earlier one bail out after its wait.
    /// </summary>
    private float timedelay;
    /// <summary>
    /// Half-angle in degrees compared against Vector3.Angle, so the view cone spans 140 degrees in
    /// total.
    /// </summary>
    private float fov = 70f;
    private GameObject player;
    /// <summary>
    /// Set before starting a sight-check coroutine and cleared by it after one pass. Update
    /// therefore never runs two checks of the same kind at once, and it starts a new one on the
    /// frame after the last one ends.
    /// </summary>
    private bool isEnemyInWay;
    private bool isEnemyehind;
    /// <summary>
    /// Gate on issuing agent paths. SetDestination closes it in chase states, so later calls do
    /// nothing until ChangeState, arrival at targetPoint, the stuck watchdog or a timer opens it
    /// again.
    /// </summary>
    private bool canSetDestination = true;

    /// <summary>
    /// Needs GameManager.instance and its player to exist already. It caches the player, sets the
    /// starting speed and starts the endless stuck watchdog.
    /// </summary>
    private void Awake()
    {
        targetPoint.transform.parent = null;
        agent = GetComponent<NavMeshAgent>();
        ChangeSpeed();
        player = GameManager.instance.player;
        targetHead = player.transform;
        StartCoroutine(ResetDestinationCoroutine());
    }
    /// <summary>
    /// Does nothing while gameIsRuning is false, so after a catch the enemy stays frozen until
    /// ResetMe sets it back.
    /// </summary>
    void Update()
    {
        if (GameManager.instance.gameIsRuning)
        {
            switch (dinoState)
            {
                case StateOfClown.inPoint:
                    // At a waypoint the catch test uses full 3D distance with a 1.5 radius.
                    var disEnt = Vector3.Distance(transform.position, player.transform.position);
                    if (disEnt <1.5f && canSee)
                    {
                        StopClown();
                    }
                    else
                    {
                        // The front check runs in every waypoint visit; the behind check runs only
                        // when GameManager enables canViewBehind.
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
                case StateOfClown.inMove:
                    // Arrival depends on the waypoint. One with duration > 0 starts turning within
                    // 1 unit and is entered below 0.3; one without starts turning within 1.5 and
                    // is entered below 1. For example, at 0.8 from a waypoint with duration 2 the
                    // enemy turns but is not yet entered.
                    var dis = Vector3.Distance(transform.position, GameManager.instance.allPoints[currentPoint].transform.position);
                    if (GameManager.instance.allPoints[currentPoint].duration > 0)
                    {
                        if (dis < 1f)
                        {
                            // Turns at up to 200 degrees per second toward the waypoint's own
                            // rotation, so the enemy faces the intended way when it arrives.
                            transform.rotation = Quaternion.RotateTowards(transform.rotation, GameManager.instance.allPoints[currentPoint].transform.rotation, 200f * Time.deltaTime);
                            if(dis<0.3f)
                            {
                                EnteredPoint(currentPoint);
                            }
                        }
                    }
                    else
                    {
                        if (dis < 1.5f)
                        {
                            transform.rotation = Quaternion.RotateTowards(transform.rotation, GameManager.instance.allPoints[currentPoint].transform.rotation, 200f * Time.deltaTime);
                            if (dis < 1f)
                            {
                                EnteredPoint(currentPoint);
                            }
                        }
                    }
                    // During the street stay (canGo stayAndDelayStreet) no sight checks start, so
                    // the player cannot trigger a chase then.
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
                    // The horizontal catch test runs only when the vertical gap is under 1.7, so a
                    // player on another floor directly above is not caught.
                    if (Mathf.Abs(transform.position.y - player.transform.position.y) < 1.7f)
                    {

                        // Horizontal distance only; under 1.2 with the player visible is a catch.
                        float d = Vector2.Distance(new Vector2(transform.position.x, transform.position.z), new Vector2(player.transform.position.x, player.transform.position.z));
                        if (d < 1.2f && canSee)
                        {
                            StopClown();
                            return;
                        }
                        // Once the enemy stands at the blocking spot (within 0.2), the catch
                        // radius widens to 1.7. Otherwise it idles there, since it cannot move
                        // closer.
                        if (notAccesible != null)
                        {

                            var distanseToDes = Vector3.Distance(new Vector3(transform.position.x, transform.position.y, transform.position.z), new Vector3(notAccesible.mySpot.transform.position.x, notAccesible.mySpot.transform.position.y, notAccesible.mySpot.transform.position.z));
                            if (distanseToDes < 0.2f)
                            {
                                if (d < 1.7f && canSee)
                                {
                                    StopClown();
                                    return;
                                }
                                SetDinoAnim("AnimState", DinoAnim.idle);
                            }
                        }
                        else if (window != null)
                        {
                            var distanseToDes = Vector3.Distance(new Vector3(transform.position.x, transform.position.y, transform.position.z), new Vector3(window.GetBreakPos().transform.position.x, window.GetBreakPos().transform.position.y, window.GetBreakPos().transform.position.z));
                            if (distanseToDes < 0.2f)
                            {
                                if (d < 1.7f && canSee)
                                {
                                    StopClown();
                                    return;
                                }
                                SetDinoAnim("AnimState", DinoAnim.idle);
                            }
                        }
                    }

                    // Near its current target (within 1.5), it reopens the gate and retargets the
                    // player, so the chase advances one target at a time.
                    var distance = Vector3.Distance(targetPoint.transform.position, transform.position);
                    if (distance < 1.5f)
                    {
                        canSetDestination = true;
                        SetDestination(player.transform);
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
                    break;
                // Unlike inChase, this state uses plain 3D distance with no vertical limit for the
                // 1.2 catch test.
                case StateOfClown.inChaseDontSee:
                    var distance2 = Vector3.Distance(transform.position, player.transform.position);
                    if (distance2 < 1.2f && canSee)
                    {
                        StopClown();
                        return;
                    }
                    if (notAccesible != null)
                    {
                        var distanseToDes = Vector3.Distance(new Vector3(transform.position.x, transform.position.y, transform.position.z), new Vector3(notAccesible.mySpot.transform.position.x, notAccesible.mySpot.transform.position.y, notAccesible.mySpot.transform.position.z));
                        if (distanseToDes < 0.2f)
                        {
                            if (distance2 < 1.7f && canSee)
                            {
                                StopClown();
                                return;
                            }
                            SetDinoAnim("AnimState", DinoAnim.idle);
                        }
                    }
                    else if (window != null)
                    {
                        var distanseToDes = Vector3.Distance(new Vector3(transform.position.x, transform.position.y, transform.position.z), new Vector3(window.GetBreakPos().transform.position.x, window.GetBreakPos().transform.position.y, window.GetBreakPos().transform.position.z));
                        if (distanseToDes < 0.2f)
                        {
                            if (distance2 < 1.7f && canSee)
                            {
                                StopClown();
                                return;
                            }
                            SetDinoAnim("AnimState", DinoAnim.idle);
                        }
                    }

                    // Reaching the target hands control to ResetCanSetDestinationInChaseDontSee,
                    // which either stays put or retargets the player.
                    if (Vector3.Distance(targetPoint.transform.position, transform.position) < 1.5f)
                    {
                        ResetCanSetDestinationInChaseDontSee();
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
    /// Sends the agent back to targetPoint unless it is at a waypoint. The gate is not reopened
    /// here, so the call only takes effect if it is already open.
    /// </summary>
    public void ResetSamePoint()
    {
        if(dinoState!=StateOfClown.inPoint)
        {
            SetDestination(targetPoint.transform);
        }
    }
    /// <summary>
    /// Stuck watchdog, every 2.5 s. Outside inPoint and with a non-zero target, an unchanged
    /// position since the last tick forces a new path. previousPosition is refreshed only on ticks
    /// that pass the first test.
    /// </summary>
    IEnumerator ResetDestinationCoroutine()
    {
        while(true)
        {
            if (dinoState != StateOfClown.inPoint && targetPoint.transform.position!=Vector3.zero)
            {
                if (previousPosition == transform.position )
                {
                    canSetDestination = true;
                    SetDestination(targetPoint.transform);
                    // Waits a moment so the agent has a path before pathEndPosition is read.
                    yield return new WaitForSeconds(0.01f);
                    bool needToRepath = false;
                    switch (dinoState)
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
                        // Repaths when the path ends more than 1 unit above or below the target.
                        // For example, a target at y 3.0 with a path ending at y 1.2 differs by
                        // 1.8 and is sent again.
                        if (Mathf.Abs(agent.pathEndPosition.y - targetPoint.transform.position.y) > 1)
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
    /// Two stages. When the target is the player and the gate is open, it replaces the transform
    /// with a ground point in targetPoint; then it issues the agent path under rules that depend on
    /// the state.
    /// </summary>
    public void SetDestination(Transform transPos)
    {

        if(transPos.tag== "Player" && canSetDestination)
        {
            // A player with y > -2 and z > -10 is never pursued: the enemy switches to idle and
            // returns. For example, a player at (0, 0, -5) stops it. RaycastToPlayer rejects the
            // same region.
            if (transPos.position.y > -2)
            {
                if (transPos.position.z > -10)
                {
                    SetDinoAnim("AnimState", DinoAnim.idle);
                    return;
                }

            }
            // Each remaining branch does the same thing: it uses the ground point from
            // PlayerRaycastToGround, or 0.65 below the player when that returns zero. For example,
            // a player at y 1.0 with no hit gives a target at y 0.35.
            if (transPos.position.y > -2)
            {
                if (transPos.position.z > -30)
                {
                    Vector3 hitPostGround = PlayerRaycastToGround();
                    if (hitPostGround != Vector3.zero)
                    {
                        targetPoint.transform.position = hitPostGround;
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
                    Vector3 hitPostGround = PlayerRaycastToGround();
                    if (hitPostGround != Vector3.zero)
                    {
                        targetPoint.transform.position = hitPostGround;
                        transPos = targetPoint.transform;
                    }
                    else
                    {
                        targetPoint.transform.position = new Vector3(transPos.position.x, transPos.position.y - 0.65f, transPos.position.z);
                        transPos = targetPoint.transform;
                    }
                }
            }
            else
            {
                Vector3 hitPostGround = PlayerRaycastToGround();
                if (hitPostGround != Vector3.zero)
                {
                    targetPoint.transform.position = hitPostGround;
                    transPos = targetPoint.transform;
                }
                else
                {
                    targetPoint.transform.position = new Vector3(transPos.position.x, transPos.position.y - 0.65f, transPos.position.z);
                    transPos = targetPoint.transform;
                }
            }
        }
        destinationTransform = transPos;

        // In chase states the test compares agent.destination with the player, not with transPos.
        // A new path is issued only when they are more than 1.3 apart, and issuing it closes the
        // gate.
        if (dinoState == StateOfClown.inChase || dinoState == StateOfClown.inChaseDontSee || dinoState == StateOfClown.inAlarm)
        {
            if (canSetDestination && Vector3.Distance(agent.destination, player.transform.position) > 1.3f)
            {
                canSetDestination = false;
                {
                    targetPoint.transform.position = transPos.position;
                    if (targetPoint.transform.position == Vector3.zero) Debug.Log("evo ga 0");
                    agent.SetDestination(transPos.position);
                    StartCoroutine(CheckDestinationPoint());
                }
                SetAnim();
            }
        }
        else
        {
            // Outside chase states the gate stays open, so patrol calls go through whenever the
            // new target is more than 1.3 from the current destination.
            if (canSetDestination && Vector3.Distance(agent.destination, transPos.position) > 1.3f)
            {
                {
                    if (targetPoint.transform.position == Vector3.zero) Debug.Log("evo ga 0");
                    targetPoint.transform.position = transPos.position;
                    agent.SetDestination(transPos.position);
                    StartCoroutine(CheckDestinationPoint());
                }
            }
        }
    }
    IEnumerator CheckDestinationPoint()
    {
        yield return new WaitForSeconds(2f);
        bool needToRepath = false;
        switch (dinoState)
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
            if (Mathf.Abs(agent.pathEndPosition.y - targetPoint.transform.position.y) > 1)
            {
            }
        }
    }
    /// <summary>
    /// With the player hidden it clears the target, idles and starts the 7 s StayAndDelay wait;
    /// with the player visible it retargets the player. Both paths first move to inChaseDontSee.
    /// </summary>
    private void ResetCanSetDestinationInAlarm()
    {

        if (canSee == false)
        {
            ChangeState(StateOfClown.inChaseDontSee);
            canSetDestination = true;
            // A zero target makes the stuck watchdog skip this enemy while it waits.
            targetPoint.transform.position = Vector3.zero;
            SetDinoAnim("AnimState", DinoAnim.idle);
            StopCoroutine(StayAndDelay());
            // canGo is set before the coroutine starts, so StayAndDelay acts after 7 s only if
            // nothing has changed the tag in the meantime.
            canGo = CanGoInFunction.stayAndDelay;
            StartCoroutine(StayAndDelay());
            AudioManager.instance.PlayEffectFromFolder("Kad te trazi i stoji pored tebe");
        }
        else if (canSee)
        {
            ChangeState(StateOfClown.inChaseDontSee);
            canSetDestination = true;
            SetDestination(GameManager.instance.player.transform);
        }
    }
    /// <summary>
    /// Acts only when no timer owns canGo. With the player hidden it also stops the waypoint
    /// coroutine chain before starting the stay.
    /// </summary>
    private void ResetCanSetDestinationInMove()
    {
        if (canGo == CanGoInFunction.none)
        {
            if (canSee == false)
            {
                if (_moveCoroutine != null)
                {
                    StopCoroutine(_moveCoroutine);
                }
                canSetDestination = true;
                targetPoint.transform.position = Vector3.zero;
                SetDinoAnim("AnimState", DinoAnim.idle);
                StopCoroutine(StayAndDelay());
                canGo = CanGoInFunction.stayAndDelay;
                StartCoroutine(StayAndDelay());
                AudioManager.instance.PlayEffectFromFolder("Kad te trazi i stoji pored tebe");
            }
            else if (canSee)
            {
                canSetDestination = true;
                SetDestination(GameManager.instance.player.transform);
            }
        }
    }
    /// <summary>
    /// Acts only while some timer tag is set; in inChaseDontSee, ChangeState has already set it to
    /// seePlayer.
    /// </summary>
    private void ResetCanSetDestinationInChaseDontSee()
    {
        if (canGo != CanGoInFunction.none)
        {
            if (canSee == false)
            {
                canSetDestination = true;
                targetPoint.transform.position = Vector3.zero;
                SetDinoAnim("AnimState", DinoAnim.idle);
                StopCoroutine(StayAndDelay());
                canGo = CanGoInFunction.stayAndDelay;
                StartCoroutine(StayAndDelay());
                AudioManager.instance.PlayEffectFromFolder("Kad te trazi i stoji pored tebe");
            }
            else if (canSee)
            {
                canSetDestination = true;
                SetDestination(GameManager.instance.player.transform);
            }
        }
    }
    /// <summary>
    /// After 1.3 s it drops to inChaseDontSee, reopens the gate, retargets the player and picks
    /// walk, run or idle.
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
    /// Enters inPoint, then picks the animation in order: the waypoint's own animation, idle if the
    /// waypoint has a wait, otherwise walk. Without an exit animation, NextPoint runs after the
    /// waypoint's duration. With one, ExitPointAnimation plays it and then moves on after one more
    /// second.
    /// </summary>
    public void EnteredPoint(int pointPos)
    {
        ChangeState(StateOfClown.inPoint);
        currentPoint = pointPos;
        if (GameManager.instance.allPoints[currentPoint].animationNameOnDino != DinoAnim.none)
        {
            SetDinoAnim("AnimState", GameManager.instance.allPoints[currentPoint].animationNameOnDino);
        }
        else if (GameManager.instance.allPoints[currentPoint].duration > 0)
        {
            SetDinoAnim("AnimState", DinoAnim.idle);
        }
        else
        {
            SetDinoAnim("AnimState", DinoAnim.walk);
        }
        if (GameManager.instance.allPoints[currentPoint].animationNameOnDinoExit == DinoAnim.none)
        {
            // AnimStart on the waypoint is called only when it names a start animation.
            if (!string.IsNullOrEmpty(GameManager.instance.allPoints[currentPoint].animationNameStart))
            {
                GameManager.instance.allPoints[currentPoint].AnimStart();
            }
            _moveCoroutine = StartCoroutine(NextPoint(GameManager.instance.allPoints[currentPoint].duration));
        }
        else
        {
            _moveCoroutine = StartCoroutine(ExitPointAnimation(GameManager.instance.allPoints[currentPoint].duration));
        }
    }
    IEnumerator ExitPointAnimation(float duration)
    {
        yield return new WaitForSeconds(duration);
        if (GameManager.instance.allPoints[currentPoint].animationNameOnDinoExit != DinoAnim.none)
        {
            SetDinoAnim("AnimState", GameManager.instance.allPoints[currentPoint].animationNameOnDinoExit);
        }
        _moveCoroutine = StartCoroutine(NextPoint(1));
    }
    /// <summary>
    /// Moves to the next index after the wait. Past the last waypoint it picks the nearest one
    /// instead. For example, with 5 waypoints and currentPoint 4, 5 &gt; 5 fails and
    /// SetRandomRoutine runs.
    /// </summary>
    public IEnumerator NextPoint(float duration)
    {
        yield return new WaitForSeconds(duration);
        if (GameManager.instance.allPoints.Length > (currentPoint + 1))
        {
            currentPoint++;
            SetNextPointToGo();
        }
        else
        {
            SetRandomRoutine();
        }
    }
    /// <summary>
    /// Chase and alarm states keep their state, so a waypoint set during a chase is walked to at
    /// chase speed. Every other state becomes inMove. The gate is reopened so the patrol path is
    /// always sent.
    /// </summary>
    public void SetNextPointToGo()
    {
        if (GameManager.instance.allPoints.Length > currentPoint)
        {
            if (dinoState != StateOfClown.inChase && dinoState != StateOfClown.inAlarm && dinoState != StateOfClown.inChaseDontSee)
            {
                ChangeState(StateOfClown.inMove);
            }
            canSetDestination = true;
            SetDestination(GameManager.instance.allPoints[currentPoint].transform);
            SetDinoAnim("AnimState", DinoAnim.walk);
        }
        else
        {
            SetRandomRoutine();
        }
    }
    /// <summary>
    /// Writes the enum's integer to the animator parameter. It is ignored while the game is not
    /// running, which is why the catch animation goes through SetDinoMustAnim.
    /// </summary>
    void SetDinoAnim(string nameOFAnim, DinoAnim DinoAnim)
    {
        if (GameManager.instance.gameIsRuning)
        {
            anim.SetInteger(nameOFAnim, (int)DinoAnim);
        }
    }
    void SetDinoMustAnim(string nameOFAnim, DinoAnim DinoAnim)
    {

        anim.SetInteger(nameOFAnim, (int)DinoAnim);
    }
    public void Wait()
    {

        SetDinoAnim("AnimState", DinoAnim.idle);
    }
    /// <summary>
    /// The loop body runs once: the flag is cleared after the 0.02 s wait, so Update starts a fresh
    /// check on a later frame.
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
            else
            {
                // Losing sight during inChase moves to inChaseDontSee, which starts the 2 s
                // SeePlayer check. In inChaseDontSee it keeps retargeting the player only while
                // the player is not hidden.
                if (dinoState == StateOfClown.inChase)
                {
                    ChangeState(StateOfClown.inChaseDontSee);
                }
                else
                {
                    if (dinoState == StateOfClown.inChaseDontSee && canSee)
                    {
                        SetDestination(GameManager.instance.player.transform);
                    }
                }
            }
            yield return new WaitForSeconds(0.02f);
            isEnemyInWay = false;
        }
    }
    /// <summary>
    /// No angle test and a 3-unit ray, so it notices a player close by in any direction, including
    /// behind.
    /// </summary>
    IEnumerator CheckIfPlayerInBehind()
    {
        while (isEnemyehind)
        {
            Vector3 dir = player.transform.position - eyes.position;
            if (RaycastToPlayer(eyes.position, dir, 3) && Vector3.Distance(transform.position, player.transform.position) < distancePlayer)
            {
                ChangeState(StateOfClown.inChase);
                SetDestination(GameManager.instance.player.transform);
            }
            else
            {
                if (dinoState == StateOfClown.inChase)
                {
                    ChangeState(StateOfClown.inChaseDontSee);
                }
                // Unlike the front check, this also retargets when inChase has just been turned
                // into inChaseDontSee above.
                if (dinoState == StateOfClown.inChaseDontSee)
                {
                    SetDestination(GameManager.instance.player.transform);
                }
            }
            yield return new WaitForSeconds(0.05f);
            isEnemyehind = false;
        }
    }
    /// <summary>
    /// Casts only when the angle between the forward axis and the eyes-to-player vector is under
    /// fov. A player 90 degrees to the side returns false without a raycast.
    /// </summary>
    public bool GetMeEnemyInFront()
    {
        Vector3 dir = player.transform.position - eyes.position;
        float angle = Vector3.Angle( dir , transform.forward);

        if (angle < fov)
        {
            return RaycastToPlayer(eyes.position, dir);
        }

        return false;
    }
    /// <summary>
    /// Always false while the player is hidden. The first thing the ray hits must carry the Player
    /// tag, so any collider in between blocks sight.
    /// </summary>
    private bool RaycastToPlayer(Vector3 from, Vector3 dir, float maxDist = 50f)
    {
        if (canSee)
        {
            RaycastHit hit;
            int layerMask = 20;
            layerMask = ~layerMask;

            Ray ray = new Ray(from, dir);
            Debug.DrawLine(from, dir, Color.green);
            if (Physics.Raycast(ray, out hit, maxDist, layerMask))
            {
                if (hit.transform.tag == "Player")
                {                 
                    // Hits in the y > -2, z > -10 region count as not seen, matching the region
                    // SetDestination refuses to chase into.
                    if (hit.point.y > -2)
                    {
                        if (hit.point.z > -10)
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
    /// Picks the chase target in order: the blocking spot, then the window's break position, then
    /// the ground under the player. A 6-unit downward ray finds the ground, with 0.65 below the
    /// player as the fallback. It returns Vector3.zero only when no navmesh edge is found, and
    /// callers treat that as no result.
    /// </summary>
    private Vector3 PlayerRaycastToGround()
    {
        if (notAccesible != null)
        {
            return notAccesible.mySpot.transform.position;
        }
        if (window == null)
        {
            RaycastHit hit;
            int layerMask = 20;
            layerMask = ~layerMask;
            Ray ray = new Ray(player.transform.position, -Vector3.up);
            Debug.DrawLine(player.transform.position, -Vector3.up, Color.green);
            Vector3 HitPos = Vector3.zero;
            if (Physics.Raycast(ray, out hit, 6, layerMask))
            {
                HitPos = hit.point;
            }
            if (HitPos == Vector3.zero)
            {
                HitPos = new Vector3(player.transform.position.x, player.transform.position.y - 0.65f, player.transform.position.z);
            }


            NavMeshHit closestHit;
            if (NavMesh.FindClosestEdge(HitPos, out closestHit, NavMesh.AllAreas))
            {
                // Snaps to the navmesh edge when it is within 1.4 horizontally. An edge 1.0 away
                // is used; one 2.0 away leaves the raw ground point.
                float d = Vector2.Distance(new Vector2(closestHit.position.x, closestHit.position.z), new Vector2(HitPos.x, HitPos.z));
                if (d < 1.4f )
                {
                    return closestHit.position;
                }
                else
                {
                    return HitPos;
                }
            }
        } else
        {
            return window.GetBreakPos().transform.position;
        }
        return Vector3.zero;
    }
    /// <summary>
    /// Draws a 30-segment debug circle in the XZ plane. Each step adds 12 degrees, and the last
    /// step reaches 360 degrees, which closes the loop at the start point.
    /// </summary>
    void DrawCircle(Vector3 center, float radius, Color color)
    {
        Vector3 prevPos = center + new Vector3(radius, 0, 0);
        for (int i = 0; i < 30; i++)
        {
            float angle = (i + 1) / 30.0f * Mathf.PI * 2.0f;
            Vector3 newPos = center + new Vector3(Mathf.Cos(angle) * radius, 0, Mathf.Sin(angle) * radius);
            Debug.DrawLine(prevPos, newPos, color);
            prevPos = newPos;
        }
    }
    /// <summary>
    /// Started by ChangeState on entering inChaseDontSee. After 2 s, if canGo is still seePlayer, a
    /// visible player keeps the chase going. Otherwise the enemy heads for the nearest waypoint and
    /// starts the 14 s ResetInChase timer.
    /// </summary>
    IEnumerator SeePlayer()
    {
        timedelay = Time.timeSinceLevelLoad;
        float seePlayerDelay = 2f;
        yield return new WaitForSeconds(seePlayerDelay);
        // For example, SeePlayer starts at 10 s and another timer restamps timedelay at 11 s. At
        // 12 s the elapsed time is 1, which is under 2, so this run stops.
        if (Time.timeSinceLevelLoad - timedelay < seePlayerDelay)
            yield break;
        if (canGo == CanGoInFunction.seePlayer)
        {
            // The raycast is skipped only when the player is hidden and closer than 1.5. For
            // example, a hidden player 1.0 away goes straight to the else branch.
            if (canSee || (canSee == false && Vector3.Distance(transform.position, player.transform.position) >= 1.5f))
            {
                // if player is dissapeard call new destination
                Vector3 dir = player.transform.position - eyes.position;
                if (RaycastToPlayer(eyes.position, dir))
                {
                    Debug.LogError("SeePlayer SetDestination");
                    canSetDestination = true;
                    SetDestination(GameManager.instance.player.transform);
                }
                else
                {
                    Debug.LogError("SeePlayer callResetinchase");
                    SetRandomRoutine();
                    StopCoroutine(ResetInChase());
                    canGo = CanGoInFunction.resetInChase;
                    StartCoroutine(ResetInChase());
                    SetAnim();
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
    /// Fires the None haptic type. StayAndDelay and StayAndDelayStreet schedule it 10 s after a
    /// light impact, and ResetMe calls it directly.
    /// </summary>
    private void HapticDelay()
    {
        iOSHapticFeedback.Instance.Trigger(iOSHapticFeedback.iOSFeedbackType.None);
    }
    /// <summary>
    /// After 7 s, if this is still the latest timer and canGo is still stayAndDelay, it vibrates,
    /// hides the blood screen and returns to patrol at default speed.
    /// </summary>
    IEnumerator StayAndDelay()
    {
        timedelay = Time.timeSinceLevelLoad;
        yield return new WaitForSeconds(7f);
        if (Time.timeSinceLevelLoad - timedelay < 7f)
        {
            Debug.LogError("stayAndDelay return");
            yield return null;
            yield break;
        }
        Debug.LogError("stayAndDelay");
        if (iOSHapticFeedback.Instance.IsSupported())
        {
            iOSHapticFeedback.Instance.Trigger(iOSHapticFeedback.iOSFeedbackType.ImpactLight);
            // Invoke looks the method up by its string name, so renaming HapticDelay would
            // silently stop this call.
            Invoke("HapticDelay", 10f);
        }
        else
        {
            Handheld.Vibrate();
        }
        if (canGo == CanGoInFunction.stayAndDelay)
        {
            // ChangeState already clears canGo and the timers. The else branch repeats that by
            // hand because ChangeState does nothing when the state is already inMove.
            if (dinoState != StateOfClown.inMove)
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
            SetRandomRoutine();
            ChangeSpeed();
            SetAnim();
        }
    }
    /// <summary>
    /// Same as StayAndDelay with a 17 s wait, but it does not pick a new waypoint. After switching
    /// to inMove it keeps the street tag for 4 more seconds so Update still skips sight checks.
    /// </summary>
    IEnumerator StayAndDelayStreet()
    {
        timedelay = Time.timeSinceLevelLoad;
        yield return new WaitForSeconds(17f);
        if (Time.timeSinceLevelLoad - timedelay < 17f)
        {
            Debug.LogError("stayAndDelay return");
            yield return null;
            yield break;
        }
        Debug.LogError("stayAndDelay");
        if (iOSHapticFeedback.Instance.IsSupported())
        {
            iOSHapticFeedback.Instance.Trigger(iOSHapticFeedback.iOSFeedbackType.ImpactLight);
            Invoke("HapticDelay", 10f);
        }
        else
        {
            Handheld.Vibrate();
        }
        if (canGo == CanGoInFunction.stayAndDelayStreet)
        {
            if (dinoState != StateOfClown.inMove)
            {
                ChangeState(StateOfClown.inMove);
                // ChangeState just reset canGo to none, so the street tag is restored before the 4
                // s release timer starts.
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
            ChangeSpeed();
            SetAnim();
        }
    }
    /// <summary>
    /// Clears canGo after 4 s, which lets Update start sight checks again in inMove.
    /// </summary>
    IEnumerator StreetDelayOff()
    {
        yield return new WaitForSeconds(4f);
        canGo = CanGoInFunction.none;
    }
    /// <summary>
    /// Farther than 0.2 from agent.destination it walks or runs (chase and alarm states run);
    /// otherwise it idles.
    /// </summary>
    void SetAnim()
    {
        if (Vector3.Distance(agent.destination, transform.position) > .2f)
        {
            if (dinoState != StateOfClown.inChase && dinoState != StateOfClown.inAlarm && dinoState != StateOfClown.inChaseDontSee)
            {
                SetDinoAnim("AnimState", DinoAnim.walk);
            }
            else
            {
                SetDinoAnim("AnimState", DinoAnim.run);
            }
        }
        else
        {
            SetDinoAnim("AnimState", DinoAnim.idle);
        }
    }

    /// <summary>
    /// 14 s fallback after losing the player. If canGo is still resetInChase, an unseen or hidden
    /// nearby player sends the enemy back to patrol. A visible player switches it to inMove but
    /// targets the player, at default speed since ChangeSpeed is not called there.
    /// </summary>
    IEnumerator ResetInChase()
    {
        timedelay = Time.timeSinceLevelLoad;
        yield return new WaitForSeconds(14f);
        if (Time.timeSinceLevelLoad - timedelay < 14f)
        {
            Debug.LogError("ResetInChase return");
            yield return null;
            yield break;
        }
        Debug.LogError("ResetInChase don't return");
        if (canGo == CanGoInFunction.resetInChase)
        {
            if (canSee || (canSee == false && Vector3.Distance(transform.position, player.transform.position) >= 1.5f))
            {
                //if player is dissapeard call new destination

                Vector3 dir = player.transform.position - eyes.position;
                if (!RaycastToPlayer(eyes.position, dir))
                {
                    Debug.LogError("ResetInChase inmove");
                    GameManager.instance.guiManager.imgBloodScreen.gameObject.SetActive(false);
                    ChangeState(StateOfClown.inMove);
                    SetRandomRoutine();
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
                SetRandomRoutine();
                ChangeSpeed();
                SetAnim();
            }

        }
    }
    /// <summary>
    /// Stops by making the current position the destination, plays roar, then resumes toward
    /// targetPoint after 0.035 s.
    /// </summary>
    public void StopAndOpenDoor(Connector conn)
    {
        agent.SetDestination(transform.position);
        SetDinoAnim("AnimState", DinoAnim.roar);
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
    /// Reopens the gate on every state change except inChase to inChaseDontSee, which keeps the
    /// chase path that was already issued.
    /// </summary>
    void CheckSetDest(StateOfClown clownState)
    {
        if (dinoState ==StateOfClown.inChase && clownState == StateOfClown.inChaseDontSee || dinoState == StateOfClown.inChaseDontSee && clownState == StateOfClown.inChase && clownState==StateOfClown.inStunned)
        {
            return;
        }
        canSetDestination = true;
    }

    /// <summary>
    /// Does nothing when the state is unchanged, so the canGo reset, speed change and SeePlayer
    /// start happen only on a real transition.
    /// </summary>
    void ChangeState(StateOfClown clownState)
    {
        if (dinoState == clownState)
        {
            return;
        }
        CheckSetDest(clownState);
        dinoState = clownState;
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

        switch (dinoState)
        {
            case StateOfClown.inChase:
                agent.speed = chaseSpeed;
                SetDinoAnim("AnimState", DinoAnim.run);
                AudioManager.instance.PlayEffectFromFolder("Kada trci za tobom, pored koraka");
                break;
            case StateOfClown.inChaseDontSee:
                agent.speed = chaseSpeed;
                SetDinoAnim("AnimState", DinoAnim.run);
                // Entering inChaseDontSee arms the seePlayer tag and starts the 2 s check that
                // decides between continuing and giving up.
                canGo = CanGoInFunction.seePlayer;
                StartCoroutine(SeePlayer());
                AudioManager.instance.PlayEffectFromFolder("Kada trci za tobom, pored koraka");
                break;
            case StateOfClown.inPoint:
                break;
            case StateOfClown.inMove:
                break;
            case StateOfClown.inDoor:
                break;
            case StateOfClown.inStunned:
                break;
            default:
                break;
        }
    }
    /// <summary>
    /// Pins targetPoint and the destination to the current spot, then enters inStunned. Update has
    /// no logic for that state, and ChangeSpeed gives it chaseSpeed.
    /// </summary>
    public void HitByThrowable()
    {
        AudioManager.instance.PlayEffect("Udarac u klovna");
        targetPoint.transform.position = transform.position;
        agent.SetDestination(transform.position);
        ChangeState(StateOfClown.inStunned);
    }
    /// <summary>
    /// Runs once per catch: it checks gameIsRuning and then clears it. Because SetDinoAnim is
    /// ignored from then on, the bite animation goes through SetDinoMustAnim after ChangeState.
    /// </summary>
    public void StopClown()
    {
        if (GameManager.instance.gameIsRuning)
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
                // A fresh two-element array with both entries false.
                window.entered = new bool[2];
            }
            GameManager.instance.GotYouOnPlayer();
            GameManager.instance.gameIsRuning = false;

            transform.LookAt(GameManager.instance.player.transform);
            // Keeps only the y and w components of the LookAt rotation, dropping the tilt toward a
            // player at another height.
            transform.rotation = new Quaternion(0, transform.rotation.y, 0, transform.rotation.w);
            // Runs before ChangeState, so it still uses the pre-catch state's speed.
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
            SetDinoMustAnim("AnimState", DinoAnim.bitte);
            GameManager.instance.StartGameOverEffect();
            // With lives left it plays the catch sound from the folder; on the last life it plays
            // a different single effect.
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
    /// Revives after a catch. gameIsRuning must be true before SetRandomRoutine and SetDinoAnim,
    /// because SetDinoAnim ignores calls while it is false.
    /// </summary>
    public void ResetMe()
    {
        // A missing agent is only logged, and the method carries on.
        if (agent == null)
        {
            Debug.LogError("agent = null");
        }
        HapticDelay();
        ChangeSpeed();
        // gameIsRuning must be true before SetRandomRoutine and SetDinoAnim here, or the walk
        // animation would be dropped.
        GameManager.instance.gameIsRuning = true;
        StopCoroutine(GameManager.instance.ShootRayCast());
        StartCoroutine(GameManager.instance.ShootRayCast());
        GameManager.instance.GotYouOnPlayer(false);
        AudioManager.instance.ChangeBackgroundSound("HELLO IT Level theme (outdoors)");
        SetRandomRoutine();
        SetDinoAnim("AnimState", DinoAnim.walk);
        camForEnd.gameObject.SetActive(false);
        // The agent is enabled as the last step.
        agent.enabled = true;
    }
    /// <summary>
    /// Cancels any pending run, so repeated calls within 2 s keep pushing the follow-up back.
    /// </summary>
    public void PlayerEnteredSector()
    {
        if (coroutine != null)
        {
            StopCoroutine(coroutine);
        }
        coroutine = StartCoroutine(ForceDinoToFollowPlayer());
    }
    /// <summary>
    /// After 2 s, the waypoint, patrol and door states re-pick the nearest waypoint; chase and
    /// alarm states are left alone.
    /// </summary>
    IEnumerator ForceDinoToFollowPlayer()
    {

        yield return new WaitForSeconds(2f);

        Debug.LogError("SetRandomRoutine();");
        switch (dinoState)
        {
            case StateOfClown.inPoint:
            case StateOfClown.inMove:
            case StateOfClown.inDoor:
                SetRandomRoutine();
                break;
            case StateOfClown.inChase:
            case StateOfClown.inAlarm:
            case StateOfClown.inChaseDontSee:
                break;
        }
    }
    public void ChangeClownSector(Room cSector)
    {
        switch (dinoState)
        {
            case StateOfClown.inChase:
            case StateOfClown.inAlarm:
            case StateOfClown.inChaseDontSee:
                break;
        }
    }

    /// <summary>
    /// Only inMove and inPoint use defaultSpeed; inDoor, inAlarm, inStunned and the chase states
    /// all get chaseSpeed.
    /// </summary>
    private void ChangeSpeed()
    {
        if (dinoState == StateOfClown.inMove || dinoState == StateOfClown.inPoint)
            agent.speed = defaultSpeed;
        else
            agent.speed = chaseSpeed;
    }
    /// <summary>
    /// Sets canSee to the opposite of hide and, outside inMove, moves targetPoint to the player's
    /// ground point. Hiding during inChase sets canSee back to true and calls PlayerEnteredSector
    /// on GameManager's clown.
    /// </summary>
    public void HideUnhide(bool hide)
    {
        canSee = !hide;
       
        StopCoroutine(SeePlayer());
        StopCoroutine(ResetInChase());
        if (dinoState != StateOfClown.inMove)
        {
            Vector3 hitpoint = PlayerRaycastToGround();
            if (hitpoint != Vector3.zero)
            {
                targetPoint.transform.position = hitpoint;
            }
            else
            {
                targetPoint.transform.position = new Vector3(player.transform.position.x, player.transform.position.y - 0.65f, player.transform.position.z);
            }
        }
        if (hide == true)
        {
            if (dinoState == StateOfClown.inChase)
            {
                canSee = true;
                GameManager.instance.clown.PlayerEnteredSector();
            }
        }
       
    }
    /// <summary>
    /// Notifies listeners only when the ground actually changes; ChangeSoundExit below notifies
    /// every time.
    /// </summary>
    public void ChangeSoundEnter(Ground grnd)
    {
        if (grnd != ground)
        {
            ground = grnd;
            if (onClownChangedWalkingSound != null)
                onClownChangedWalkingSound(ground);
        }
    }
    public void ChangeSoundExit(Ground grnd)
    {
        ground = grnd;
        if (onClownChangedWalkingSound != null)
            onClownChangedWalkingSound(ground);
    }
    /// <summary>
    /// Ends the run like StopClown, but only when the jump spot has jumpDeath set. It uses
    /// GameManager.EndGameGround instead of the catch camera and bite animation.
    /// </summary>
    public void GroundDeath()
    {
        if (notAccesibleJump != null)
        {
            if (notAccesibleJump.jumpDeath && GameManager.instance.gameIsRuning)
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
    }
    /// <summary>
    /// The newest spot becomes current. In chase and alarm states the enemy is sent to its spot
    /// unless targetPoint is already within 0.01 of it. A stunned enemy only records the spot.
    /// </summary>
    public void AddOnStreetNotAccesible(NotAccesible notAcc)
    {
        if (!notAccesibles.Contains(notAcc))
        {
            notAccesibles.Add(notAcc);
        }
        notAccesible = notAcc;
        if (dinoState != StateOfClown.inStunned)
        {
            switch (dinoState)
            {
                case StateOfClown.inChase:
                case StateOfClown.inAlarm:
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
        }
    }
    /// <summary>
    /// Falls back to the most recently added spot still in the list, or to null when the list is
    /// empty.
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
            notAccesible = null;
        }
    }
    /// <summary>
    /// Picks the closest waypoint that is more than 2 and less than 100 units away. For example,
    /// distances 1.5, 6 and 4 give index 2. If none qualifies, index 0 is used.
    /// </summary>
    public void SetRandomRoutine()
    {
        float distance = 100;
        int minPos = 0;
        for (int i = 0; i < GameManager.instance.allPoints.Length; i++)
        {
            float d = Vector3.Distance(transform.position, GameManager.instance.allPoints[i].transform.position);
            if (d > 2 && d < distance)
            {
                distance = d;
                minPos = i;
            }
        }
        currentPoint = minPos;
        SetNextPointToGo();
    }
}
