/*
 * Pickup that adds ItemName to the inventory when clicked, then destroys itself; PlayAnimation
 * toggles its Highlight state.
 */
using UnityEngine;

public class PickableItem : Interactable
{
    public string ItemName;

    public GameObject PickupSound;
    private Animator animator;
    // Use this for initialization
    void Awake()
    {
        animator = GetComponent<Animator>();
    }

    public override void PlayAnimation(bool Highlight)
    {
        animator.SetBool("Highlight", Highlight);
    }

    public override void Interact()
    {
        Debug.Log("Interacting with pickable item.");
        InventoryController.Instance.AddItemByName(ItemName);

        // The sound is parented to the inventory controller, so it outlives this object's Destroy
        // below.
        Instantiate(PickupSound, InventoryController.Instance.transform);

        Destroy(this.gameObject);
    }

}
