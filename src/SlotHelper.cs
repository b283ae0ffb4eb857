/*
 * Drop target that moves dragged InventorySlot entries between inventory slots named slot and
 * craft slots. An item dragged from a slot onto an empty non-slot target is reparented there, its
 * slotIndex is stored, and its ID is added to the craft controller's placed list. An item dragged
 * from a craftSlot onto an empty slot goes back to any non-craftSlot SlotHelper whose index
 * matches its slotIndex.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class SlotHelper : MonoBehaviour, IDropHandler {
    private CraftController craftController;
    private CraftGUI craftGUI;

    /// <summary>
    /// Set to the slotIndex of an item dropped here; the return path compares this with the item's
    /// slotIndex.
    /// </summary>
    public int index = -1;

    void Awake ()
    {
        craftGUI = GetComponentInParent<CraftGUI>();
    }

    public void OnDrop (PointerEventData eventData)
    {
        // Only a target with no children accepts a drop; after reparenting, the dragged entry is
        // child 0, which the code below resizes.
        if (transform.childCount < 1) {
            if (InventorySlot.startParent.name == "slot" && transform.name != "slot") {
                InventorySlot.currentDragObject.transform.SetParent(transform);
                InventorySlot invSlot = InventorySlot.currentDragObject.GetComponent<InventorySlot>();
                index = invSlot.slotIndex;

                if (craftGUI != null) {
                    Item item = InventorySlot.currentDragObject.GetComponent<InventorySlot>().Item;

                    if (item != null && !craftGUI.craftController.placedItemsList.Contains(item.ID)) {
                        craftGUI.craftController.placedItemsList.Add(item.ID);

                        GameObject canvas = transform.GetChild(0).gameObject;
                        canvas.transform.SetSiblingIndex(transform.parent.GetSiblingIndex());
                        RectTransform rt = canvas.GetComponent<RectTransform>();
                        // A zero sizeDelta makes the rect match its anchor area, and a zero
                        // anchoredPosition centers it there.
                        rt.sizeDelta = Vector2.zero;
                        rt.anchoredPosition = Vector2.zero;
                    }
                }
            } else if (InventorySlot.startParent.name == "craftSlot" && transform.name == "slot") {
                SlotHelper[] sl = FindObjectsOfType<SlotHelper>();

                InventorySlot currentInvSlot = eventData.pointerDrag.GetComponent<InventorySlot>();
                
                for (int i = 0; i < sl.Length; i++) {

                    if (sl[i].index == currentInvSlot.slotIndex && sl[i].name != "craftSlot") {
                        // The item goes to the helper whose index matches, which need not be the
                        // target it was dropped on.
                        currentInvSlot.transform.parent = sl[i].transform;
                        
                        GameObject canvas = sl[i].transform.GetChild(0).gameObject;
                        canvas.transform.SetSiblingIndex(transform.parent.GetSiblingIndex());
                        RectTransform rt = canvas.GetComponent<RectTransform>();
                        rt.sizeDelta = Vector2.zero;
                        rt.anchoredPosition = Vector2.zero;
                    }
                }
            }
        }
    }
}
