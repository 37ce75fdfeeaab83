/*
 * Builds one entry per item in the inventory and container lists by cloning the entry prefab. The
 * container list is filled and emptied through UIEventController events, which are hooked in Start
 * and unhooked in OnDestroy.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The inventory and container lists, one UIInventoryItem entry per item.
/// </summary>
public class InventoryUI : MonoBehaviour
{
    public Transform inventoryList;
    public Transform containerList;
    public GameObject inventoryContainer;
    public GameObject itemEntry;

    void Start()
    {
        // Subscribing in Start means container events raised before this behaviour starts reach no
        // handler.
        UIEventController.OnItemAddedToContainerInventory += ContainerItemAdded;
        UIEventController.OnClearContainerInventory += ClearContainer;
    }

    void OnDestroy()
    {
        UIEventController.OnItemAddedToContainerInventory -= ContainerItemAdded;
        UIEventController.OnClearContainerInventory -= ClearContainer;
    }

    public void ItemAdded(Item item)
    {
        Instantiate(itemEntry, inventoryList).GetComponent<UIInventoryItem>().SetItem(item);
    }

    void ContainerItemAdded(Item item)
    {
        Instantiate(itemEntry, containerList).GetComponent<UIInventoryItem>().SetItem(item);
    }

    /// <summary>
    /// ClearContainer returns the names in list order. Destroy takes effect at the end of the
    /// frame, so the loop can run over every child while destroying them.
    /// </summary>
    List<string> ClearContainer()
    {
        List<string> itemNames = new List<string>();
        foreach (Transform entry in containerList)
        {
            itemNames.Add(entry.GetComponent<UIInventoryItem>().item.ItemName);
            Destroy(entry.gameObject);
        }
        return itemNames;
    }

    public void ToggleInvetoryContainer(bool show)
    {
        // Showing or hiding the container also affects its lists and details panel, since their
        // activeInHierarchy follows it.
        inventoryContainer.SetActive(show);
    }
}
