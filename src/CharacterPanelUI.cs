using UnityEngine;
using UnityEngine.UI;

public class CharacterPanelUI : MonoBehaviour
{
    public Player player;
    public Slider healthBar;
    public Text statsText;
    public Text levelText;
    // One text per equipment ItemType, in the enum's order.
    public Text[] slotTexts;

    /// <summary>
    /// Called by PlayerWeaponController, since this panel may start hidden.
    /// </summary>
    public void CallStart()
    {
        UIEventController.OnPlayerHealthChanged += UpdateHealth;
        UIEventController.OnStatsChanged += UpdateStats;
        UIEventController.OnPlayerLeveled += UpdateStats;
        UIEventController.OnItemEquipped += UpdateEquippedItem;
        UpdateStats();
    }

    void OnDestroy()
    {
        UIEventController.OnPlayerHealthChanged -= UpdateHealth;
        UIEventController.OnStatsChanged -= UpdateStats;
        UIEventController.OnPlayerLeveled -= UpdateStats;
        UIEventController.OnItemEquipped -= UpdateEquippedItem;
    }

    void UpdateHealth(int currentHealth, int maxHealth)
    {
        healthBar.maxValue = maxHealth;
        healthBar.value = currentHealth;
    }

    void UpdateStats()
    {
        statsText.text = string.Join("\n", player.characterStats.stats.ConvertAll(stat => stat.StatType + ": " + stat.GetCalculatedStatValue()));
        // PlayerLeveled is raised on every experience gain, so the experience shows here too.
        levelText.text = "Level " + player.Level + ", XP " + player.Experience + "/" + player.xpToLvlUp;
    }

    void UpdateEquippedItem(Item item)
    {
        slotTexts[(int)item.ItemType].text = item.ItemName;
    }

    public void UnequipItem(ItemType itemType)
    {
        slotTexts[(int)itemType].text = "";
    }
}
