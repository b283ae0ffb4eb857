/*
 * Drives a bear that walks a randomly chosen Bezier path under pathContainer while looking for the
 * player. Patrol moves it along the curve over 45 seconds and picks a new path near the end, and
 * FindPlayer checks distance, view angle and line of sight every 0.3 seconds. A sighting stops
 * patrol and alerts the hallway Sektor. When an AudioManager exists, it also plays a sound, sets
 * Die and schedules patrol to resume after 60 seconds. ChangeAnimState ends the bear for good and
 * turns it into a pickup after 3 seconds.
 */
using UnityEngine;

public class LittleBear : MonoBehaviour
{
    private BezierCurve curve;
    public Transform pathContainer;
    private bool destroyed;
    private Sektor sector;
    private Transform player;
    private AudioManager audioManager;
    private Animator anim;

    /// <summary>
    /// StartPatrol overwrites this with the current local y, so the curve sets only x and z.
    /// </summary>
    private float groundedY = 4f;
    private Transform eye;
    public float tmpAngle;

    void OnEnable ()
    {
        SetupMe();
    }

    /// <summary>
    /// Without a player, setup waits for onPlayerCreated; removing the handler first keeps repeated
    /// enables from adding it twice.
    /// </summary>
    public void SetupMe ()
    {
        if (GameManager.instance.player == null) {
            GameManager.instance.onPlayerCreated -= DelayedSetup;
            GameManager.instance.onPlayerCreated += DelayedSetup;
            return;
        }
        
        audioManager = FindObjectOfType<AudioManager>();
        anim = GetComponentInChildren<Animator>();
        anim.SetBool("Die", false);
        eye = transform.Find("eye");
        player = GameManager.instance.player.transform;
        sector = GameManager.instance.GetSektorForRoom(Room.One_Hallway);
    }

    private void DelayedSetup ()
    {
        audioManager = FindObjectOfType<AudioManager>();
        anim = GetComponentInChildren<Animator>();
        anim.SetBool("Die", false);
        eye = transform.Find("eye");
        player = GameManager.instance.player.transform;
        sector = GameManager.instance.GetSektorForRoom(Room.One_Hallway);

        // With no parent, the localPosition that Patrol writes is a world position.
        transform.parent = null;
        StartPatrol();
    }

    void Update ()
    {
        if (Input.GetKeyDown(KeyCode.Alpha1)) {
            StartPatrol();
        }
    }

    public void StartPatrol ()
    {
        groundedY = transform.localPosition.y;

        anim.SetBool("Die", false);
        anim.SetBool("Walk", true);

        if (!gameObject.activeSelf) {
            gameObject.SetActive(true);
        }

        if (pathContainer != null) {
            if (pathContainer.childCount > 1) {
                // The int Random.Range upper bound is exclusive, so any path can be picked.
                int tmpTimeline = Random.Range(0, pathContainer.childCount);

                curve = pathContainer.GetChild(tmpTimeline).GetComponent<BezierCurve>();
            } else {
                curve = pathContainer.GetChild(0).GetComponent<BezierCurve>();
            }
        }

        // The coroutines start by name so they can be stopped by name; stopping first avoids
        // duplicates when Patrol or the 1 key calls StartPatrol again.
        if (curve != null) {
            StopCoroutine("Patrol");
            StopCoroutine("FindPlayer");
            StartCoroutine("Patrol");
            StartCoroutine("FindPlayer");
        }
    }

    System.Collections.IEnumerator Patrol ()
    {
        float timer = 0;
        float time = 45f;

        while (timer < time) {
            Vector3 tmpLocal = curve.GetPointAt((timer) / time);
            transform.localPosition = new Vector3(tmpLocal.x, groundedY, tmpLocal.z);

            // Facing comes from a point 0.001 further along the curve at the same height, so the
            // bear looks along its path.
            Vector3 pPlus = curve.GetPointAt((timer) / time + 0.001f);
            pPlus = new Vector3(pPlus.x, groundedY, pPlus.z);
            Vector3 _direction = (pPlus - transform.position).normalized;
            Quaternion _lookRotation = Quaternion.LookRotation(_direction);
            transform.rotation = _lookRotation;
            timer += Time.deltaTime;
            // At 0.93 of the curve, about 41.85 seconds in, a new patrol starts, so the rest of
            // the curve is never walked.
            if (timer / time >= 0.93f) {
                StartPatrol();
                yield break;
            }
            
            yield return new WaitForEndOfFrame();
        }
    }

    System.Collections.IEnumerator FindPlayer ()
    {
        // The player is seen within 15 units and 35 degrees of forward, if a ray of up to 20 units
        // from the eye first hits something whose root is tagged Player.
        float angle = 35;
        float distance = 15;

        while (true) {
            if (player != null) {
                float tmpDistance = Vector3.Distance(transform.position, player.position);
                if (tmpDistance <= distance) {
                    Vector3 direction = (player.position - eye.position);

                    tmpAngle = Vector3.Angle(direction, transform.forward);

                    RaycastHit hit;

                    if (tmpAngle <= angle) {
                        if (Physics.Raycast(eye.position, direction, out hit, 20f)) {
                            Debug.DrawLine(eye.position, hit.point, Color.blue);
                            if (hit.transform.root.tag == "Player") {
                                StopCoroutine("Patrol");
                                if (eye != null) {

                                Debug.LogError ("Treba javiti klovnu gde je igrac");
                                    sector.CallAlarmCome(gameObject);
                                    if (audioManager != null) {
                                        audioManager.PlayEffect("Zvuk medveda", false);
                                        anim.SetBool("Die", true);
                                        anim.SetBool("Walk", false);
                                        Invoke("ActiveMeAgain", 60f);
                                    }

                                    // FindPlayer ends here, so only ActiveMeAgain or another
                                    // StartPatrol starts both coroutines again.
                                    yield break;
                                }
                            }
                        }
                    }
                }
            }

            yield return new WaitForSeconds(0.3f);
        }
    }

    /// <summary>
    /// Sets the named flag, stops all coroutines and, 3 seconds later, turns the bear into a
    /// pickup.
    /// </summary>
    public void ChangeAnimState (string name, bool state)
    {
        anim.SetBool(name, state);
        StopAllCoroutines();
        Invoke("TurnOffObject", 3f);
    }

    /// <summary>
    /// Reuses or adds an InteractableItem and fills it with the LittleBear Item asset if one loads,
    /// then disables the animator and removes this component.
    /// </summary>
    private void TurnOffObject ()
    {
        InteractableItem it = gameObject.GetComponent<InteractableItem>();
        if (it == null) {
            it = gameObject.gameObject.AddComponent<InteractableItem>();
        }
        Item item = (Item)Resources.Load("Items/LittleBear", typeof(Item));
        if (item != null) {
            it.interactableItemType = InteractableItemType.Pickup;
            it.item = item;
        }
        anim.enabled = false;
        this.enabled = false;
        Destroy(gameObject.GetComponent<LittleBear>());
    }

    private void ActiveMeAgain ()
    {
        StartPatrol();
    }

    public void ChangeAnimStateToDie ()
    {
        anim.SetBool("Die", false);    
    }
}
