/// <summary>
/// Cast to int for the clown animator's AnimState parameter.
/// </summary>
public enum ClownAnimState
{
    none,
    walk,
    run,
    idleWthroughWindow,
    stairsUp,
    stairsDown,
    openDoor,
    brooming,
    grabPlayer,
    stunnedStartFront,
    stunnedStartBack,
    stunnedStartStand,
    stunnedStopFront,
    stunnedStopBack,
    stunnedStopStand
}
