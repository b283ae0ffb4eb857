using UnityEngine;

/// <summary>
/// Sits on the crow spot of a sector and holds the item that GameManager gives it.
/// </summary>
public class Crow : MonoBehaviour
{
    private Sektor sektor;

    public void SetData (Sektor sector)
    {
        sektor = sector;
        GameObject item = GameManager.instance.GetItemForCrow();
        item.transform.SetParent(transform);
        item.transform.localPosition = Vector3.zero;
    }
}
