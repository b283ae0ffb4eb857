/// <summary>
/// The floors the clown walks on; each has its own walking sound.
/// </summary>
public enum Ground
{
    wood,
    tiles,
    grass
}
