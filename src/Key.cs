/*
 * On entering a trigger that has a Lock, prints whether its LockValue matches KeyValue.
 */
using UnityEngine;

public class Key : MonoBehaviour
{
    public int KeyValue;

    void OnTriggerEnter (Collider other)
    {
        if (other.GetComponent<Lock>()) {
            if (other.GetComponent<Lock>().LockValue == KeyValue) {
                print("Unlock");
            } else {
                print("Wrong KEY");
            }
        }
        
    }
}
