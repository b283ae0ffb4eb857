/// <summary>
/// Four cases; none is zero, so a default field reads none.
/// </summary>
public enum ClownSideCollides
{
    none,
    front,
    back,
    booth
}
