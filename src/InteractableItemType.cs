/// <summary>
/// Chooses what Interact does with an item; only Pickup takes any action there.
/// </summary>
public enum InteractableItemType
{
    Pickup,
    Break
}
