using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Crafting state: the IDs of the items placed on the craft slots.
/// </summary>
public class CraftController : MonoBehaviour
{
    public List<int> placedItemsList = new List<int>();
}
