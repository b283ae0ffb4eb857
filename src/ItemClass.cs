/*
 * Serializable record of an item's ID, names and description, saved as JSON by Inventory.
 */
using System;

[Serializable]
public class ItemClass
{
    public int ID;
    public string Name;
    public string NameStatic;
    public string Description;

    public ItemClass(int id, string name, string nameStatic, string desc)
    {
        ID = id;
        Name = name;
        NameStatic = nameStatic;
        Description = desc;
    }
}
