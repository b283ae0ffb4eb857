using UnityEngine;

/// <summary>
/// A stop on a routine: how long a bot waits here and which animations it plays on arrival and on
/// leaving; animationNameStart is played on the point's own Animation.
/// </summary>
public class Point : MonoBehaviour
{
    public float duration;
    public ClownAnimState animationNameOnClown;
    public ClownAnimState animationNameOnClownExit;
    public DinoAnim animationNameOnDino;
    public DinoAnim animationNameOnDinoExit;
    public string animationNameStart;

    public void AnimStart ()
    {
        GetComponent<Animation>().Play(animationNameStart);
    }
}
