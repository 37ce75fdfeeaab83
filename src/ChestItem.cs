/*
 * Chest that fills a shared container panel with the items in itemNames when opened and takes the
 * remaining items back when closed. WorldInteraction's clicks reach Interact, which toggles
 * opened: opening pushes each name through InventoryDatabase into UIEventController and shows the
 * panel. Closing hides the panel, stores the list ClearContainerInventory returns and plays the
 * close sound. Update handles the panel being hidden some other way by running the same close
 * steps while opened is still true.
 */
using System.Collections.Generic;
using UnityEngine;

public class ChestItem : Interactable
{
    private GameObject Chest;
    public List<string> itemNames;
    public string DialogText;
    public RectTransform containerInvetoryPanel;
    public InventoryUI inventoryUI;
    public GameObject inventoryContainer;
    public GameObject openChestSound;
    public GameObject closeChestSound;
    private Animator animator;
    private bool opened;
    // Use this for initialization
    void Awake()
    {

        animator = GetComponent<Animator>();
        opened = false;

    }

    private void Update()
    {
        if (opened && !inventoryContainer.activeInHierarchy)
        {
            animator.SetBool("Open", false);
            opened = false;
            itemNames = UIEventController.ClearContainerInventory();

            inventoryContainer.transform.GetChild(1).gameObject.SetActive(false);
            Instantiate(closeChestSound, this.transform);
        }
    }

    public override void PlayAnimation(bool play)
    {
        animator.SetBool("Play", play);
    }

    public override void Interact()
    {
        opened = !opened;

        if (opened)
        {
            // Opening while the container panel is already shown is undone at once, leaving the
            // animator and the item list untouched.
            if (inventoryContainer.activeInHierarchy)
            {
                opened = false;
                return;
            }

            // Stops the hover animation that PlayAnimation started.
            animator.SetBool("Play", false);

            for (int i = 0; i < itemNames.Count; i++)
            {
                AddItemToContainer(itemNames[i]);
            }

            inventoryUI.ToggleInvetoryContainer(true);
            Instantiate(openChestSound, this.transform);
        }
        else
        {
            inventoryUI.ToggleInvetoryContainer(false);
            itemNames = UIEventController.ClearContainerInventory();
            inventoryContainer.transform.GetChild(1).gameObject.SetActive(false);
            Instantiate(closeChestSound, this.transform);
        }

        animator.SetBool("Open", opened);
    }

    public void AddItemToContainer(string itemName)
    {
        // Unknown names are logged and skipped, so the panel shows only names found in the
        // database.
        Item item = InventoryDatabase.Instance.GetItemByName(itemName);

        if (item != null)
        {
            UIEventController.ItemAddedToContainerInventory(item);
        }
        else
        {
            Debug.Log("Item " + itemName + " was not found");
        }
    }
}
