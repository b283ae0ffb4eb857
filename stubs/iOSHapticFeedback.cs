// Stands in for the iOS haptic feedback plug-in (a device): no such device here, so it is not
// supported and a trigger does nothing.
public class iOSHapticFeedback
{
    public enum iOSFeedbackType { None, ImpactLight, Warning }

    public static iOSHapticFeedback Instance { get; } = new iOSHapticFeedback();

    public bool IsSupported() => false;

    public void Trigger(iOSFeedbackType feedback) { }
}
