// This controller binds the player data to the icons and weapons.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class PlayerWeaponController : MonoBehaviour
{

    public Image ingameWeaponIcon;
    /// <summary>
    /// The spawned weapon parented to player_hand; a non-null value makes EquipWeapon unequip
    /// first.
    /// </summary>
    public GameObject Equipped_weapon { get; set; }
    /// <summary>
    /// Item data for that weapon, used to return it to inventory and to remove its bonus.
    /// </summary>
    private Item currentlyEquippedWeapon;
    private IWeapon IWeaponBeingUsed; // use this for everything like damange calc etc...
    public GameObject player_hand;
    public Player player;
    private CharacterStats character_stats;
    /// <summary>
    /// Non-weapon items equipped through EquipItem; UnequipItem removes them by index.
    /// </summary>
    public List<Item> equippedItems = new List<Item>();
    public GameObject equipSound;
    public CharacterPanelUI characterPanel;

    // Use this for initialization
    void Start()
    {
        characterPanel.CallStart();
        // character_stats comes from the Player on this same GameObject, so both components must
        // share it.
        character_stats = GetComponent<Player>().characterStats;
    }

    public void EquipWeapon(Item item_to_equip)
    {

        // Swapping weapons returns the old one to inventory and removes its stat bonus before the
        // new one is built.
        if (Equipped_weapon != null)
        {
            UnequipWeapon();
        }

        // The prefab path is Weapons/ plus the item's ObjectSlug; the icon at Icons/ uses the same
        // slug.
        Equipped_weapon = Instantiate(Resources.Load<GameObject>("Weapons/" + item_to_equip.ObjectSlug), player_hand.transform.position, player_hand.transform.rotation);
        Equipped_weapon.tag = "Player";
        IWeaponBeingUsed = Equipped_weapon.GetComponent<IWeapon>();
        IWeaponBeingUsed.Stats = item_to_equip.Stats;
        Equipped_weapon.transform.SetParent(player_hand.transform);
        currentlyEquippedWeapon = item_to_equip;
        character_stats.AddStatBonus(item_to_equip.Stats);

        ingameWeaponIcon.sprite = Resources.Load<Sprite>("Icons/" + item_to_equip.ObjectSlug);

        UIEventController.StatsChanged();
        UIEventController.ItemEquipped(item_to_equip);

        PlayEquipSound(item_to_equip);

        // These Player calls come last, after character_stats and player.weapon already reflect
        // the new weapon.
        player.weapon = Equipped_weapon.GetComponent<WeaponScript>();
        Debug.Log("ATTEMPTING TO SET PLAYER DAMAGE");
        player.SetDamage();
        player.SetAttackSpeed();

    }

    public void EquipItem(Item item_to_equip)
    {

        // Each equipped item of the same ItemType is unequipped, returning it to inventory before
        // the new bonus is added.
        for (int i = 0; i < equippedItems.Count; i++)
        {
            if (item_to_equip.ItemType == equippedItems[i].ItemType)
            {
                UnequipItem(i);
            }
        }

        character_stats.AddStatBonus(item_to_equip.Stats);

        UIEventController.StatsChanged();
        UIEventController.ItemEquipped(item_to_equip);
        equippedItems.Add(item_to_equip);

        PlayEquipSound(item_to_equip);


    }

    private void PlayEquipSound(Item item)
    {
        // A Sounds/ prefab named by the slug wins; items without one fall back to
        // Sounds/PickUpItem.
        GameObject equipSoundToUse = Resources.Load<GameObject>("Sounds/" + item.ObjectSlug);
        if (equipSoundToUse == null)
        {
            equipSoundToUse = Resources.Load<GameObject>("Sounds/PickUpItem");
        }
        Instantiate(equipSoundToUse, this.transform);
    }

    public void UnequipItem(int i)
    {
        InventoryController.Instance.AddItemByName(equippedItems[i].ItemName);

        character_stats.RemoveStatBonus(equippedItems[i].Stats);

        UIEventController.StatsChanged();

        characterPanel.UnequipItem(equippedItems[i].ItemType);

        // RemoveAt runs last because every earlier step reads the item at index i.
        equippedItems.RemoveAt(i);

    }

    public void UnequipWeapon()
    {
        InventoryController.Instance.AddItemByName(currentlyEquippedWeapon.ItemName);

        character_stats.RemoveStatBonus(currentlyEquippedWeapon.Stats);
        Destroy(Equipped_weapon.transform.gameObject);

        UIEventController.StatsChanged();

        characterPanel.UnequipItem(currentlyEquippedWeapon.ItemType);
    }

    public void PerformWeaponAttack()
    {
        IWeaponBeingUsed.PerformAttack();
    }

}
