/// <summary>
/// Five cases; none is first, so an unset field holds none.
/// </summary>
public enum CanGoInFunction
{
    none,
    seePlayer,
    resetInChase,
    stayAndDelay,
    stayAndDelayStreet
}
