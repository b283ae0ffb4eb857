/// <summary>
/// Item kinds, with None as the zero default of any unset field.
/// </summary>
public enum ItemType
{
    None,
    Throwable,
    Flashlight,
    Gun
}
