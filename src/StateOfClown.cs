/// <summary>
/// The clown's seven states; inPoint is the zero default of a fresh field.
/// </summary>
public enum StateOfClown
{
    inPoint,
    inMove,
    inChase,
    inDoor,
    inAlarm,
    inChaseDontSee,
    inStunned
}
