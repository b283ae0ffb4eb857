/// <summary>
/// One walk of the clown through a sector: the points in the order they are visited.
/// </summary>
[System.Serializable]
public class Routine
{
    public Point[] points;
}
