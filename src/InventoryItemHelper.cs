/*
 * Attaches an integer item ID to a GameObject.
 */
using UnityEngine;

public class InventoryItemHelper : MonoBehaviour
{
    public int ID;
}
