/*
 * Makes an inventory UI entry clickable and draggable: a click uses its Item, and a drag moves it
 * with the pointer and stores its start parent in static fields that SlotHelper reads on drop.
 * When the drag ends, the entry returns to its start position if no drop reparented it; otherwise
 * it centers in the new parent. If that new parent is named slot, its item ID is also taken off
 * the craft controller's placed list.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class InventorySlot : MonoBehaviour, IPointerClickHandler, IDragHandler, IBeginDragHandler, IEndDragHandler
{
    private Item item;
    /// <summary>
    /// Static, so one drag at a time is tracked across all slots.
    /// </summary>
    public static GameObject currentDragObject;
    public static int ID;
    public Vector3 startPos;
    public int slotIndex = -1;

    public static Transform startParent;
    public static Transform endParent;

    public Transform firstParent;

    private CraftGUI craftGui;

    public Item Item {
        get {
            return item;
        }
        set {
            item = value;
        }
    }

    void OnEnable ()
    {
        if (firstParent == null)
            firstParent = transform.parent;
    }

    public void OnBeginDrag (PointerEventData eventData)
    {
        currentDragObject = gameObject;

        startPos = transform.localPosition;
        startParent = transform.parent;

        // Turning off raycast blocking lets the pointer reach the target underneath, so that
        // target's OnDrop can fire.
        GetComponent<CanvasGroup>().blocksRaycasts = false;
    }

    public void OnDrag (PointerEventData eventData)
    {
        transform.position = eventData.position;
    }

    public void OnPointerClick (PointerEventData eventData)
    {
        item.Use();
    }

    public void OnEndDrag (PointerEventData eventData)
    {
        GetComponent<CanvasGroup>().blocksRaycasts = true;

        if (transform.parent == startParent) {
            transform.localPosition = startPos;
        } else {
            endParent = transform.parent;
            if (endParent.name == "slot") {
                if (craftGui == null) {
                    craftGui = FindObjectOfType<CraftGUI>();
                }

                if (craftGui.craftController.placedItemsList.Contains(this.Item.ID)) {
                    craftGui.craftController.placedItemsList.Remove(this.Item.ID);
                }
            }

            transform.localPosition = Vector3.zero;
        }
    }

}
