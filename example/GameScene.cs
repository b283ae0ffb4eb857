/*
 * Creates the whole playable scene in code on a fresh host scene. RegisterAssets runs first. It
 * creates the item database, item prefabs and the Player, Clown, Dino, Crow and ammo templates,
 * and stores each under a Resources key. Build then lays out markers, UI, managers, sectors,
 * walls, items, the bear, lights and puzzle objects, and wires their component fields. The small
 * helpers Make, Box, MakeItem, MakeItemPrefab, PlaceItem, MakeSektor, MakeCurve and
 * MakeNotAccesible do the repeated creation work. The static fields keep handles to the created
 * objects after Build returns.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityStandardAssets.Characters.FirstPerson;

/// <summary>
/// The host's part: the scene that Unity would load, built in code, and the prefabs and assets it
/// registers with Resources. The smallest scene in which every job of the game can run.
/// The player's room (x -3..3, z -53..-47) is walled in; the hallway routines lie behind it, the
/// street sector north of it, the dino's points to the west and the LittleBear's paths to the east.
/// </summary>
public static class GameScene
{
    /// <summary>
    /// Sector components for the hallway and the street, assigned by MakeSektor inside Build.
    /// </summary>
    public static Sektor Hallway, Street;
    /// <summary>
    /// Handles to the scene objects Build creates. Key here is the door-puzzle key object, not the
    /// inventory Key item held in KeyItem.
    /// </summary>
    public static GameObject Wardrobe, Door, StreetSpot, Cliff, LightTrigger, PorchLight, Key, Lock, WrongLock, Nail, KeyHoleView;
    public static LightParent Lights;
    public static LittleBear Bear;
    public static CraftGUI Craft;
    /// <summary>
    /// Copies of registered item prefabs made by PlaceItem, all lying on the floor of the player's
    /// room.
    /// </summary>
    public static GameObject Flashlight, DollHead, BearGun, KeyItem, Toothbrush;

    /// <summary>
    /// The order of steps matters. Assets are registered before any PlaceItem call loads
    /// "Items/..." by key. GameManager is created before the FirstTimeTrigger, whose Awake writes
    /// into GameManager.instance.
    /// </summary>
    public static void Build()
    {
        // Runs before every object is made, so all of them belong to the new scene.
        Host.NewScene();
        // Must come before PlaceItem at the item step. Otherwise Resources.Load finds no
        // "Items/Flashlight" and the other item prefabs.
        RegisterAssets();

        // Marker objects with no components: only their names and positions carry data. The
        // restart spawn is 1 unit north of the first spawn.
        Make("SpawnPosition", null, new Vector3(0, 1, -50));
        Make("SpawnPositionRestart", null, new Vector3(0, 1, -49));
        Make("spawnDinoPosition", null, new Vector3(-20, 0, -45));
        Make("ClownSpawnPosition", null, new Vector3(7, 0, -65));
        // The five children sit at local x i-2 under a parent at (0, 0.15, -52). For example,
        // spot0 is at world (-2, 0.15, -52) and spot4 at (2, 0.15, -52), all inside the room.
        GameObject itemSpots = Make("SpawnPositionsForItems", null, new Vector3(0, 0.15f, -52));
        for (int i = 0; i < 5; i++)
            Make("spot" + i, itemSpots.transform, new Vector3(i - 2, 0, 0));

        // Gets no Canvas component; here it only serves as the parent of the UI objects.
        GameObject canvas = Make("Canvas");
        // Nests pnlNotification inside pnlHud, which itself sits under the canvas.
        GameObject notification = Make("pnlNotification", Make("pnlHud", canvas.transform).transform);
        Make("lblNotification", notification.transform, active: false).AddComponent<Text>();
        // Placed under the canvas like the UI. tmpIncreaseRoom is set right after AddComponent, so
        // it is already in place when the game starts its frames.
        GameManager gameManager = Make("GameManager", canvas.transform).AddComponent<GameManager>();
        gameManager.tmpIncreaseRoom = Room.One_Hallway;

        // Each GUIManager field gets its own child. Every child except the crosshair starts
        // inactive, so the HUD shows only the crosshair until code switches the others on.
        GUIManager gui = Make("GUI", canvas.transform).AddComponent<GUIManager>();
        gui.btnUse = Make("btnUse", gui.transform, active: false).AddComponent<Button>();
        gui.btnShoot = Make("btnShoot", gui.transform, active: false).AddComponent<Button>();
        gui.btnDrop = Make("btnDrop", gui.transform, active: false).AddComponent<Button>();
        gui.lblThrowCounter = Make("lblThrowCounter", gui.transform, active: false).AddComponent<Text>();
        gui.lblMessage = Make("lblMessage", gui.transform, active: false).AddComponent<Text>();
        gui.forceSlider = Make("forceSlider", gui.transform, active: false).AddComponent<ForceSlider>();
        gui.crosshair = Make("crosshair", gui.transform);
        gui.imgBloodScreen = Make("imgBloodScreen", gui.transform, active: false).AddComponent<Image>();
        gui.imgVictory = Make("imgVictory", gui.transform, active: false).AddComponent<Image>();
        gui.imgFadeRestart = Make("imgFadeRestart", gui.transform, active: false).AddComponent<Image>();
        gui.pnlStunned = Make("pnlStunned", gui.transform, active: false);
        gui.pnlFailed = Make("pnlFailed", gui.transform, active: false);
        gui.pnlVictory = Make("pnlVictory", gui.transform, active: false);

        GameObject audio = Make("AudioManager");
        // Three separate AudioSource components on one object, so the background, effect and
        // telephone sounds can play at the same time without cutting each other off.
        AudioManager audioManager = audio.AddComponent<AudioManager>();
        audioManager.backgroundSource = audio.AddComponent<AudioSource>();
        audioManager.effectSource = audio.AddComponent<AudioSource>();
        audioManager.telephoneSource = audio.AddComponent<AudioSource>();

        GameObject cinematic = Make("Cinematic");
        // The Animation here is what Program checks for a playing "Intro" clip. The
        // CinematicTrigger on the same object plays that clip.
        cinematic.AddComponent<Animation>();
        gameManager.cinematicTrigger = cinematic.AddComponent<CinematicTrigger>();

        // The 2x2x2 trigger spans x -1..1, y 0..2 and z -50.5..-48.5. It therefore contains the
        // spawn point (0, 1, -50).
        GameObject firstTime = Make("FirstTimeTrigger", null, new Vector3(0, 1, -49.5f));
        Box(firstTime, new Vector3(2, 2, 2), true);
        firstTime.AddComponent<FirstTimeTrigger>().message = "Find the way out of the house";

        // The hallway trigger is 20x3x35 around z -57.5, so it covers z -75..-40 and x -10..10,
        // the player's room included. Its two three-point routines lie at x 6..9, z -62..-68.
        Hallway = MakeSektor("Hallway", Room.One_Hallway, new Vector3(0, 1.5f, -57.5f), new Vector3(20, 3, 35), new Vector3(0, 2, -60),
            new[] { new Vector3(6, 0, -62), new Vector3(9, 0, -62), new Vector3(9, 0, -68) },
            new[] { new Vector3(6, 0, -68), new Vector3(6, 0, -62), new Vector3(9, 0, -65) });
        // The hallway's changed look starts hidden as an inactive child of the sector.
        Hallway.changedLook = Make("HallwayChanged", Hallway.transform, active: false);
        // The street trigger covers z -39..-21. Its two routines have two points each at x 6..9, z
        // -33..-36, on the far side of the Door from the hallway routines.
        Street = MakeSektor("Street", Room.Outside_All, new Vector3(0, 1.5f, -30), new Vector3(20, 3, 18), new Vector3(0, 2, -34),
            new[] { new Vector3(6, 0, -36), new Vector3(9, 0, -36) },
            new[] { new Vector3(9, 0, -33), new Vector3(6, 0, -33) });

        GameObject dinoPoints = Make("DinoPoints");
        Vector3[] dinoSpots = { new Vector3(-20, 0, -40), new Vector3(-20, 0, -55), new Vector3(-20, 0, -70), new Vector3(-25, 0, -55) };
        // The array is sized from dinoSpots, so adding a spot to that list adds a point with no
        // other change. Every dino point waits 1 s.
        gameManager.allPoints = new Point[dinoSpots.Length];
        for (int i = 0; i < dinoSpots.Length; i++)
        {
            gameManager.allPoints[i] = Make("dinoPoint" + i, dinoPoints.transform, dinoSpots[i]).AddComponent<Point>();
            gameManager.allPoints[i].duration = 1f;
        }

        // Made inactive so that useSaveTriggerPart is set before the object is switched on and the
        // Inventory starts.
        GameObject inventoryObject = Make("Inventory", active: false);
        inventoryObject.AddComponent<Inventory>().useSaveTriggerPart = true;
        inventoryObject.SetActive(true);
        // The 6x0.5x6 trigger covers the room floor from y 0 to 0.5. Items placed at y 0.1 lie
        // inside it.
        GameObject house = Make("House", null, new Vector3(0, 0.25f, -50));
        Box(house, new Vector3(6, 0.5f, 6), true);
        house.AddComponent<InventoryTrigger>();

        GameObject craft = Make("pnlCraft", canvas.transform);
        Craft = craft.AddComponent<CraftGUI>();
        Craft.craftController = craft.AddComponent<CraftController>();
        // Four children named "slot" and two named "craftSlot". CraftGUI fills only the children
        // named exactly "slot", so the names must not change. rect gives each one a RectTransform.
        foreach (string slot in new[] { "slot", "slot", "slot", "slot", "craftSlot", "craftSlot" })
            Make(slot, craft.transform, rect: true).AddComponent<SlotHelper>();

        // The 80x1x80 floor has its top face at y 0 and spans x -40..40, z -80..0.
        Box(Make("Floor", null, new Vector3(0, -0.5f, -40)), new Vector3(80, 1, 80));
        // Each room wall is 6.4 long and 0.2 thick, centred at ±3.1. Its inner face therefore sits
        // at ±3.0, which closes the 6x6 room.
        Box(Make("WallNorth", null, new Vector3(0, 1.5f, -46.9f)), new Vector3(6.4f, 3, 0.2f));
        Box(Make("WallSouth", null, new Vector3(0, 1.5f, -53.1f)), new Vector3(6.4f, 3, 0.2f));
        Box(Make("WallWest", null, new Vector3(-3.1f, 1.5f, -50)), new Vector3(0.2f, 3, 6.4f));
        Box(Make("WallEast", null, new Vector3(3.1f, 1.5f, -50)), new Vector3(0.2f, 3, 6.4f));
        // WallBear runs along x 14 from z -85 to -55. WallDinoEast runs along x -12 from z -85 to
        // -35, and WallDinoNorth closes x -40..-12 at z -35. The dino points lie within these
        // walls.
        Box(Make("WallBear", null, new Vector3(14, 1.5f, -70)), new Vector3(0.2f, 3, 30));
        Box(Make("WallDinoEast", null, new Vector3(-12, 1.5f, -60)), new Vector3(0.2f, 3, 50));
        Box(Make("WallDinoNorth", null, new Vector3(-26, 1.5f, -35)), new Vector3(28, 3, 0.2f));

        // Each name must equal the nameStatic given to MakeItemPrefab, because PlaceItem loads
        // "Items/" plus that name.
        Flashlight = PlaceItem("Flashlight", new Vector3(1.2f, 0.1f, -50));
        DollHead = PlaceItem("Doll Head", new Vector3(-1.2f, 0.1f, -50));
        BearGun = PlaceItem("Bear gun", new Vector3(0, 0.1f, -51.2f));
        KeyItem = PlaceItem("Key", new Vector3(1, 0.1f, -51));
        Toothbrush = PlaceItem("Toothbrush", new Vector3(-1, 0.1f, -51));

        // Two three-point curves east of WallBear. Each becomes a child of BearPaths, and that
        // object is given to the bear as pathContainer.
        GameObject paths = Make("BearPaths");
        MakeCurve(paths, new Vector3(18, 0, -62), new Vector3(26, 0, -70), new Vector3(18, 0, -78));
        MakeCurve(paths, new Vector3(22, 0, -60), new Vector3(30, 0, -68), new Vector3(24, 0, -80));
        // A root object, so hit.transform.root in BearGunProjectile reaches this object and its
        // LittleBear. The solid box is the target that projectiles hit.
        GameObject bear = Make("LittleBear", null, new Vector3(20, 0.3f, -70));
        Box(bear, new Vector3(0.4f, 0.6f, 0.4f));
        bear.AddComponent<Rigidbody>().isKinematic = true;
        Make("eye", bear.transform, new Vector3(0, 0.2f, 0.25f));
        Make("Model", bear.transform).AddComponent<Animator>();
        Make("link", bear.transform).AddComponent<UnityEngine.AI.NavMeshLink>();
        Bear = bear.AddComponent<LittleBear>();
        Bear.pathContainer = paths.transform;

        // Two lamps, each with a Light and a LightChild marked visible, grouped under one
        // LightParent.
        Lights = Make("Lights").AddComponent<LightParent>();
        for (int i = 0; i < 2; i++)
        {
            GameObject lamp = Make("Lamp" + i, Lights.transform);
            lamp.AddComponent<Light>();
            lamp.AddComponent<LightChild>().visible = true;
        }
        // The porch light starts off. The trigger at the same x and z holds it in
        // LightsOnOffControl.Light.
        PorchLight = Make("PorchLight", null, new Vector3(-6, 3, -25), active: false);
        PorchLight.AddComponent<Light>();
        LightTrigger = Make("LightTrigger", null, new Vector3(-6, 1, -25));
        Box(LightTrigger, new Vector3(2, 2, 2), true);
        LightTrigger.AddComponent<LightsOnOffControl>().Light = PorchLight;

        // No collider is added here; the HidingCamera child and HideMe sit on the wardrobe itself.
        Wardrobe = Make("Wardrobe", null, new Vector3(2.5f, 1, -52.5f));
        Make("HidingCamera", Wardrobe.transform).AddComponent<Camera>();
        Wardrobe.AddComponent<HideMe>();

        // The 4x2x1 trigger spans x 5.5..9.5 at z -41. That is the strip the hallway and street
        // routines (x 6..9) must cross, so the clown meets this Connector on the way between the
        // sectors.
        Door = Make("Door", null, new Vector3(7.5f, 1, -41));
        Box(Door, new Vector3(4, 2, 1), true);
        Door.AddComponent<Connector>().mySektor = Room.Outside_All;

        // The two places differ only in position and jumpDeath, which is false for StreetSpot and
        // true for Cliff.
        StreetSpot = MakeNotAccesible("StreetSpot", new Vector3(0, 1, -15), new Vector3(0, 0, -22), false);
        Cliff = MakeNotAccesible("Cliff", new Vector3(15, 1, -15), new Vector3(15, 0, -22), true);

        // KeyValue 1 equals Lock's LockValue and differs from WrongLock's 2.
        Key = Make("Key", null, new Vector3(-5, 0.5f, -30));
        Box(Key, new Vector3(0.2f, 0.2f, 0.2f), true);
        Key.AddComponent<Key>().KeyValue = 1;
        Lock = Make("Lock", null, new Vector3(-5, 0.5f, -28));
        Box(Lock, new Vector3(0.3f, 0.3f, 0.3f));
        Lock.AddComponent<Lock>().LockValue = 1;
        WrongLock = Make("WrongLock", null, new Vector3(-7, 0.5f, -28));
        Box(WrongLock, new Vector3(0.3f, 0.3f, 0.3f));
        WrongLock.AddComponent<Lock>().LockValue = 2;

        // x -3.5 is just outside the west wall, whose outer face is at -3.2.
        KeyHoleView = Make("KeyHoleView", null, new Vector3(-3.5f, 1.5f, -50));
        KeyHoleView.AddComponent<Camera>();
        KeyHoleView.AddComponent<KeyHoleCameraRotation>();

        // Gravity is off, so the nail stays in place. Its trigger sphere has a 0.05 radius.
        Nail = Make("Nail", null, new Vector3(5, 1.5f, -45));
        Nail.AddComponent<Rigidbody>().useGravity = false;
        SphereCollider nailCollider = Nail.AddComponent<SphereCollider>();
        nailCollider.radius = 0.05f;
        nailCollider.isTrigger = true;
        Nails nails = Nail.AddComponent<Nails>();
        // Read after Make has placed the root object, so startPos is the world point (5, 1.5,
        // -45). endPos is 0.3 further along z, at (5, 1.5, -44.7).
        nails.startPos = Nail.transform.position;
        nails.endPos = nails.startPos + new Vector3(0, 0, 0.3f);
    }

    /// <summary>
    /// The Resources keys made here are the names the rest of the game loads: "itemDatabase",
    /// "Items/&lt;name&gt;", "Player", "Clown", "Dino" and "Crow".
    /// </summary>
    static void RegisterAssets()
    {
        ItemDatabase database = ScriptableObject.CreateInstance<ItemDatabase>();
        // The database is filled before it is registered.
        database.Populate();
        Resources.Register("itemDatabase", database);

        // Each prefab's Resources key comes from the second argument, not the Item's name. The
        // poster, for example, is stored as "Items/posteri_34" while its Item is named "Poster".
        MakeItemPrefab(MakeItem(0, "Key", ItemType.None), "Key");
        MakeItemPrefab(MakeItem(4, "Toothbrush", ItemType.None), "Toothbrush");
        MakeItemPrefab(MakeItem(2, "Doll Head", ItemType.Throwable), "Doll Head");
        GameObject flashlight = MakeItemPrefab(MakeItem(1, "Flashlight", ItemType.Flashlight), "Flashlight");
        GameObject beam = Make("Beam", flashlight.transform);
        // The beam Light starts disabled, so a flashlight begins switched off until LightSwitcher
        // flips it.
        flashlight.AddComponent<Flashlight>().flashLight = beam.AddComponent<Light>();
        flashlight.GetComponent<Flashlight>().flashLight.enabled = false;
        GameObject gun = MakeItemPrefab(MakeItem(11, "Bear gun", ItemType.Gun), "Bear gun");
        // A child 0.15 ahead of the gun.
        Make("gunVrh", gun.transform, new Vector3(0, 0, 0.15f));
        MakeItemPrefab(MakeItem(30, "Poster", ItemType.None), "posteri_34").GetComponent<Rigidbody>().isKinematic = true;
        // Registers the Item asset of the teddy bear prefab under "Items/LittleBear". The prefab
        // GameObject itself is also stored as "Items/Teddy bear".
        Resources.Register("Items/LittleBear", MakeItemPrefab(MakeItem(17, "Teddy bear", ItemType.None), "Teddy bear").GetComponent<InteractableItem>().item);

        GameObject ammo = new GameObject();
        Resources.Register("Items/BearGunAmmo", ammo);
        ammo.AddComponent<BearGunProjectile>();

        GameObject player = new GameObject();
        Resources.Register("Player", player);
        // The "Player" tag is what FirstTimeTrigger checks before it shows its message.
        player.tag = "Player";
        Box(player, new Vector3(0.6f, 1.8f, 0.6f));
        PlayerHelper helper = player.AddComponent<PlayerHelper>();
        helper.controller = player.AddComponent<FirstPersonController>();
        // The camera sits 0.6 above the player's centre. The Hand and the ItemCamera are children
        // of the camera, so they turn with it.
        GameObject camera = Make("Camera", player.transform, new Vector3(0, 0.6f, 0));
        helper.cam = camera.AddComponent<Camera>();
        Make("Hand", camera.transform, new Vector3(0.45f, -0.3f, 0.6f));
        Make("ItemCamera", camera.transform).AddComponent<Camera>();
        // The ground camera starts inactive, with its own Camera and Animation.
        helper.camGround = Make("CamGround", player.transform, active: false);
        helper.camGround.AddComponent<Camera>();
        helper.camGround.AddComponent<Animation>();

        GameObject clown = new GameObject();
        Resources.Register("Clown", clown);
        // The box is 1.8 tall with its centre raised 0.9, so its bottom lies at the transform's
        // origin. The dino uses 1.5 and 0.75 the same way.
        Box(clown, new Vector3(0.6f, 1.8f, 0.6f)).center = new Vector3(0, 0.9f, 0);
        clown.AddComponent<UnityEngine.AI.NavMeshAgent>();
        BotClown botClown = clown.AddComponent<BotClown>();
        botClown.targetPoint = Make("targetPoint", clown.transform);
        GameObject model = Make("Model", clown.transform);
        botClown.anim = model.AddComponent<Animator>();
        // The head sits at 1.6 under the model. AnimatorConnector turns it to face its focus while
        // rotateHead is set.
        model.AddComponent<AnimatorConnector>().head = Make("head", model.transform, new Vector3(0, 1.6f, 0)).transform;
        botClown.eyes = Make("eyes", clown.transform, new Vector3(0, 1.6f, 0.2f)).transform;
        botClown.camForEnd = Make("camForEnd", clown.transform, active: false).AddComponent<Camera>();
        botClown.pendrek = Make("pendrek", clown.transform, active: false);
        botClown.broom = Make("broom", clown.transform, active: false);

        GameObject dino = new GameObject();
        Resources.Register("Dino", dino);
        Box(dino, new Vector3(1, 1.5f, 2)).center = new Vector3(0, 0.75f, 0);
        dino.AddComponent<UnityEngine.AI.NavMeshAgent>();
        BotDino botDino = dino.AddComponent<BotDino>();
        botDino.targetPoint = Make("targetPoint", dino.transform);
        botDino.anim = Make("Model", dino.transform).AddComponent<Animator>();
        botDino.eyes = Make("eyes", dino.transform, new Vector3(0, 1.4f, 0.8f)).transform;
        botDino.camForEnd = Make("camForEnd", dino.transform, active: false).AddComponent<Camera>();

        GameObject crow = new GameObject();
        Resources.Register("Crow", crow);
        crow.AddComponent<Crow>();
    }

    /// <summary>
    /// SetParent with false keeps local values, and localPosition is set afterwards. For a null
    /// parent that position is the world position. active is applied last, once the object is
    /// placed.
    /// </summary>
    static GameObject Make(string name, Transform parent = null, Vector3 position = default, bool active = true, bool rect = false)
    {
        GameObject go = rect ? new GameObject(name, typeof(RectTransform)) : new GameObject(name);
        go.transform.SetParent(parent, false);
        go.transform.localPosition = position;
        go.SetActive(active);
        return go;
    }

    /// <summary>
    /// Returns the collider so that callers can set further fields such as center.
    /// </summary>
    static BoxCollider Box(GameObject go, Vector3 size, bool trigger = false)
    {
        BoxCollider box = go.AddComponent<BoxCollider>();
        box.size = size;
        box.isTrigger = trigger;
        return box;
    }

    static Item MakeItem(int id, string name, ItemType type)
    {
        Item item = ScriptableObject.CreateInstance<Item>();
        item.ID = id;
        item.Name = name;
        // Name is the Item's own field. name is the Unity object name, and both get the same text.
        item.name = name;
        item.itemType = type;
        return item;
    }

    /// <summary>
    /// The prefab gets a solid 0.2 box, a Rigidbody and an InteractableItem that holds the given
    /// Item. It is registered under "Items/" plus nameStatic.
    /// </summary>
    static GameObject MakeItemPrefab(Item item, string nameStatic)
    {
        GameObject go = new GameObject();
        Resources.Register("Items/" + nameStatic, go);
        Box(go, new Vector3(0.2f, 0.2f, 0.2f));
        go.AddComponent<Rigidbody>();
        go.AddComponent<InteractableItem>().item = item;
        return go;
    }

    /// <summary>
    /// The cast assumes the key was registered by MakeItemPrefab, since those are GameObjects.
    /// </summary>
    static GameObject PlaceItem(string nameStatic, Vector3 position) =>
        (GameObject)Object.Instantiate(Resources.Load("Items/" + nameStatic), position, Quaternion.identity);

    /// <summary>
    /// Every inner array of routines becomes one Routine in the same order. The first point of each
    /// routine waits 0 s and every later point waits 1 s. The point objects and crowSpot are root
    /// objects rather than children of the sector.
    /// </summary>
    static Sektor MakeSektor(string name, Room room, Vector3 center, Vector3 size, Vector3 crowSpot, params Vector3[][] routines)
    {
        GameObject go = Make(name, null, center);
        Box(go, size, true);
        Sektor sektor = go.AddComponent<Sektor>();
        sektor.room = room;
        sektor.crowSpot = Make("crowSpot", null, crowSpot).transform;
        sektor.allRoutinesForSector = new Routine[routines.Length];
        for (int r = 0; r < routines.Length; r++)
        {
            sektor.allRoutinesForSector[r] = new Routine { points = new Point[routines[r].Length] };
            for (int p = 0; p < routines[r].Length; p++)
            {
                // The name joins the sector name, the routine index and the point index. For
                // example, routine 1, point 2 of Hallway is named "HallwayPoint12".
                Point point = Make(name + "Point" + r + p).AddComponent<Point>();
                point.transform.position = routines[r][p];
                point.duration = p == 0 ? 0 : 1f;
                sektor.allRoutinesForSector[r].points[p] = point;
            }
        }
        return sektor;
    }

    static void MakeCurve(GameObject paths, params Vector3[] points)
    {
        // The control points become children named "p", in the order given, before BezierCurve is
        // added.
        GameObject curve = Make("Path", paths.transform);
        foreach (Vector3 p in points) Make("p", curve.transform, p);
        curve.AddComponent<BezierCurve>();
    }

    /// <summary>
    /// A 4x4 trigger, 2 high, at the given point. Its mySpot is a separate root object at the spot
    /// position.
    /// </summary>
    static GameObject MakeNotAccesible(string name, Vector3 at, Vector3 spot, bool jumpDeath)
    {
        GameObject go = Make(name, null, at);
        Box(go, new Vector3(4, 2, 4), true);
        NotAccesible place = go.AddComponent<NotAccesible>();
        place.mySpot = Make(name + "Spot", null, spot).transform;
        place.jumpDeath = jumpDeath;
        return go;
    }
}
