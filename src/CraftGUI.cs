using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The inventory and crafting panel. Its children named "slot" hold the icons of the carried items,
/// those named "craftSlot" the icons placed for crafting.
/// </summary>
public class CraftGUI : MonoBehaviour
{
    public CraftController craftController;
    private List<InventorySlot> icons = new List<InventorySlot>();

    void Start ()
    {
        Inventory.instance.onInventoryChanged += OnInventoryChanged;
    }

    /// <summary>
    /// An added item gets an icon in the first free slot; a removed item's icon goes, and its ID
    /// leaves the crafting list.
    /// </summary>
    void OnInventoryChanged (Item item, bool remove, bool unParent)
    {
        if (!remove) {
            int slotNumber = 0;
            for (int i = 0; i < transform.childCount; i++) {
                Transform slot = transform.GetChild(i);
                if (slot.name != "slot") {
                    continue;
                }
                if (slot.childCount == 0) {
                    slot.GetComponent<SlotHelper>().index = slotNumber;

                    GameObject icon = new GameObject(item.Name, typeof(RectTransform), typeof(CanvasGroup));
                    icon.transform.SetParent(slot, false);
                    InventorySlot invSlot = icon.AddComponent<InventorySlot>();
                    invSlot.Item = item;
                    invSlot.slotIndex = slotNumber;
                    icons.Add(invSlot);
                    return;
                }
                slotNumber++;
            }
        } else {
            InventorySlot invSlot = icons.Find(s => s.Item == item);
            if (invSlot != null) {
                icons.Remove(invSlot);
                Destroy(invSlot.gameObject);
            }
            craftController.placedItemsList.Remove(item.ID);
        }
    }
}
