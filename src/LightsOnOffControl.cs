/*
 * Turns the assigned Light object on while an object tagged Player is inside this trigger, and off
 * when it leaves.
 */
using UnityEngine;

public class LightsOnOffControl : MonoBehaviour
{
    public GameObject Light; 
	
    void Start ()
    {
        
    }
    
    void OnTriggerEnter (Collider other)
    {
        if (other.tag == "Player") {
            Light.SetActive(true);
        }

    }
    
    void OnTriggerExit (Collider other)
    {
        if (other.tag == "Player") {
            Light.SetActive(false);
        }

    }
}
