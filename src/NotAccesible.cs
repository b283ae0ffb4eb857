using UnityEngine;

/// <summary>
/// A place the bots cannot reach: while the player is in it the clown waits on mySpot. A jumpDeath
/// place kills the player who enters it.
/// </summary>
public class NotAccesible : MonoBehaviour
{
    public Transform mySpot;
    public bool jumpDeath;

    void OnTriggerEnter (Collider other)
    {
        if (other.tag == "Player" && GameManager.instance.clown != null) {
            BotClown clown = GameManager.instance.clown;
            clown.AddOnStreetNotAccesible(this);
            if (jumpDeath) {
                clown.notAccesibleJump = this;
                clown.GroundDeath();
            }
        }
    }

    void OnTriggerExit (Collider other)
    {
        if (other.tag == "Player" && GameManager.instance.clown != null) {
            GameManager.instance.clown.RemoveOnStreetNotAccesible(this);
        }
    }
}
