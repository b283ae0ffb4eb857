/*
 * Item asset holding ID, name, held pose and force; Use finds the collected object with this ID
 * and passes it to GameManager.TurnOffAllObjectInHand.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "New item", menuName = "Inventory/Item")]
public class Item : ScriptableObject
{
    public int ID;
    public string Name;
    public GameObject refObject;
    public ItemType itemType;
    public string Description;
    public Vector3 posInHand = Vector3.zero;
    public Vector3 rotInHand = Vector3.zero;
    public float force = 100f;

    public virtual void Use ()
    {
        Debug.LogError("Set " + name + " item as current weapon");
        GameManager.instance.TurnOffAllObjectInHand(GameManager.instance.FindCollectedObjectByID(ID));
    }
}
