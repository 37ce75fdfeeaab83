using System;
using System.Collections.Generic;

/// <summary>
/// Game scripts raise UI events here; the UI classes handle them.
/// </summary>
public static class UIEventController
{
    public static event Action<int, int> OnPlayerHealthChanged;
    public static event Action OnStatsChanged;
    public static event Action OnPlayerLeveled;
    public static event Action<Item> OnItemEquipped;
    public static event Action<string> OnWriteToDialogPanel;
    public static event Action<Item> OnItemAddedToContainerInventory;
    public static event Func<List<string>> OnClearContainerInventory;

    public static void HealthChanged(int currentHealth, int maxHealth)
    {
        OnPlayerHealthChanged?.Invoke(currentHealth, maxHealth);
    }

    public static void StatsChanged()
    {
        OnStatsChanged?.Invoke();
    }

    public static void PlayerLeveled()
    {
        OnPlayerLeveled?.Invoke();
    }

    public static void ItemEquipped(Item item)
    {
        OnItemEquipped?.Invoke(item);
    }

    public static void WriteTextToDialogPanel(string text)
    {
        OnWriteToDialogPanel?.Invoke(text);
    }

    public static void ItemAddedToContainerInventory(Item item)
    {
        OnItemAddedToContainerInventory?.Invoke(item);
    }

    /// <summary>
    /// Returns the names of the items left in the container and removes their entries.
    /// </summary>
    public static List<string> ClearContainerInventory()
    {
        return OnClearContainerInventory();
    }
}
