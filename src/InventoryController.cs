/*
 * Holds the player's items and the item selected in each list. Selecting an entry stores the item
 * and its button and opens that list's details panel. The use or take button then acts on the
 * stored pair, destroys the entry and hides the panel, so selection must come first.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class InventoryController : MonoBehaviour
{
    public static InventoryController Instance { get; set; }
    public PlayerWeaponController playerWeaponController;
    public PlayerConsumableController playerConsumableController;
    public InventoryUI inventoryUI;
    public GameObject itemDetailsPanel;
    public Text itemDetailsText;
    public GameObject containerDetailsPanel;
    public Text containerDetailsText;
    public List<Item> playerItems = new List<Item>();
    private Item selectedItem;
    private Button selectedItemButton;
    private Item selectedContainerItem;
    private Button selectedContainerItemButton;

    void Awake()
    {
        // Other scripts reach the controller through Instance, which is only set once Awake has
        // run.
        Instance = this;
    }

    public void AddItemByName(string itemName)
    {
        // Each call returns a fresh Item from the database, so equal names give separate objects.
        Item item = InventoryDatabase.Instance.GetItemByName(itemName);
        playerItems.Add(item);
        inventoryUI.ItemAdded(item);
    }

    public void SetItemDetails(Item item, Button selectedButton)
    {
        selectedItem = item;
        // The button is kept so UseItem or TakeItem can destroy its entry once the item is used or
        // taken.
        selectedItemButton = selectedButton;
        ShowDetails(itemDetailsPanel, itemDetailsText, item);
    }

    public void SetContainerItemDetails(Item item, Button selectedButton)
    {
        selectedContainerItem = item;
        selectedContainerItemButton = selectedButton;
        ShowDetails(containerDetailsPanel, containerDetailsText, item);
    }

    void ShowDetails(GameObject panel, Text text, Item item)
    {
        text.text = item.ItemName + "\n" + string.Join("\n", item.Stats.ConvertAll(stat => stat.StatType + " " + stat.BaseValue));
        panel.SetActive(true);
    }

    /// <summary>
    /// The details panel's use button: weapons are equipped, consumables drunk, the rest worn.
    /// </summary>
    public void UseItem()
    {
        if (selectedItem.ItemType == ItemType.Weapon)
        {
            playerWeaponController.EquipWeapon(selectedItem);
        }
        else if (selectedItem.ItemType == ItemType.Consumable)
        {
            playerConsumableController.ConsumeItem(selectedItem);
        }
        else
        {
            playerWeaponController.EquipItem(selectedItem);
        }
        // Remove drops this Item reference from the list. The entry object only disappears when
        // Destroy is carried out at the end of the frame.
        playerItems.Remove(selectedItem);
        Destroy(selectedItemButton.gameObject);
        itemDetailsPanel.SetActive(false);
    }

    /// <summary>
    /// The container details panel's take button.
    /// </summary>
    public void TakeItem()
    {
        // The item is added again by name, so the player gets a fresh Item from the database, not
        // the container's object.
        AddItemByName(selectedContainerItem.ItemName);
        Destroy(selectedContainerItemButton.gameObject);
        containerDetailsPanel.SetActive(false);
    }
}
