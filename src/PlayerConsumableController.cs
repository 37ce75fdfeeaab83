using UnityEngine;

public class PlayerConsumableController : MonoBehaviour
{
    Player player;
    public GameObject DrinkSound;
    // Start is called before the first frame update
    void Start()
    {
        player = GetComponentInParent<Player>();
    }

    public void ConsumeItem(Item item)
    {
        // Only the HPpotion slug has an effect, but the drink sound plays for every consumed item.
        if (item.ObjectSlug == "HPpotion")
        {
            Heal(item);
        }

        Instantiate(DrinkSound, transform);
    }

    void Heal(Item item)
    {
        // ItemModifier is a percentage of the HP stat's base value, truncated by integer division.
        // For example, with a base of 100, a modifier of 25 and 90 HP, the heal is capped at 10.
        int heal_amount = (player.characterStats.stats[(int)StatsDefinition.HP].BaseValue * item.ItemModifier) / 100;
        int missing_hp = (player.characterStats.stats[(int)StatsDefinition.HP].BaseValue - player.HitPoints);

        if(heal_amount > missing_hp)
        {
            // Blocks overhealing
            heal_amount = missing_hp;
        }

        player.Heal(heal_amount);
    }
}
