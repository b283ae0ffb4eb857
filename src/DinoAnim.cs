/// <summary>
/// Cast to int for the dino animator's AnimState parameter.
/// </summary>
public enum DinoAnim
{
    none,
    idle,
    walk,
    run,
    roar,
    bitte
}
