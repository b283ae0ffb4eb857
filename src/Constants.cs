/// <summary>
/// Settings and state shared by the whole game.
/// </summary>
public static class Constants
{
    public static GameState FROM_GAME;

    // No main menu scene is part of this build.
    public static bool HAS_MAIN = false;

    public static bool TIME_LIMITATION = false;
}
