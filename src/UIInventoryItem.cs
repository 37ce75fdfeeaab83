/*
 * Inventory list entry that shows an item's name and an icon loaded from Resources/Icons by its
 * slug. Its clicks pass the item and this entry's Button to the inventory or container detail
 * view.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIInventoryItem : MonoBehaviour
{

	public Item item;
	public Text itemText;
	public Image itemIcon;

	public void SetItem(Item item) {
		this.item = item;
		SetupItemValues();
	}

	void SetupItemValues() {
		itemText.text = item.ItemName;
		itemIcon.sprite = Resources.Load<Sprite>("Icons/" + item.ObjectSlug);
	}

	public void OnSelectItemButton() {
		InventoryController.Instance.SetItemDetails(item, gameObject.GetComponent<Button>());
	}

	public void ContainerOnSelectItemButton() {
		InventoryController.Instance.SetContainerItemDetails(item, gameObject.GetComponent<Button>());
	}
}
