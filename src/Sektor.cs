using UnityEngine;

/// <summary>
/// A room of the house: its routines for the clown, its crow spot and its visits. Its trigger volume
/// tells GameManager and the clown where the player is.
/// </summary>
public class Sektor : MonoBehaviour
{
    public Room room;
    public Routine[] allRoutinesForSector;
    public bool sectorChangedAndWaiting;
    public Transform crowSpot;
    public int difficulty;

    // What the room looks like once its waiting change is applied.
    public GameObject changedLook;

    void Awake ()
    {
        GameManager.instance.AddSector(this);
    }

    public void IncreaseDifficulty ()
    {
        difficulty++;
    }

    public void ChangeState ()
    {
        sectorChangedAndWaiting = false;
        if (changedLook != null) {
            changedLook.SetActive(true);
        }
    }

    public void RepairSector ()
    {
        if (changedLook != null) {
            changedLook.SetActive(false);
        }
    }

    public void CallAlarmCome (GameObject alerter)
    {
        GameManager.instance.MustComeAlertMe(this, alerter);
    }

    void OnTriggerEnter (Collider other)
    {
        if (other.tag == "Player") {
            GameManager.instance.ChangePlayerSector(room);
            if (GameManager.instance.clown != null) {
                GameManager.instance.clown.PlayerEnteredSector();
            }
        }
    }
}
