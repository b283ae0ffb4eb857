/*
 * Tests of items and the inventory: facing and picking up items, reach, capacity, dropping,
 * throwing, the bear gun, dragging icons between inventory and craft slots, and the list of items
 * left in the house that is saved in PlayerPrefs. Each test starts with the clown present through
 * StartWithClown, picks items up with the PickUp helper (face, wait 0.3 s, click Use) and then
 * checks the inventory, GameManager and GUI state. Drags run through a local helper that calls the
 * UI handlers in the order Unity would. The house list tests depend on run times around a
 * half-second lock, so their waits must stay in order.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

/// <summary>Items and inventory: what the player does with them, then the rules they rest on.</summary>
public class ItemTests : SceneTest
{
    static Inventory Inventory => Inventory.instance;

    /// <summary>
    /// Returns the icon inside Craft child slot, or null when that slot holds no icon. Children 0
    /// to 3 are the inventory slots; child 4 is a craft slot.
    /// </summary>
    static InventorySlot Icon(int slot) => GameScene.Craft.transform.GetChild(slot).GetComponentInChildren<InventorySlot>();

    [Fact]
    public void FacingAnItemShowsItsNameAndUsePicksItUp()
    {
        StartWithClown();
        Face(GameScene.Flashlight);
        // 0.3 s gives the item ray time to find the target before the label and the Use button are
        // checked.
        Host.Run(0.3f);

        Assert.Equal("Flashlight", Gui.lblMessage.text);
        Assert.True(Gui.btnUse.gameObject.activeSelf);

        // Turned to the empty sky, the ray hits nothing: the Use button goes and E takes nothing.
        Game.myCamera.transform.rotation = Quaternion.LookRotation(Vector3.up);
        Host.Run(0.3f);
        Assert.False(Gui.btnUse.gameObject.activeSelf);
        Host.PressKey(KeyCode.E);
        Host.Frame();
        Assert.Null(Game.ItemInUse);

        PickUp(GameScene.Flashlight);

        Assert.Equal("Flashlight", Inventory.items.Single().Name);
        Assert.Same(GameScene.Flashlight, Game.ItemInUse);
        Assert.Same(Game.arm, GameScene.Flashlight.transform.parent);
        // The flashlight's item ID is 1; the tests below rely on the same IDs (key 0, doll head 2,
        // toothbrush 4).
        Assert.Equal(1, Icon(0).Item.ID);
        NoExceptions();
    }

    [Fact]
    public void UseWithKeyEOnlyWithinReach()
    {
        StartWithClown();
        Face(GameScene.BearGun);
        Host.Run(0.3f);
        // From z -48.2 the gun is not taken with E, while from z -50 the key is. The test relies
        // on where the scene places these items relative to the two spots.
        PlacePlayer(new Vector3(0, 1, -48.2f));
        Face(GameScene.BearGun);
        Host.Run(0.3f);
        Host.PressKey(KeyCode.E);
        Host.Frame();
        Assert.Null(Game.ItemInUse);

        PlacePlayer(new Vector3(0, 1, -50));
        Face(GameScene.KeyItem);
        Host.Run(0.3f);
        Host.PressKey(KeyCode.E);
        Host.Frame();

        Assert.Same(GameScene.KeyItem, Game.ItemInUse);
    }

    [Fact]
    public void InventoryTakesFourItemsOnceEachAndNothingFromThreeMetres()
    {
        StartWithClown();
        // Standing 1.5 m to the side of the usual spot, the flashlight is out of reach, so the Use
        // button stays hidden.
        PlacePlayer(new Vector3(-1.5f, 1, -50));
        Face(GameScene.Flashlight);
        Host.Run(0.3f);
        Assert.False(Gui.btnUse.gameObject.activeSelf);

        PlacePlayer(new Vector3(0, 1, -50));
        // Five items are offered but only four fit; the toothbrush is refused and stays without a
        // parent.
        foreach (GameObject item in new[] { GameScene.Flashlight, GameScene.DollHead, GameScene.BearGun, GameScene.KeyItem, GameScene.Toothbrush })
            PickUp(item);

        Assert.Equal(new[] { "Flashlight", "Doll Head", "Bear gun", "Key" }, Inventory.items.Select(i => i.Name));
        Assert.Null(GameScene.Toothbrush.transform.parent);

        // Interacting again with an item already held does not add a second entry.
        GameScene.Flashlight.GetComponent<InteractableItem>().Interact();
        Assert.Equal(4, Inventory.items.Count);
    }

    [Fact]
    public void FlashlightLightsUntilAThrowableIsTakenOrItIsDropped()
    {
        StartWithClown();
        Light beam = GameScene.Flashlight.GetComponent<Flashlight>().flashLight;
        PickUp(GameScene.Flashlight);
        Assert.True(beam.enabled);

        // Taking a throwable switches the flashlight beam off and shows the Shoot button with a
        // count of 3 throws.
        PickUp(GameScene.DollHead);
        Assert.False(beam.enabled);
        Assert.True(Gui.btnShoot.gameObject.activeSelf);
        Assert.Equal("3", Gui.lblThrowCounter.text);

        // Clicking the first icon selects the flashlight again and the beam comes back; dropping
        // it switches the beam off.
        Icon(0).OnPointerClick(new PointerEventData());
        Assert.True(beam.enabled);
        Click(Gui.btnDrop);
        Assert.False(beam.enabled);
    }

    [Fact]
    public void GunShowsTheShootButton()
    {
        StartWithClown();
        PickUp(GameScene.BearGun);

        Assert.True(Gui.btnShoot.gameObject.activeSelf);
        // The gun shows Shoot but no throw counter, unlike a throwable.
        Assert.False(Gui.lblThrowCounter.gameObject.activeSelf);
    }

    [Fact]
    public void DropWithGLetsTheItemFallOnLayerZero()
    {
        StartWithClown();
        PickUp(GameScene.KeyItem);
        // A held item is on layer 4; after a drop it returns to layer 0, is unparented and falls
        // more than 0.5 m within 1 s.
        Assert.Equal(4, GameScene.KeyItem.layer);
        float inHand = GameScene.KeyItem.transform.position.y;

        Host.PressKey(KeyCode.G);
        Host.Frame();

        Assert.Empty(Inventory.items);
        Assert.Empty(Game.CollectedItems);
        Assert.Null(Game.ItemInUse);
        Assert.Null(GameScene.KeyItem.transform.parent);
        Assert.Equal(0, GameScene.KeyItem.layer);
        Assert.False(Gui.btnDrop.gameObject.activeSelf);
        Host.Run(1f);
        Assert.True(GameScene.KeyItem.transform.position.y < inHand - 0.5f);
    }

    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void ThrownItemStunsTheClownForThirtySeconds(bool waitsOnRoutinePoint)
    {
        BotClown clown = StartWithClown();
        PickUp(GameScene.DollHead);
        // With its agent off, the clown stays at x 0.45, z -48 facing +z. The player at z -52
        // looks +z, so the throw hits the clown's back.
        clown.agent.enabled = false;
        clown.transform.position = new Vector3(0.45f, 0, -48);
        clown.transform.rotation = Quaternion.identity;
        PlacePlayer(new Vector3(0, 1, -52));
        Game.myCamera.transform.rotation = Quaternion.identity;
        if (waitsOnRoutinePoint)
            clown.EnteredPoint(1);

        Click(Gui.btnShoot);
        // The throw count drops from 3 to 2 and the doll head leaves the hand at once.
        Assert.Equal("2", Gui.lblThrowCounter.text);
        Assert.Null(GameScene.DollHead.transform.parent);
        Host.Run(0.5f);

        Assert.Equal(StateOfClown.inStunned, clown.clownLogicState);
        Assert.Equal(ClownSideCollides.back, clown.SideCollides);
        Assert.True(Gui.pnlStunned.activeSelf);
        // The clown is still stunned at 29.5 s after the throw and chasing at 32 s, so the stun
        // ends near 30 s.
        Host.Run(29f);
        Assert.Equal(StateOfClown.inStunned, clown.clownLogicState);
        Host.Run(2.5f);
        Assert.Equal(StateOfClown.inChaseDontSee, clown.clownLogicState);
        NoExceptions();
    }

    [Fact]
    public void GunShootsOnceASecondAndKillsTheLittleBear()
    {
        StartWithClown();
        PickUp(GameScene.BearGun);
        Transform bear = GameScene.Bear.transform;
        PlacePlayer(bear.position + new Vector3(0, 0.7f, -3));
        Transform tip = GameScene.BearGun.transform.Find("gunVrh");
        // Each pass aims from the tip's current position.
        for (int i = 0; i < 3; i++)
            Game.myCamera.transform.rotation = Quaternion.LookRotation(bear.position - tip.position);

        // Two Q presses one frame apart create only one projectile, because shooting is limited to
        // once a second.
        Host.PressKey(KeyCode.Q);
        Host.Frame();
        Host.PressKey(KeyCode.Q);
        Host.Frame();
        Assert.Single(Object.FindObjectsOfType<BearGunProjectile>());
        Host.Run(0.5f);

        Assert.True(bear.GetComponentInChildren<Animator>().GetBool("Die"));
        // 3 s after the Die flag is set, the LittleBear script is gone and the bear has become a
        // pickable Teddy bear. Shooting is allowed again by then.
        Host.Run(3f);
        Assert.Null(bear.GetComponent<LittleBear>());
        Assert.Equal("Teddy bear", bear.GetComponent<InteractableItem>().item.Name);
        Assert.True(Game.canShoot);
    }

    [Fact]
    public void IconsDragToTheCraftSlotAndBack()
    {
        StartWithClown();
        PickUp(GameScene.Flashlight);
        PickUp(GameScene.KeyItem);
        InventorySlot icon = Icon(0);
        Transform craftSlot = GameScene.Craft.transform.GetChild(4);
        // The same event data serves every step of the drag; pointerDrag names the dragged icon.
        var drag = new PointerEventData { pointerDrag = icon.gameObject, position = new Vector2(10, 10) };

        Drag(icon, drag, craftSlot);
        Assert.Same(craftSlot, icon.transform.parent);
        // The craft controller records the flashlight's ID 1 once the icon sits in the craft slot.
        Assert.Equal(new[] { 1 }, GameScene.Craft.craftController.placedItemsList);

        Drag(icon, drag, GameScene.Craft.transform.GetChild(2));
        // Dropped on inventory slot 2, the icon lands in slot 0, which its move to the craft slot
        // had left free, and the craft list empties.
        Assert.Same(GameScene.Craft.transform.GetChild(0), icon.transform.parent);
        Assert.Empty(GameScene.Craft.craftController.placedItemsList);

        icon.OnPointerClick(drag);
        Assert.Same(GameScene.Flashlight, Game.ItemInUse);
    }

    [Fact]
    public void IconDroppedOnAFullSlotOrNowhereSnapsBack()
    {
        StartWithClown();
        PickUp(GameScene.Flashlight);
        PickUp(GameScene.KeyItem);
        InventorySlot icon = Icon(0);
        Vector3 start = icon.transform.localPosition;
        var drag = new PointerEventData { pointerDrag = icon.gameObject, position = new Vector2(300, 200) };

        // Slot 1 holds the key icon, so the drop is refused and the icon returns to its starting
        // local position.
        Drag(icon, drag, GameScene.Craft.transform.GetChild(1));
        Assert.Same(GameScene.Craft.transform.GetChild(0), icon.transform.parent);
        Assert.Equal(start, icon.transform.localPosition);

        // With no target, no OnDrop runs, and ending the drag alone puts the icon back.
        Drag(icon, drag, null);
        Assert.Same(GameScene.Craft.transform.GetChild(0), icon.transform.parent);
        Assert.Equal(start, icon.transform.localPosition);
        Assert.True(icon.GetComponent<CanvasGroup>().blocksRaycasts);
    }

    /// <summary>
    /// Calls the handlers in UI order: begin, drag, drop on the target slot, end. While dragging,
    /// the icon must stop blocking raycasts so the slot beneath can receive the drop; OnEndDrag
    /// turns blocking back on.
    /// </summary>
    static void Drag(InventorySlot icon, PointerEventData drag, Transform onto)
    {
        icon.OnBeginDrag(drag);
        Assert.False(icon.GetComponent<CanvasGroup>().blocksRaycasts);
        icon.OnDrag(drag);
        onto?.GetComponent<SlotHelper>().OnDrop(drag);
        icon.OnEndDrag(drag);
    }

    [Fact]
    public void ItemsLeftInTheHouseAreSavedAndComeBackNextGame()
    {
        StartWithClown();
        PickUp(GameScene.DollHead);
        Host.PressKey(KeyCode.G);
        Host.Run(1f);
        // After 1 s the dropped doll head (ID 2) is in the list of items left in the house.
        Assert.Equal(new[] { 2 }, Inventory.itemsInMyHouse.Select(i => i.ID));

        // Quitting writes that list to DroppedItemsInMyHouse.
        Host.Quit();
        Assert.Contains("Doll Head", PlayerPrefs.GetString("DroppedItemsInMyHouse"));

        StartGame(keepPrefs: true);
        // On the next game each saved item reappears within 0.3 m of a child of
        // SpawnPositionsForItems.
        Host.Run(5.1f);
        Vector3 spot = GameObject.Find("SpawnPositionsForItems").transform.GetChild(0).position;
        Assert.Contains(Object.FindObjectsOfType<InteractableItem>(), i => i.item.ID == 2 && Vector3.Distance(i.transform.position, spot) < 0.3f);

        // As many saved items as spawn points: each still comes back on its own point.
        Inventory.itemsInMyHouse = new[] { 0, 1, 2, 4, 11 }.Select(Inventory.GetItemClassByItemId).ToList();
        Host.Quit();
        StartGame(keepPrefs: true);
        Host.Run(5.1f);
        Transform points = GameObject.Find("SpawnPositionsForItems").transform;
        // Every spawn point must hold some item, so none is used twice.
        for (int p = 0; p < points.childCount; p++)
            Assert.Contains(Object.FindObjectsOfType<InteractableItem>(), i => Vector3.Distance(i.transform.position, points.GetChild(p).position) < 0.3f);
        NoExceptions();
    }

    [Fact]
    public void HouseListIsLockedHalfASecondAndForgetsItemsThatLeave()
    {
        StartWithClown();
        // Both items are raised at once, yet after 0.8 s only the key (ID 0) is listed. The test
        // name links this to a half-second lock after each change.
        Lift(GameScene.KeyItem, 1f);
        Lift(GameScene.Toothbrush, 1.2f);
        Host.Run(0.8f);
        Assert.Equal(new[] { 0 }, Inventory.itemsInMyHouse.Select(i => i.ID));

        // Raised again once the lock has passed, the toothbrush (ID 4) is added after the key.
        Lift(GameScene.Toothbrush, 1f);
        Host.Run(0.8f);
        Assert.Equal(new[] { 0, 4 }, Inventory.itemsInMyHouse.Select(i => i.ID));

        // Picking the key up removes it from the house list.
        PickUp(GameScene.KeyItem);
        Assert.Equal(new[] { 4 }, Inventory.itemsInMyHouse.Select(i => i.ID));
        Inventory.SaveItemsDataToPlayerPrefs();
        Assert.True(PlayerPrefs.HasKey("DroppedItemsInMyHouse"));

        // 0.6 s passes the lock set by the pickup. Raised 3 m, the toothbrush leaves, and the list
        // forgets it within one frame.
        Host.Run(0.6f);
        Lift(GameScene.Toothbrush, 3f);
        Host.Frame();
        Assert.Empty(Inventory.itemsInMyHouse);
        // Saving an empty list deletes the PlayerPrefs key instead of storing an empty value.
        Inventory.SaveItemsDataToPlayerPrefs();
        Assert.False(PlayerPrefs.HasKey("DroppedItemsInMyHouse"));
    }

    /// <summary>
    /// Moves only the position; the frames that follow decide how the scene reacts.
    /// </summary>
    static void Lift(GameObject item, float height) => item.transform.position += Vector3.up * height;

    [Fact]
    public void DatabaseGivesTheFirstMatchOrNull()
    {
        StartWithClown();
        // Populate fills the database before any lookup.
        Inventory.itemDatabase.Populate();

        Assert.Equal("Doll Head", Inventory.GetItemClassByItemId(2).Name);
        // Lookups return the first match by reference, and an ID with no item, such as 3, gives
        // null.
        Assert.Same(Inventory.itemDatabase.allItems[0], Inventory.GetItemClassByItemId(0));
        Assert.Null(Inventory.GetItemClassByItemId(3));
    }

    [Fact]
    public void RemoveItemsFromListEmptiesTheInventory()
    {
        StartWithClown();
        PickUp(GameScene.Flashlight);
        PickUp(GameScene.KeyItem);

        // Held items go back into the world unparented, active, non-kinematic and on layer 0. The
        // inventory, the collected list, the item in use and the icons are all cleared.
        Inventory.RemoveItemsFromList();
        foreach (GameObject item in new[] { GameScene.Flashlight, GameScene.KeyItem })
        {
            Assert.Null(item.transform.parent);
            Assert.True(item.activeSelf);
            Assert.False(item.GetComponent<Rigidbody>().isKinematic);
            Assert.Equal(0, item.layer);
        }

        Assert.Empty(Inventory.items);
        Assert.Empty(Game.CollectedItems);
        Assert.Null(Game.ItemInUse);
        Assert.Null(Icon(0));
        Assert.Null(Icon(1));
    }

    [Fact]
    public void CraftModeHidesTheUseButton()
    {
        StartWithClown();
        // Craft mode hides the Use button, and leaving it shows the button again.
        Game.InCraft(true);
        Assert.False(Gui.btnUse.gameObject.activeSelf);
        Game.InCraft(false);
        Assert.True(Gui.btnUse.gameObject.activeSelf);
    }
}
