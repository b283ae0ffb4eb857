using UnityEngine;

/// <summary>
/// An item in the world. A Pickup goes into the inventory and the player's hand; a Break (a window)
/// is where the clown breaks through, standing at its break position.
/// </summary>
public class InteractableItem : MonoBehaviour
{
    public Item item;
    public InteractableItemType interactableItemType;
    public bool[] entered = new bool[2];
    public Transform breakPos;

    public Transform GetBreakPos ()
    {
        return breakPos;
    }

    /// <summary>
    /// The item goes on the Water layer (4) in hand, so neither the item ray nor the bots' sight hits
    /// it; a drop puts it back on layer 0.
    /// </summary>
    public void Interact ()
    {
        if (interactableItemType == InteractableItemType.Pickup) {
            if (Inventory.instance.CanAddThisItem() && !Inventory.instance.ItemIsAlreadyInInventory(item)) {
                Inventory.instance.Add(item);
                GameManager.instance.CollectedItems.Add(gameObject);

                transform.SetParent(GameManager.instance.arm);
                transform.localPosition = item.posInHand;
                transform.localEulerAngles = item.rotInHand;
                GetComponent<Rigidbody>().isKinematic = true;
                GameManager.instance.SetDefaultOrWaterLayer(gameObject, 4);

                item.Use();
            }
        }
    }
}
