using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

/// <summary>
/// Every item the game knows, read from Resources/Items.
/// </summary>
public class InventoryDatabase : MonoBehaviour
{
    public static InventoryDatabase Instance { get; set; }
    private string itemsJson;

    void Awake()
    {
        Instance = this;
        itemsJson = Resources.Load<TextAsset>("Items").text;
    }

    /// <summary>
    /// Returns a fresh Item on every call, or null for an unknown name.
    /// </summary>
    public Item GetItemByName(string itemName)
    {
        return JsonConvert.DeserializeObject<List<Item>>(itemsJson).Find(item => item.ItemName == itemName);
    }
}
