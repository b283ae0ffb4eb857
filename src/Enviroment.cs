/// <summary>
/// Two cases; inside is zero, so an unset field reads inside.
/// </summary>
public enum Enviroment
{
    inside,
    outside
}
