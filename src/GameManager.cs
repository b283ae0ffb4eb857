/*
 * Runs one play session. Awake registers the singleton and finds the scene anchors. Start indexes
 * the sector routines and calls SetupGame, which spawns the player and the crow, and, once the
 * intro cinematic has been watched, the clown and dino after a delay. A coroutine casts a ray from
 * the screen centre every tenth of a second to offer nearby items for use, while Update maps the
 * E, G and Q keys to use, drop and fire. The ItemInUse setter reconfigures the HUD buttons for
 * whatever is held, and being caught costs a life and then either resets player, bots and sectors
 * or ends the session.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityStandardAssets.Characters.FirstPerson;

/// <summary>
/// Many other scripts reach this object through the static instance, so it is expected to exist
/// once per scene.
/// </summary>
public class GameManager : MonoBehaviour
{
    #region -- EVENTS --

    /// <summary>
    /// Raised by AlertMe with the sector and the object that raised the alert.
    /// </summary>
    public delegate void Alert(Sektor sector, GameObject alerter);

    public delegate void GameRestarted();

    /// <summary>
    /// Raised by MustComeAlertMe after the player's room has been recorded.
    /// </summary>
    public delegate void MustComeAlert(Sektor sector, GameObject alerter);

    public delegate void OnRestartCounterChanged();

    public delegate void PlayerCreated();

    #endregion

    #region -- Variables --

    /// <summary>
    /// Set by the first GameManager to run Awake; a later one still runs but does not replace it.
    /// </summary>
    public static GameManager instance = null;

    [HideInInspector] public Transform arm;

    public AllModels allModels;

    [HideInInspector] public Transform canvas;

    private Crow crow;

    /// <summary>
    /// Shared by ShootRayCast, Update and the use-button listener. The listener reads this field
    /// when clicked, not a copy, so it acts on the most recent raycast result.
    /// </summary>
    private RaycastHit hit;

    /// <summary>
    /// While true, hits within reach reset the interaction state instead of offering the item; set
    /// through InCraft.
    /// </summary>
    private bool inCraft;

    private static bool inHiding;

    /// <summary>
    /// Non-null only while the latest raycast found a usable item within two units; Update consumes
    /// and clears it on E.
    /// </summary>
    private InteractableItem interactableItem;

    private ItemType inUseType;

    /// <summary>
    /// Maps each room to the routines of the first registered sector with that room; filled in
    /// Start.
    /// </summary>
    private Dictionary<Room, Routine[]> allRoutines;

    public Point[] allPoints;

    public GUIManager guiManager;

    public Camera myCamera;
    public CinematicTrigger cinematicTrigger;

    public BotClown clown;
    public BotDino dino;

    public GameObject player;

    public bool KEY_HOLE_MODE;

    public bool Setup_complete = false;

    private Flashlight flashlight;

    public bool gameIsRuning;

    /// <summary>
    /// Overwritten by SetupGame (4 with time limitation, otherwise 6); each catch path decrements
    /// it before checking for game over.
    /// </summary>
    public int leftLives = 4;

    private Text lblNotification;

    public Sektor currentSectorWhereIsPlayer;

    public Room tmpIncreaseRoom;

    private Transform spawnPosition, spawnPositionRestart, spawnDinoPosition;

    /// <summary>
    /// Stays Room.none until MustComeAlertMe or ChangePlayerSector sets it; while none,
    /// SetRandomRoutine sends the clown to a random sector.
    /// </summary>
    private Room playerSector = Room.none;

    /// <summary>
    /// Stays -1 until SetupGame assigns 0 through the property, which only happens when the intro
    /// cinematic has been watched.
    /// </summary>
    private int restartCounter = -1;

    public bool canViewBehind = true;

    public Camera itemCamera;

    [HideInInspector] public PlayerHelper pHelper;

    [HideInInspector] public FirstTimeTrigger firstTimeTrigger;

    /// <summary>
    /// Objects the player currently holds; dropping or throwing removes an entry, and lookups by
    /// item ID and hand switching search it.
    /// </summary>
    public List<GameObject> CollectedItems;

    private List<Sektor> pathToRoutine = new List<Sektor>();

    public Item itemInHand;

    private GameObject itemInUse;

    [HideInInspector] public Transform gunVrh;

    /// <summary>
    /// Created lazily the first time a gun is put in hand; Shoot reads it, so it must not be called
    /// before that.
    /// </summary>
    private List<GameObject> ammoPool;
    /// <summary>
    /// Cleared at the start of both catch sequences and set again only after a successful reset.
    /// </summary>
    public bool botCanInteract;

    public bool listenLastMessage;

    public event Alert onAlert;

    public event PlayerCreated onPlayerCreated;

    public event MustComeAlert onMustComeAlert;

    public event GameRestarted onGameRestarted;
    
    public event OnRestartCounterChanged onRestartCounterChanged;


    #endregion

    #region -- Properties --

    /// <summary>
    /// Filled only through AddSector, which skips duplicates; routine indexing, clown routing and
    /// crow placement all read it.
    /// </summary>
    private List<Sektor> allSectors = new List<Sektor>();

    /// <summary>
    /// Latch so the item name and use-button listener are set up once per focused item, not on
    /// every raycast tick; ResetTmpState clears it.
    /// </summary>
    private bool findObject;

    /// <summary>
    /// Value 1 selects only layer 0, the Default layer, which is why released items are put back on
    /// layer 0 to become hittable again.
    /// </summary>
    private LayerMask layerMask = 1;

    /// <summary>
    /// The setter hides the use button while hiding and passes the flag to the clown, so
    /// GUIManager.instance and the spawned clown must both exist before it is set.
    /// </summary>
    public static bool HIDING_MODE
    {
        get { return inHiding; }
        set
        {
            inHiding = value;
            GUIManager.instance.btnUse.gameObject.SetActive((!value));
            instance.clown.HideUnhide(inHiding);
        }
    }

    public int RestartCounter
    {
        get { return restartCounter; }
        set
        {
            restartCounter = value;
            if (onRestartCounterChanged != null)
            {
                // Any int modulo 1 is 0, so the event fires on every assignment while a listener
                // is subscribed.
                if (restartCounter % 1 == 0)
                {
                    onRestartCounterChanged();
                }
            }
        }
    }

    public void RestartGame()
    {
        if (onGameRestarted != null)
        {
            onGameRestarted();
        }
    }
    
    #endregion

    #region -- Item In Use --

    /// <summary>
    /// Setting an object reconfigures the shoot, drop, counter and slider HUD for its item type;
    /// setting null tears all of it down and releases the flashlight reference.
    /// </summary>
    public GameObject ItemInUse
    {
        get { return itemInUse; }
        set
        {
            itemInUse = value;
            if (itemInUse != null)
            {
                // The object must carry an InteractableItem, otherwise this line throws before any
                // HUD change.
                itemInHand = itemInUse.GetComponent<InteractableItem>().item;
                // Shoot button and throw counter are hidden first so each case below turns on only
                // what it needs.
                guiManager.btnShoot.gameObject.SetActive(false);
                guiManager.lblThrowCounter.gameObject.SetActive(false);
                switch (itemInHand.itemType)
                {
                    case ItemType.Throwable:
                        // A held flashlight gets LightSwitcher once when taken up and once when
                        // released, so switching to a throwable makes the second call.
                        if (flashlight != null)
                        {
                            flashlight.LightSwitcher();
                        }
                        flashlight = null;
                        // The shoot button appears only while GUIManager still allows a throw for
                        // this item ID.
                        if (guiManager.CanThrowItem(itemInHand.ID))
                        {
                            guiManager.DisplayThrowCounter(itemInHand.ID);
                            guiManager.btnShoot.gameObject.SetActive(true);
                            // Listeners are cleared before adding because the same button serves
                            // throwables and the gun; without this one click would fire both
                            // actions.
                            guiManager.btnShoot.onClick.RemoveAllListeners();
                            guiManager.btnShoot.onClick.AddListener(() =>
                            {
                                // 6 is the extraForce multiplier: an item with force 100 is pushed
                                // with 600 along the arm's forward direction.
                                ShootThrowableItem(6f);
                            });
                        }
                        break;
                    case ItemType.Flashlight:
                        guiManager.forceSlider.ShowOrHideSlider(false);
                        // A flashlight reference is picked up only when none is held.
                        if (flashlight == null)
                        {
                            flashlight = ItemInUse.GetComponent<Flashlight>();
                            if (flashlight != null)
                            {
                                flashlight.LightSwitcher();
                            }
                        }
                        break;
                    case ItemType.None:
                        guiManager.forceSlider.ShowOrHideSlider(false);
                        break;
                    case ItemType.Gun:
                        guiManager.forceSlider.ShowOrHideSlider(false);
                        // The projectile pool is built once, on the first gun, and reused
                        // afterwards.
                        if(ammoPool==null)
                        {
                            ammoPool = new List<GameObject>();
                            CreatePool();
                        }
                        guiManager.btnShoot.gameObject.SetActive(true);
                        guiManager.btnShoot.onClick.RemoveAllListeners();
                        guiManager.btnShoot.onClick.AddListener(() =>
                        {
                            Shoot();
                        });
                        break;
                    default:
                        guiManager.forceSlider.ShowOrHideSlider(false);
                        if (flashlight != null)
                        {
                            flashlight.LightSwitcher();
                        }
                        flashlight = null;
                        break;
                }
                guiManager.btnDrop.gameObject.SetActive(true);
            }
            else
            {
                // Releasing the hand switches off a tracked flashlight and hides every
                // item-related control.
                if (flashlight != null)
                {
                    flashlight.LightSwitcher();
                }
                flashlight = null;
                itemInHand = null;
                guiManager.btnDrop.gameObject.SetActive(false);
                guiManager.forceSlider.ShowOrHideSlider(false);
                guiManager.btnShoot.gameObject.SetActive(false);
                guiManager.lblThrowCounter.gameObject.SetActive(false);
            }
        }
    }

    #endregion

    #region -- Unity --

    /// <summary>
    /// Init needs this object's parent to be the canvas holding pnlHud, and the three spawn objects
    /// must exist by name, or Find throws.
    /// </summary>
    void Awake()
    {
        if (instance == null)
            instance = this;
        Init();
        allRoutines = new Dictionary<Room, Routine[]>();
    }

    /// <summary>
    /// Runs after every Awake; only sectors already in allSectors at this point get their routines
    /// indexed, and the first sector per room wins.
    /// </summary>
    void Start ()
    {
        guiManager = GUIManager.instance;

        for (int i = 0; i < allSectors.Count; i++)
        {
            if (!allRoutines.ContainsKey (allSectors [i].room))
            {
                allRoutines.Add (allSectors [i].room, allSectors [i].allRoutinesForSector);
            }
        }

        Inventory.instance.onInventoryChanged += OnInventoryChanged;
        // SetupGame reads guiManager, so it has to be assigned above first.
        SetupGame ();
    }

    // An item removed with unParent leaves the hand as a drop leaves it.
    void OnInventoryChanged (Item item, bool remove, bool unParent)
    {
        // Only removals flagged unParent look up and free the held object; others leave the scene
        // untouched.
        GameObject tmpGo = unParent ? FindCollectedObjectByID (item.ID) : null;
        if (tmpGo != null)
        {
            tmpGo.transform.SetParent (null);
            tmpGo.SetActive (true);
            tmpGo.GetComponent<Rigidbody> ().isKinematic = false;
            // Layer 0 puts the freed object back into the raycast mask so it can be picked up
            // again.
            SetDefaultOrWaterLayer (tmpGo, 0);
        }
    }

    void Init ()
    {
        canvas = transform.parent;

        // Fixed hierarchy path; the notification text must be the first child of pnlNotification.
        lblNotification = canvas.Find ("pnlHud").Find ("pnlNotification").GetChild (0).GetComponent<Text> ();

        CollectedItems = new List<GameObject> ();

        spawnPosition = GameObject.Find ("SpawnPosition").transform;
        spawnPositionRestart = GameObject.Find ("SpawnPositionRestart").transform;
        spawnDinoPosition = GameObject.Find ("spawnDinoPosition").transform;
    }

    #endregion

    #region -- SETUP GAME --

    /// <summary>
    /// Order matters: the player and its camera are created before the clown spawn coroutine and
    /// the onPlayerCreated listeners that use them.
    /// </summary>
    public void SetupGame ()
    {
        guiManager.rewardedWatched = false;
        Constants.FROM_GAME = GameState.inGame;

        //activate player 3d audio listener
        if(Constants.HAS_MAIN && Splash._splashInstance != null)
        {
            Splash._splashInstance.gameObject.GetComponent<AudioListener>().enabled = false;
        }

        player = (GameObject)Instantiate (Resources.Load ("Player"), spawnPosition.position, spawnPosition.rotation);
        arm = player.transform.Find ("Camera/Hand");

        if (player != null)
        {
            myCamera = player.transform.GetChild (0).GetComponent<Camera> ();

            itemCamera = myCamera.transform.Find ("ItemCamera").GetComponent<Camera> ();

            pHelper = player.GetComponent<PlayerHelper> ();
            gameIsRuning = true;
            Setup_complete = true;

            // Without this saved flag no clown, dino or raycast loop starts here, and the restart
            // counter stays at -1.
            if (PlayerPrefs.GetInt("IntroCinematicWatched") == 1)
            {
                SpawnClown();
                RestartCounter = 0;
            }

            if (onPlayerCreated != null)
            {
                onPlayerCreated();
            }          
        }

        //spawn crow
        crow = ((GameObject)Instantiate(Resources.Load("Crow", typeof(GameObject)), Vector3.zero, Quaternion.identity)).GetComponent<Crow>();
        crow.gameObject.SetActive(false);
        StopCoroutine(CrowDelay());
        StartCoroutine(CrowDelay());
        
        AudioManager.instance.ChangeBackgroundSound("HELLO IT Level theme (outdoors)");        
        cinematicTrigger.CinematikPlay();
        // FROM_GAME was set to inGame at the top of this method, so the message shows unless a
        // call in between changes it.
        if(Constants.FROM_GAME == GameState.inGame)
        {
            guiManager.DisplayMessage("For better experience use headphones");
        }

        if (Constants.TIME_LIMITATION)
        {
            leftLives = 4;
        }
        else
        {
            leftLives = 6;
        }
    }

    public void SpawnClown ()
    {
        // SPAWN CLOWN		
        StartCoroutine (DelaySpawnClown ());
    }

    /// <summary>
    /// After five seconds the clown is placed on point 0 of a random routine in a random sector
    /// whose room is tmpIncreaseRoom. Then the dino spawns, the house inventory is checked and the
    /// raycast loop starts, so item interaction begins only after this delay.
    /// </summary>
    IEnumerator DelaySpawnClown ()
    {
        yield return new WaitForSeconds (5f);

        Transform ClownSpawnPosition = GameObject.Find ("ClownSpawnPosition").transform;

        clown = ((GameObject)Instantiate (Resources.Load ("Clown", typeof (GameObject)), ClownSpawnPosition.position, Quaternion.identity)).GetComponent<BotClown> ();

        List<Sektor> tmpSektors = new List<Sektor> ();

        for (int i = 0; i < allSectors.Count; i++)
        {
            if (allSectors [i].room == tmpIncreaseRoom)
            {
                tmpSektors.Add (allSectors [i]);
            }
        }

        // UnityEngine.Random.Range with int arguments excludes the upper bound, so any matching
        // sector can be picked. An empty list makes the index below throw.
        int numSector = UnityEngine.Random.Range (0, tmpSektors.Count);
        // An empty candidate list makes this index throw, so at least one sector must match
        // tmpIncreaseRoom.
        Routine[] sectorRoutine = tmpSektors [numSector].allRoutinesForSector;							
        Routine oneRoutine = sectorRoutine [UnityEngine.Random.Range (0, sectorRoutine.Length)];
        int pointPos = 0;
        clown.currentSektor = tmpSektors [numSector];
        clown.currentRoutine = oneRoutine;
        clown.currentPoint = pointPos;

        // One unit above the point keeps the clown from spawning inside the floor.
        clown.transform.position = (clown.currentRoutine.points [clown.currentPoint]).transform.position + Vector3.up;
        clown.transform.rotation = (clown.currentRoutine.points [clown.currentPoint]).transform.rotation;

        clown.EnteredPoint (pointPos);

        dino = ((GameObject)Instantiate (Resources.Load ("Dino", typeof (GameObject)), spawnDinoPosition.position, Quaternion.identity)).GetComponent<BotDino> ();
        dino.SetRandomRoutine ();

        Inventory.instance.CheckItemsInMyHouse ();
       
        // Started by name, so the method name and this string must stay in step.
        StartCoroutine ("ShootRayCast");
    }

    #endregion

    #region -- Masters of the Universe --

    /// <summary>
    /// The else-if chain handles at most one of E, G and Q per frame, with E taking priority.
    /// </summary>
    private void Update ()
    {        

        if (Input.GetKeyDown (KeyCode.E))
        {
            if (interactableItem != null)
            {
                // Acts on the hit stored by the last raycast tick, not a fresh cast.
                DoActionOnRaycast (hit);
                interactableItem = null;
            }
        }
        else if (Input.GetKeyDown (KeyCode.G))
        { 
            DropCurrentItem ();
        }
        else if (Input.GetKeyDown (KeyCode.Q) && itemInHand != null && itemInHand.itemType == ItemType.Gun)
        {
            // canShoot is cleared by Shoot and restored one second later by the CanShoot invoke.
            if (canShoot)
            {
                Shoot();
            }
        }
    }
    #endregion

    #region -- RAYCAST ITEM CHECKER --

    /// <summary>
    /// Loops while gameIsRuning is true, so Victory ends it by clearing the flag; each tick waits
    /// 0.1 s and then inspects what the screen centre points at.
    /// </summary>
    public IEnumerator ShootRayCast ()
    {
        while (gameIsRuning)
        {
            if(!myCamera.gameObject.activeInHierarchy)
            {
                yield return null;
            }

            yield return new WaitForSeconds (0.1f);
            try
            {
                if (gameIsRuning)
                {                 
                    // The ray goes through the screen centre, where the crosshair sits.
                    var ray = myCamera.ScreenPointToRay (new Vector2 (Screen.width / 2, Screen.height / 2));

                    // The cast reaches 50 units, but only hits within 2 units of the player count
                    // as usable.
                    if (Physics.Raycast (ray, out hit, 50f, layerMask))
                    {
                        float tmpDis = Vector3.Distance (player.transform.position, hit.point);

                        if (tmpDis <= 2f)
                        {                            
                            if (!inCraft)
                            {                                

                                {
                                    interactableItem = hit.transform.GetComponent<InteractableItem> ();

                                    if (interactableItem == null)
                                    {
                                        // Colliders on child objects are resolved to the
                                        // InteractableItem on their root.
                                        interactableItem = hit.transform.root.GetComponent<InteractableItem> ();
                                    }

                                    if (interactableItem != null)
                                    {
                                        // Break items leave the current HUD state as it was and do
                                        // not set the latch.
                                        if (interactableItem.interactableItemType != InteractableItemType.Break)
                                        {                                            
                                            if (!findObject)
                                            {
                                                if (interactableItem.item != null)
                                                {
                                                    guiManager.DisplayMessage(interactableItem.item.Name);
                                                }
                                                guiManager.crosshair.SetActive(false);
                                                guiManager.btnUse.gameObject.SetActive(true);

                                                guiManager.btnUse.onClick.RemoveAllListeners();

                                                // Use button and E key go through the same
                                                // DoActionOnRaycast path.
                                                guiManager.btnUse.onClick.AddListener(() => {
                                                    DoActionOnRaycast(hit);
                                                });
                                            }

                                            findObject = true;
                                        }
                                    }
                                    else
                                    {                                        
                                        // Anything that is not interactable, too far, missed or
                                        // blocked by crafting clears the offer.
                                        ResetTmpState();
                                    }
                                }
                            }
                            else
                            {                              
                                ResetTmpState();
                            }
                        }
                        else
                        {                            
                            ResetTmpState();
                        }
                    }
                    else
                    {
                        ResetTmpState();
                    }
                }
            }
            catch (System.Exception)
            {
                Debug.LogError ("Nesto je puklo :D ");
            }
        }
    }

    /// <summary>
    /// With resetFindObject false the latch stays set, so a still-focused item is not re-announced.
    /// </summary>
    public void ResetTmpState(bool resetFindObject = true)
    {
        if (resetFindObject)
        {
            findObject = false;
        }
        interactableItem = null;

        // Crosshair and use button are swapped back only when the button is showing, so repeated
        // resets do nothing extra.
        if (guiManager.btnUse.gameObject.activeSelf)
        {
            guiManager.crosshair.SetActive(true);
            guiManager.btnUse.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Shows only activeGo and makes it the item in use; if activeGo is not in the list, every held
    /// object is hidden and ItemInUse is left unchanged.
    /// </summary>
    public void TurnOffAllObjectInHand (GameObject activeGo)
    {
        for (int i = 0; i < CollectedItems.Count; i++)
        {
            if (CollectedItems [i] != activeGo)
            {
                CollectedItems [i].SetActive (false);
            }
            else
            {
                CollectedItems [i].SetActive (true);
                ItemInUse = CollectedItems [i];
            }
        }
    }

    /// <summary>
    /// Returns the first held object whose item has this ID, skipping objects without an
    /// InteractableItem; null when none matches.
    /// </summary>
    public GameObject FindCollectedObjectByID (int id)
    {
        for (int i = 0; i < CollectedItems.Count; i++)
        {         
            InteractableItem tmpInteectable = CollectedItems [i].GetComponent<InteractableItem> ();

            if (tmpInteectable != null && tmpInteectable.item.ID == id)
            {
                return CollectedItems [i];
            }
        }

        return null;
    }
    #endregion

    #region -- Do raycast action --

    /// <summary>
    /// Looks for the component on the hit object first, then on its root, matching the raycast
    /// loop's lookup.
    /// </summary>
    void DoActionOnRaycast (RaycastHit hit)
    {
        InteractableItem tmpActable = hit.transform.GetComponent<InteractableItem> ();

        if (tmpActable == null)
        {
            tmpActable = hit.transform.root.GetComponent<InteractableItem> ();
        }

        if (tmpActable != null)
            tmpActable.Interact ();
    }
    #endregion

    #region -- Drop current item --

    /// <summary>
    /// extraForce -1 means a plain drop with force arm.forward times item.force. Any other value
    /// multiplies it and, for throwables only, adds ThrowableOnClown: force 200 with extraForce 3
    /// pushes 600 forward.
    /// </summary>
    public void DropCurrentItem (float extraForce = -1)
    {        
        if (ItemInUse != null)
        {
            GameObject tmpGo = ItemInUse;

            InteractableItem tmpInteractable = tmpGo.GetComponent<InteractableItem> ();

            Rigidbody tmpRigidBody = tmpGo.GetComponent<Rigidbody> ();

            if (tmpInteractable != null && tmpRigidBody != null)
            {
                Item tmpItem = tmpInteractable.item;
                Inventory.instance.Remove (tmpItem, true);
                CollectedItems.Remove (tmpGo);

                //restore on its position
                tmpGo.transform.SetParent (null);
                tmpRigidBody.isKinematic = false;
                tmpRigidBody.useGravity = true;
                // Continuous collision detection keeps a fast released object from passing through
                // thin colliders.
                tmpRigidBody.collisionDetectionMode = CollisionDetectionMode.Continuous;

                Vector3 dropItemForce = arm.forward * tmpInteractable.item.force;

                if (tmpInteractable.item.itemType == ItemType.Throwable)
                {

                    if (extraForce != -1f)
                    {
                        dropItemForce = arm.forward * tmpInteractable.item.force * extraForce;
                        tmpRigidBody.gameObject.AddComponent<ThrowableOnClown>();
                    }
                }

                tmpRigidBody.AddForce (dropItemForce);                

                // Has to run before ItemInUse is cleared, because it reads the held object through
                // the property.
                SetDefaultOrWaterLayer(ItemInUse, 0);
                // Clearing ItemInUse hides the drop and shoot controls and resets itemInHand.
                ItemInUse = null;
            }
            else
            {
                Debug.LogError ("Interactable item or rigidbody on itemInUse is null");
            }
        }
    }

    /// <summary>
    /// Same release as a drop, plus the shoot button is hidden at once and GUIManager records the
    /// throw for this item ID.
    /// </summary>
    public void ShootThrowableItem(float extraForce = -1)
    {
        if (ItemInUse != null)
        {
            GameObject tmpGo = ItemInUse;

            InteractableItem tmpInteractable = tmpGo.GetComponent<InteractableItem>();

            Rigidbody tmpRigidBody = tmpGo.GetComponent<Rigidbody>();

            if (tmpInteractable != null && tmpRigidBody != null)
            {
                guiManager.btnShoot.gameObject.SetActive(false);
                Item tmpItem = tmpInteractable.item;
                Inventory.instance.Remove(tmpItem, true);
                CollectedItems.Remove(tmpGo);

                //restore on its position
                tmpGo.transform.SetParent(null);
                tmpRigidBody.isKinematic = false;
                tmpRigidBody.useGravity = true;
                tmpRigidBody.collisionDetectionMode = CollisionDetectionMode.Continuous;

                Vector3 dropItemForce = arm.forward * tmpInteractable.item.force;

                if (tmpInteractable.item.itemType == ItemType.Throwable)
                {

                    if (extraForce != -1f)
                    {
                        dropItemForce = arm.forward * tmpInteractable.item.force * extraForce;
                        // itemInHand is still set here because ItemInUse is cleared only at the
                        // end; ThrowableOnClown is added only while another throw is allowed.
                        if (guiManager.CanThrowItem(itemInHand.ID))
                        {
                            tmpRigidBody.gameObject.AddComponent<ThrowableOnClown>();
                        }
                    }
                }
                // Recorded after the check above, so the check sees the count from before this
                // throw.
                guiManager.ThrowItem(itemInHand.ID);

                tmpRigidBody.AddForce(dropItemForce);

                SetDefaultOrWaterLayer(ItemInUse, 0);
                ItemInUse = null;
            }
            else
            {
                Debug.LogError("Interactable item or rigidbody on itemInUse is null");
            }
        }
    }

    #endregion

    #region -- Chase game --

    //forced chasing
    public void InChaseRoutineCatch (Sektor currentSectorConn)
    {
        if (currentSectorConn == null)
        {
            currentSectorConn = allSectors.FirstOrDefault(g => g.room == Room.Outside_All);
            clown.currentSektor = currentSectorConn;
        }
        Sektor sektorNow = allSectors.FirstOrDefault(g => g == currentSectorConn);

        Routine[] sektorRoutineNow = sektorNow.allRoutinesForSector;
        Routine oneRoutine = sektorRoutineNow [UnityEngine.Random.Range (0, sektorRoutineNow.Length)];
        int pointPos = 0;

        float tmpLeftPath = 100f;

        for (int a = 0; a < oneRoutine.points.Length; a++)
        {
            float d = Vector3.Distance (clown.transform.position, oneRoutine.points [a].transform.position);

            if (d < tmpLeftPath)
            {
                tmpLeftPath = d;
                pointPos = a;
            }
        }


        if (Vector3.Distance (clown.transform.position, oneRoutine.points [pointPos].transform.position) < 2f)
        {
            List<Sektor> tmpList = new List<Sektor> (allSectors);
            // Removes the first sector with the current room, so the new pick differs in room.
            tmpList.Remove (tmpList.FirstOrDefault (g => g.room == sektorNow.room));
            // Exclusive upper bound again, so any remaining sector can be picked.
            clown.currentSektor = tmpList [UnityEngine.Random.Range (0, tmpList.Count)];
            sektorRoutineNow = clown.currentSektor.allRoutinesForSector;
            oneRoutine = sektorRoutineNow [UnityEngine.Random.Range (0, sektorRoutineNow.Length)];
            clown.currentRoutine = oneRoutine;
            clown.currentPoint = 0;

            clown.SetNextPointToGo ();

        }
        else
        {
            clown.currentRoutine = oneRoutine;
            clown.currentPoint = pointPos;

            clown.SetNextPointToGo ();
        }
    }

    /// <summary>
    /// With no known player room the clown goes to any sector; if it already shares the player's
    /// room it moves to another one; otherwise it heads to the player's room.
    /// </summary>
    public void SetRandomRoutine ()
    {
        if (playerSector == Room.none)
        {
            clown.currentSektor = allSectors [UnityEngine.Random.Range (0, allSectors.Count)];
        }
        else if (playerSector == clown.currentSektor.room)
        {
            List<Sektor> temporaryList = new List<Sektor> (allSectors);

            temporaryList.Remove (temporaryList.FirstOrDefault (g => g.room == clown.currentSektor.room));

            // After one removal the temporary list holds allSectors.Count - 1 entries, so this
            // exclusive bound covers all of them.
            clown.currentSektor = temporaryList [UnityEngine.Random.Range (0, allSectors.Count - 1)];

        }
        else
        {
            clown.currentSektor = allSectors.FirstOrDefault (g => g.room == playerSector);
        }

        // The chosen sector is handed on to pick the routine and starting point.
        InChaseRoutineCatch (clown.currentSektor);
    }
    #endregion

    public void AlertMe(Sektor where, GameObject alerter)
    {
        if(onAlert != null)
        {
            onAlert(where, alerter);
        }
    }

    //it will create reaction from clown
    public void MustComeAlertMe(Sektor where, GameObject alerter)
    {        
        // The room is stored before listeners run, so a routine change they trigger already
        // targets the player.
        playerSector = where.room;

        if (onMustComeAlert != null)
        {
            onMustComeAlert(where, alerter);
        }
    }

    public void AddSector(Sektor oneSektor)
    {
        if (!allSectors.Contains(oneSektor))
        {
            allSectors.Add(oneSektor);
        }
    }

    /// <summary>
    /// Each call schedules its own hide five seconds later; earlier pending hides are not
    /// cancelled.
    /// </summary>
    public void Notification(string message)
    {        
        lblNotification.text = message;
        lblNotification.gameObject.SetActive(true);

        Invoke("HideNotification", 5f);
    }

    void HideNotification()
    {
        lblNotification.gameObject.SetActive(false);
    }

    #region -- CHANGE SCENE --    

    /// <summary>
    /// Every sector flagged as changed and waiting has its state changed, one of those picked at
    /// random is repaired, and the clown gets a new routine.
    /// </summary>
    public void Restart()
    {        
        //change state of sector if it is changed but not repaired
        List<Sektor> tmpList = new List<Sektor>();

        if (CheckStatesAndContinue(ref tmpList))
        {

            Sektor item = tmpList[UnityEngine.Random.Range(0, tmpList.Count)];

            RepairSector(item);
        }

        SetRandomRoutine();
    }

    /// <summary>
    /// Moves the player to the restart spawn, applies outside movement speed and re-enables
    /// movement.
    /// </summary>
    private void ResetPlayer()
    {
        player.transform.position = spawnPositionRestart.position;
        pHelper.ChangeSpeedAboveMust(Enviroment.outside);
        pHelper.controller.m_canMove = true;
    }
    #endregion

    #region -- States &  routine --

    /// <summary>
    /// Appends waiting sectors to the caller's list and calls ChangeState on each of them; returns
    /// false with nothing changed when none are waiting.
    /// </summary>
    bool CheckStatesAndContinue(ref List<Sektor> changableList)
    {     
        for (int i = 0; i < allSectors.Count; i++)
        {          

            if (allSectors[i].sectorChangedAndWaiting)
            {                
                changableList.Add(allSectors[i]);
            }
        }

        if (changableList.Count > 0)
        {
            //change state
            for (int i = 0; i < changableList.Count; i++)
                changableList[i].ChangeState();

            return true;            
        }

        return false;
    }
    #endregion

    #region -- Repair --

    void RepairSector(Sektor repairSector)
    {
        repairSector.RepairSector();
    }
    #endregion

    #region -- Reset time --

    void RestartTimeOfDay()
    {

    }
    #endregion

    public void OnGUI()
    {
    }

    /// <summary>
    /// Sets the layer on the object and its direct children only; deeper descendants keep their
    /// layer.
    /// </summary>
    public void SetDefaultOrWaterLayer(GameObject go, int layer)
    {
        go.layer = layer;
        if (go.transform.childCount > 0)
        {
            for (int i = 0; i < go.transform.childCount; i++)
            {
                go.transform.GetChild(i).gameObject.layer = layer;
            }
        }
    }    

    #region -- Start game over effect and game over coroutine --

    /// <summary>
    /// Restarted by name so only one catch sequence runs at a time.
    /// </summary>
    public void StartGameOverEffect ()
    {
        StopCoroutine ("GameOverCoroutine");
        StartCoroutine ("GameOverCoroutine");
    }

    /// <summary>
    /// One life is spent first. Then the player is turned toward the clown's eyes for five seconds:
    /// the Slerp factor is timer/5, so at 2.5 s it is 0.5 and it reaches 1 at the end. What follows
    /// is either a full reset or return to the main menu as a failure.
    /// </summary>
    IEnumerator GameOverCoroutine ()
    {
        leftLives--;
    
        float enforceBackTimer = 0f;
        float enforceBackTime = 5f;
        
        clown.agent.enabled = false;
        botCanInteract = false;
        pHelper.controller.m_canMove = false;
        Quaternion oldRot = Quaternion.LookRotation(clown.eyes.position - player.transform.position);
        while (enforceBackTimer < enforceBackTime)
        {
            yield return new WaitForEndOfFrame();
            enforceBackTimer += Time.deltaTime;
            player.transform.rotation = Quaternion.Slerp(player.transform.rotation, oldRot, enforceBackTimer/ enforceBackTime);
        }

        if(pHelper.KeyHole_camera != null)
        {
            pHelper.BackToNormalViewRestart();
        }


        // The reset order matters: listeners get the restart event, the screen fades, player and
        // bots reset, and only then do sectors and the clown routine change.
        if (leftLives > 0)
        {   
            RestartGame();
            guiManager.FadeOutOrNotRestart(true);
            ResetPlayer();
            clown.ResetMe();
            dino.ResetMe();
            firstTimeTrigger.gameObject.SetActive(true);
            gameIsRuning = true;
            Restart();

            botCanInteract = true;
        }
        else
        {
            // Marks that the session ended from running out of lives before leaving.
            Constants.FROM_GAME = GameState.fromFiveLives;
            guiManager.BackToMainFail();
        }
    }

    //clown catch player on ground
    //it is same as game over
    public void EndGameGround ()
    {
        // Ground catch spends a life, fades the screen and freezes clown and player at once;
        // EndDealay decides the outcome five seconds later.
        leftLives--;
        GotYouOnPlayer(true);
        clown.agent.enabled = false;
        botCanInteract = false;
        pHelper.controller.m_canMove = false;

        // The death camera animation plays unless the camera's local pitch is above 60 and up to
        // 90 degrees, i.e. already looking steeply down.
        if(!(pHelper.cam.transform.localEulerAngles.x > 60f && pHelper.cam.transform.localEulerAngles.x <= 90))
        {
            pHelper.camGround.SetActive(true);

            pHelper.camGround.GetComponent<Animation>().Play("CamDeath");
        }
        

        StopCoroutine(EndDealay());
        StartCoroutine(EndDealay());
    }

    /// <summary>
    /// Same outcome as the catch coroutine but after a fixed five seconds, and the ground camera is
    /// hidden before resetting.
    /// </summary>
    IEnumerator EndDealay()
    {
        yield return new WaitForSeconds(5f);
        if (leftLives > 0)
        {
            pHelper.camGround.SetActive(false);
            RestartGame();
            guiManager.FadeOutOrNotRestart(true);
            ResetPlayer();
            clown.ResetMe();
            dino.ResetMe();
            firstTimeTrigger.gameObject.SetActive(true);
            gameIsRuning = true;
            Restart();

            botCanInteract = true;
        }
        else
        {
            Constants.FROM_GAME = GameState.fromFiveLives;
            guiManager.BackToMainFail();
        }
    }
    #endregion    

    /// <summary>
    /// Falls back to the first registered sector when no room matches; throws if no sectors are
    /// registered.
    /// </summary>
    public Sektor GetSektorForRoom (Room tmpRoom)
    {
        for (int i = 0; i < allSectors.Count; i++)
        {
            if (allSectors [i].room == tmpRoom)
            {
                return allSectors [i];
            }
        }

        return allSectors [0];
    }

    public void GotYouOnPlayer (bool onOff = true)
    {
        guiManager.FadeOutOrNot (onOff);
    }

    /// <summary>
    /// The muzzle transform is looked up once on the held gun and cached. Each shot activates the
    /// first idle projectile from the pool, then blocks firing and disables the button for one
    /// second; with no idle projectile nothing happens.
    /// </summary>
    public void Shoot ()
    {
        if (gunVrh == null)
        {
            gunVrh = ItemInUse.transform.Find ("gunVrh");
        }
        if (gunVrh != null)
        {

            GameObject ammo = ammoPool.FirstOrDefault (a => a.activeInHierarchy == false);
            if (ammo != null)
            {
                ammo.SetActive (true);
                ammo.GetComponent<BearGunProjectile> ().Fire ();
                canShoot = false;
                Invoke ("CanShoot", 1f);
                guiManager.btnShoot.interactable = canShoot;

            }
        }
    }

    /// <summary>
    /// Builds 15 inactive projectiles under one parent object; if the resource fails to load, none
    /// are added.
    /// </summary>
    public void CreatePool ()
    {
        GameObject parent = new GameObject ();
        parent.name = "BearAmmoPool";
        for (int i = 0; i < 15; i++)
        {
            GameObject ammo = (GameObject)Resources.Load ("Items/BearGunAmmo");
            if (ammo != null)
            {
                ammo = Instantiate (ammo, Vector3.zero, ammo.transform.rotation);
                ammo.SetActive (false);
                ammo.transform.parent = parent.transform;
                ammoPool.Add (ammo);
            }
        }
    }


    [HideInInspector]
    public bool canShoot = true;

    void CanShoot ()
    {
        canShoot = true;
        guiManager.btnShoot.interactable = canShoot;
    }
    

    /// <summary>
    /// After five seconds, an inactive crow is placed on the crow spot of the sector chosen by
    /// GetMostVisitedSector and given that sector's data.
    /// </summary>
    public IEnumerator CrowDelay ()
    {
        yield return new WaitForSeconds (5f);
        if (!crow.gameObject.activeInHierarchy)
        {         
            Sektor mostVisitedSector = GetMostVisitedSector ();
            if(mostVisitedSector.crowSpot != null)
            {
                crow.transform.position = mostVisitedSector.crowSpot.position;
                crow.transform.rotation = mostVisitedSector.crowSpot.rotation;
                crow.SetData (mostVisitedSector);
                crow.gameObject.SetActive (true);
            }
        }
    }

    /// <summary>
    /// Chooses by the difficulty field, among sectors with a crow spot. Ties go to the later
    /// sector, so difficulties 2, 5, 5 pick the third. Negative values never win, and with no spot
    /// at all the first sector is returned and CrowDelay skips it.
    /// </summary>
    Sektor GetMostVisitedSector ()
    {
        Sektor sectorToReturn = allSectors [0];
        float maxDifficulty = 0;
        for (int i = 0; i < allSectors.Count; i++)
        {
            var difficulty = allSectors [i].difficulty;
            if (allSectors [i].crowSpot != null)
            {
                if(difficulty >= maxDifficulty)
                {
                    maxDifficulty = difficulty;
                    sectorToReturn = allSectors [i];
                }
            }
        }
        return sectorToReturn;
    }

    /// <summary>
    /// Reuses the scene object with that name if present; otherwise a new one is instantiated from
    /// Resources.
    /// </summary>
    public GameObject GetItemForCrow ()
    {
        GameObject go = GameObject.Find ("posteri_34");

        if (go == null)
        {
            go = (GameObject)Instantiate (Resources.Load ("Items/posteri_34"), Vector3.zero, Quaternion.identity);
        }

        return go;
    }

    /// <summary>
    /// Clearing gameIsRuning stops the raycast loop before the victory fade starts.
    /// </summary>
    public void Victory ()
    {
        gameIsRuning = false;
        CallGameOverCoroutine ();
    }

    /// <summary>
    /// The name GameOverCorotuine is the victory fade, separate from the catch coroutine
    /// GameOverCoroutine; each is started by its own string.
    /// </summary>
    void CallGameOverCoroutine ()
    {
        StopCoroutine ("GameOverCorotuine");
        StartCoroutine ("GameOverCorotuine");
    }

    /// <summary>
    /// Fades the victory image from transparent to opaque over 2.08 s (alpha 0.5 at 1.04 s), then
    /// shows the message, switches music and hands over to GUIManager.
    /// </summary>
    IEnumerator GameOverCorotuine ()
    {
        float gameOverTimer = 2.08f;
        float gameOverTime = 0f;

        guiManager.imgVictory.gameObject.SetActive (true);
        var img = guiManager.imgVictory;
        var c = img.color;
        c.a = 0f;
        img.color = c;

        while (gameOverTime < gameOverTimer)
        {
            yield return new WaitForEndOfFrame ();
            gameOverTime += Time.deltaTime;
            c.a = Mathf.Lerp(0,1,gameOverTime/gameOverTimer);
            img.color = c;
        }

        guiManager.DisplayMessage ("Congratulation You found Charlie!");
        AudioManager.instance.ChangeBackgroundSound ("WinningScreen");

        guiManager.Victory ();
    }

    /// <summary>
    /// Records the player's room and adjusts movement speed for whether that room is inside or
    /// outside.
    /// </summary>
    public void ChangePlayerSector (Room pSector)
    {        
        this.playerSector = pSector;
        pHelper.ChangeSpeedAbove (GetEnviroment (playerSector));
    }

    public void ChangeEnviromentWindow (Enviroment env)
    {
        pHelper.ChangeSpeedAboveMust (env);
    }

    /// <summary>
    /// Only the three outside rooms and none map to outside; every other value, listed or not,
    /// falls to inside through default.
    /// </summary>
    public Enviroment GetEnviroment (Room eState)
    {
        switch (eState)
        {
            case Room.Outside_Garadge:
            case Room.Outside_OpositeGaradge:
            case Room.Outside_All:
            case Room.none:
                return Enviroment.outside;
            case Room.InnerWindow:
            case Room.Hallway:
            case Room.LivingRoom:
            case Room.LivingRoom_Forniture:
            case Room.Dining1:
            case Room.Dining2:
            case Room.Kitchen:
            case Room.GuestBedroom:
            case Room.GuestBathroom:
            case Room.ClownsBedroom:
            case Room.ClownsLivingRoom:
            case Room.SleepRoomOne:
            case Room.SleepRoomTwo:
            case Room.StudyRoom:
            case Room.DinningRoom:
            default:
                return Enviroment.inside;
        }
    }

    /// <summary>
    /// Also hides the use button while crafting and shows it again afterwards, if the button
    /// exists.
    /// </summary>
    public void InCraft (bool flag)
    {
        inCraft = flag;

        if (GUIManager.instance.btnUse != null)
        {
            GUIManager.instance.btnUse.gameObject.SetActive ((!flag));
        }

    }
}
