/// <summary>
/// The game's two states: inGame and fromFiveLives, with inGame as the zero default.
/// </summary>
public enum GameState
{
    inGame,
    fromFiveLives
}
