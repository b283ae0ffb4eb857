using UnityEngine;

/// <summary>
/// Sits on the clown's animator object; while rotateHead is set the head turns to the focus, the
/// player until ChangeFokus names another.
/// </summary>
public class AnimatorConnector : MonoBehaviour
{
    public bool rotateHead;
    public Transform head;
    private Transform fokus;

    void Start ()
    {
        if (fokus == null) {
            fokus = GameManager.instance.player.transform;
        }
    }

    public void ChangeFokus (Transform t)
    {
        fokus = t;
    }

    void Update ()
    {
        if (rotateHead) {
            head.LookAt(fokus);
        }
    }
}
