using UnityEngine;

/// <summary>
/// Shows its message the first time the player enters it in a life; GameManager switches it on again
/// after a restart.
/// </summary>
public class FirstTimeTrigger : MonoBehaviour
{
    public string message;

    void Awake ()
    {
        GameManager.instance.firstTimeTrigger = this;
    }

    void OnTriggerEnter (Collider other)
    {
        if (other.tag == "Player") {
            GameManager.instance.Notification(message);
            gameObject.SetActive(false);
        }
    }
}
