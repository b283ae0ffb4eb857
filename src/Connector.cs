using UnityEngine;

/// <summary>
/// A door between rooms: the clown stops to open it on entering and is in mySektor on leaving.
/// </summary>
public class Connector : MonoBehaviour
{
    public Room mySektor;

    void OnTriggerEnter (Collider other)
    {
        BotClown clown = other.GetComponent<BotClown>();
        if (clown != null) {
            clown.StopAndOpenDoor(this);
        }
    }

    void OnTriggerExit (Collider other)
    {
        BotClown clown = other.GetComponent<BotClown>();
        if (clown != null) {
            clown.ExitConnector(this);
        }
    }
}
