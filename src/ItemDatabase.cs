/*
 * Asset listing every ItemClass that Inventory searches by ID; Populate appends a fixed set of
 * entries.
 */
using UnityEngine;
using System.Collections.Generic;

public class ItemDatabase : ScriptableObject
{
    [SerializeField]
    public List<ItemClass> allItems = new List<ItemClass>();

    /// <summary>
    /// Appends without clearing, so a second call duplicates every entry, and lookups by ID return
    /// the first copy.
    /// </summary>
    public void Populate ()
    {
        // IDs run from 0 to 20 with no entry for 3, so GetItemClassByItemId(3) logs an error and
        // returns null.
        ItemClass ic = new ItemClass(0, "Key", "Key", "Key description");
        allItems.Add(ic);
        // InstanciateItems loads prefabs from Resources/Items by NameStatic, the third argument,
        // so that value, not Name, has to match the prefab file name.
        ic = new ItemClass(1, "Flashlight", "Flashlight", "Flashlight description");
        allItems.Add(ic);
        ic = new ItemClass(2, "Doll Head", "Doll Head", "Doll Head description");
        allItems.Add(ic);
        ic = new ItemClass(4, "Toothbrush", "Toothbrush", "Toothbrush description");
        allItems.Add(ic);
        ic = new ItemClass(5, "Brush key", "Brush key", "Brush key description");
        allItems.Add(ic);
        ic = new ItemClass(6, "Wire", "Wire", "Wire description");
        allItems.Add(ic);
        ic = new ItemClass(7, "Front door key", "Front door key", "Front door key description");
        allItems.Add(ic);
        ic = new ItemClass(8, "Kitchen key", "Kitchen key", "Kitchen key description");
        allItems.Add(ic);
        ic = new ItemClass(9, "Terrace key", "Terrace key", "Terrace key description");
        allItems.Add(ic);
        ic = new ItemClass(10, "Second floor key", "Second floor key", "Second floor key description");
        allItems.Add(ic);
        ic = new ItemClass(11, "Bear gun", "Bear gun", "Bear gun description");
        allItems.Add(ic);
        ic = new ItemClass(12, "Bear poison", "Bear poison", "Bear poison description");
        allItems.Add(ic);
        ic = new ItemClass(13, "Bushel", "Bushel", "Bushel description");
        allItems.Add(ic);
        ic = new ItemClass(14, "Hamer", "Hamer", "Hamer description");
        allItems.Add(ic);
        ic = new ItemClass(15, "Bear sleep sun", "Bear sleep gun", "Bear sleep gun description");
        allItems.Add(ic);
        ic = new ItemClass(16, "Tnt", "Tnt", "Tnt description");
        allItems.Add(ic);
        ic = new ItemClass(17, "Teddy bear", "Teddy bear", "Teddy bear description");
        allItems.Add(ic);
        ic = new ItemClass(18, "Matches", "Matches", "Matches description");
        allItems.Add(ic);
        ic = new ItemClass(19, "Cookie", "Cookie", "Cookie description");
        allItems.Add(ic);
        ic = new ItemClass(20, "Basemant key", "Basemant key", "Basemant key description");
        allItems.Add(ic);
    }
}
