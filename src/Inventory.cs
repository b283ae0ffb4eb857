/*
 * Keeps the player's carried items and a separate list of items left in the house, which is saved
 * to PlayerPrefs as JSON. Add and Remove change the carried list and raise onInventoryChanged, and
 * adding an item also takes it off the house list. InventoryTrigger edits the house list only
 * while canChangeItemsList is true, and CallInvokeItemsFlag turns that off for half a second after
 * each change. The house list is saved on quit; CheckItemsInMyHouse reloads it and spawns the
 * saved items at the children of SpawnPositionsForItems.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using Newtonsoft.Json;

public class Inventory : MonoBehaviour
{

    /// <summary>
    /// Set by the first Inventory to wake; any later instance leaves it unchanged.
    /// </summary>
    public static Inventory instance;
    private GUIManager guiManager;

    public delegate void OnInventoryChanged (Item item, bool remove, bool unParent);
    public event OnInventoryChanged onInventoryChanged;

    public ItemDatabase itemDatabase;

    public List<Item> items = new List<Item>();
    /// <summary>
    /// Capacity used by CanAddThisItem, and also by InventoryTrigger as the cap on the house list.
    /// </summary>
    public int itemsLength = 4;

    /// <summary>
    /// Starts false unless set in the inspector, so InventoryTrigger ignores the house list until
    /// CheckItemsInMyHouse or InstanciateItems sets it true.
    /// </summary>
    public bool canChangeItemsList;
    public bool useSaveTriggerPart;

    public List<ItemClass> itemsInMyHouse = new List<ItemClass>();

    /// <summary>
    /// Filled in child order in Awake; saved house item i spawns at point i.
    /// </summary>
    private List<Transform> spawnPositionsForItems = new List<Transform>();

    void Awake ()
    {
        if (instance == null) {
            instance = this;
        }

        if (itemDatabase == null) {
            itemDatabase = (ItemDatabase)Resources.Load("itemDatabase");
        }

        if (useSaveTriggerPart) {
            Transform positionHelper = GameObject.Find("SpawnPositionsForItems").transform;
            if (positionHelper != null) {
                for (int i = 0; i < positionHelper.childCount; i++) {
                    spawnPositionsForItems.Add(positionHelper.GetChild(i));
                }
            }
        }
    }

    void Start ()
    {
        guiManager = GUIManager.instance;
    }

    public void Add (Item item)
    {
        items.Add(item);
        Debug.Log("Dodajem u inventory " + item.name);

        if (onInventoryChanged != null) {
            onInventoryChanged.Invoke(item, false, false);
        }

        // An item picked up from the house leaves the house list, and the half-second lock makes
        // InventoryTrigger ignore events during that time.
        ItemClass ic = GetItemClassByItemId(item.ID);
        if (ic != null) {
            if (HasThisItemInList(ic.ID)) {
                CallInvokeItemsFlag();
                RemoveItemFromList(ic);
            }
        }
    }

    public void Remove (Item item, bool unParent = false)
    {
        // Removing an item that is not held does nothing and raises no event.
        if (items.Contains(item)) {
            items.Remove(item);

            if (onInventoryChanged != null) {
                onInventoryChanged.Invoke(item, true, unParent);
            }
        }
    }

    /// <summary>
    /// With itemsLength 4, a count of 3 still allows one more item and a count of 4 refuses.
    /// </summary>
    public bool CanAddThisItem ()
    {
        if (items.Count < itemsLength)
            return true;

        return false;
    }

    /// <summary>
    /// Compares by ID, so a different Item asset with the same ID counts as already held.
    /// </summary>
    public bool ItemIsAlreadyInInventory (Item item)
    {
        for (int i = 0; i < items.Count; i++) {
            if (items[i].ID == item.ID)
                return true;
        }

        return false;
    }

    public void CheckItemsInMyHouse ()
    {
        if (!useSaveTriggerPart)
            return;

        // A missing key means nothing was saved: list changes are enabled at once and nothing
        // spawns.
        if (PlayerPrefs.HasKey("DroppedItemsInMyHouse")) {
            string str = PlayerPrefs.GetString("DroppedItemsInMyHouse");
            // Replaces the whole current house list with the saved one.
            itemsInMyHouse = JsonConvert.DeserializeObject<List<ItemClass>>(str);

            InstanciateItems();
        } else {
            canChangeItemsList = true;
            Debug.LogError("Nema nista u playerprefsu");
        }
    }

    /// <summary>
    /// Returns the first database entry with this ID, or logs an error and returns null.
    /// </summary>
    public ItemClass GetItemClassByItemId (int id)
    {
        ItemClass ic = null;
        for (int i = 0; i < itemDatabase.allItems.Count; i++) {
            if (itemDatabase.allItems [i].ID == id) {
                ic = itemDatabase.allItems [i];
                return ic;
            }
        }

        Debug.LogError("ItemClass is null");
        return null;
    }

    void OnApplicationQuit ()
    {
        SaveItemsDataToPlayerPrefs();
    }

    public void SaveItemsDataToPlayerPrefs ()
    {
        // An empty list deletes the key instead of saving an empty array, so the next load takes
        // the no-data branch.
        if (itemsInMyHouse.Count != 0) {
            string result = JsonConvert.SerializeObject(itemsInMyHouse);
        
            PlayerPrefs.SetString("DroppedItemsInMyHouse", result);
        } else {
            PlayerPrefs.DeleteKey("DroppedItemsInMyHouse");
        }
    }

    /// <summary>
    /// Items spawn only when there is a spawn point for each saved item; otherwise none spawn, but
    /// list changes are still enabled. Prefabs are loaded by NameStatic under
    /// Resources/Items.
    /// </summary>
    void InstanciateItems ()
    {
        if (itemsInMyHouse.Count <= spawnPositionsForItems.Count) {
            for (int i = 0; i < itemsInMyHouse.Count; i++) {
                string path = "Items/" + itemsInMyHouse[i].NameStatic;
                GameObject obj = (GameObject)Resources.Load(path);
                if (obj != null) {
                    obj = Instantiate(obj, spawnPositionsForItems[i].position, Quaternion.identity);
                }
            }
        } 
        canChangeItemsList = true;
    }

    /// <summary>
    /// InvokeItemsFlag is called by name through Invoke, so renaming it would stop the lock from
    /// ever lifting.
    /// </summary>
    public void CallInvokeItemsFlag ()
    {
        canChangeItemsList = false;
        Invoke("InvokeItemsFlag", 0.5f);
    }

    void InvokeItemsFlag ()
    {
        canChangeItemsList = true;
    }

    /// <summary>
    /// Matches on ID only.
    /// </summary>
    public bool HasThisItemInList (int id)
    {
        for (int i = 0; i < itemsInMyHouse.Count; i++) {
            if (itemsInMyHouse[i].ID == id)
                return true;
        }

        return false;
    }

    /// <summary>
    /// Only the ID of the passed ItemClass is compared.
    /// </summary>
    public void RemoveItemFromList (ItemClass item)
    {
        for (int i = 0; i < itemsInMyHouse.Count; i++) {
            if (itemsInMyHouse[i].ID == item.ID) {
                itemsInMyHouse.Remove(itemsInMyHouse[i]);
            }
        }
    }

    public void RemoveItemFromList (int itemID)
    {
        for (int i = 0; i < itemsInMyHouse.Count; i++) {
            if (itemsInMyHouse[i].ID == itemID) {
                itemsInMyHouse.Remove(itemsInMyHouse[i]);
            }
        }
    }

    public void RemoveItemsFromList ()
    {
        // Walks backward because each Remove shrinks items; every removal raises the event with
        // unParent true.
        for (int i = items.Count - 1; i >= 0; i--)
            Remove(items [i], unParent: true);
        GameManager.instance.CollectedItems.Clear();
        GameManager.instance.ItemInUse = null;
    }
}
