/*
 * Trigger volume that tracks which items lie inside the house area: an entering InteractableItem
 * is added to Inventory's house list as its ItemClass, and a leaving one is removed. Both
 * directions act only while canChangeItemsList is true.
 */
using UnityEngine;

public class InventoryTrigger : MonoBehaviour
{
    private Inventory inventory;

    void OnTriggerEnter (Collider other)
    {
        if (inventory == null) {
            inventory = Inventory.instance;
        }
        
        if (inventory.canChangeItemsList) {
            if (other.transform.root.GetComponent<InteractableItem>()) {
                InteractableItem ii = other.transform.root.GetComponent<InteractableItem>();
                if (ii.item != null) {
                    ItemClass ic = inventory.GetItemClassByItemId(ii.item.ID);
                    // Adds only when the ID is known, is not yet listed and the list is below
                    // itemsLength; with itemsLength 4, a fifth item is refused and logged.
                    if (ic != null && !inventory.HasThisItemInList(ic.ID) && inventory.itemsInMyHouse.Count < inventory.itemsLength) {
                        inventory.itemsInMyHouse.Add(ic);
                        inventory.CallInvokeItemsFlag();
                    } else {
                        Debug.LogError("ItemClass is null or item already exists in itemsInMyHouse list (OnTriggerEnter)");
                    }
                }
            }
        }
    }

    void OnTriggerExit (Collider other)
    {
        if (inventory.canChangeItemsList) {
            // Unlike the enter check, this looks at the collider's own transform and not its root.
            if (other.transform.GetComponent<InteractableItem>()) {
                InteractableItem ii = other.transform.GetComponent<InteractableItem>();
                if (ii.item != null) {
                    ItemClass ic = inventory.GetItemClassByItemId(ii.item.ID);
                    if (ic != null && inventory.HasThisItemInList(ic.ID)) {
                        inventory.RemoveItemFromList(ic);
                    } else {
                        Debug.LogError("ItemClass je null ili ne postoji u listi sacuvanih itema (OnTriggerExit)");
                    }
                }
            }
        }
    }
}
