/*
 * Holds an Item reference; PickUp has an empty body.
 */
using UnityEngine;

public class ItemPickup : MonoBehaviour
{
    public Item item;
	
    public void PickUp ()
    {
    }
}
