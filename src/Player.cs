/*
 * Holds the player's health, stamina, experience and level, turns incoming hits into blocks,
 * damage or death, and pushes the changes to the UI. Start builds CharacterStats from the
 * inspector values and fills HitPoints from the HP stat's base, so every method that reads stats
 * depends on Start having run. Weapons call TakeDamage for unguarded hits and BlockDamage for
 * guarded ones, where stamina soaks damage first. Update flashes the damage overlay for one frame
 * per hit and regenerates stamina.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class Player : MonoBehaviour
{
    public Slider health_slider;
    public Slider stamina_slider;
    public Image damage_image;
    public Color flash_colour = new Color(1f, 0f, 0f, 0.1f);
    public float flash_speed = 5f;
    public CharacterStats characterStats;
    public int HitPoints;
    public int power;
    public int toughness;
    public int attackSpeed;
    public int max_health;
    public int Experience;
    public int Level;
    public int skillpoints;
    public float currentStamina;
    public float maximumStamina;

    public GameObject take_damage_sound;
    public GameObject death_sound;

    /// <summary>
    /// Keeps hurt sounds from stacking: a new one spawns only once the previous instance is gone.
    /// </summary>
    GameObject damaged_sound;
    GameObject block_sound;
    public WeaponScript weapon;
    public PlayerController player_control;
    WorldInteraction worldInteraction;
    bool dead; // Is the player currently dead.
    bool damaged;
    public int xpToLvlUp = 500;

    /// <summary>
    /// Fetched in Awake so the controllers are ready before any Start or damage call.
    /// </summary>
    void Awake()
    {
        player_control = GetComponent<PlayerController>();
        worldInteraction = GetComponent<WorldInteraction>();
    }

    void Start()
    {
        dead = false;
        currentStamina = maximumStamina;
        stamina_slider.maxValue = maximumStamina;
        block_sound = Resources.Load<GameObject>("Sounds/DefendSound");
        // Built in Start, so TakeDamage, SetDamage and the other stat readers must not run before
        // it.
        characterStats = new CharacterStats(power, toughness, attackSpeed, max_health);
        // Health starts full. The HP base value also serves as the maximum for the UI and for the
        // healing cap.
        HitPoints = characterStats.stats[(int)StatsDefinition.HP].BaseValue;
        health_slider.maxValue = HitPoints;
        weapon = this.gameObject.GetComponentInChildren<WeaponScript>();
    }

    void Update()
    {
        // A hit sets damaged and this frame clears it, so the overlay snaps to the flash colour
        // for one frame and then fades toward clear at flash_speed.
        if (damaged)
        {
            damage_image.color = flash_colour;
        }
        else
        {
            damage_image.color = Color.Lerp(damage_image.color, Color.clear, flash_speed * Time.deltaTime);
        }
        damaged = false;
        // Regenerates 10 stamina per second. The slider is updated only while stamina is
        // regenerating.
        if(currentStamina < maximumStamina)
        {
            currentStamina += Time.deltaTime * 10;
            stamina_slider.value = currentStamina;
        }
    }

    public void TakeDamage(int damage_amount)
    {
        int damageReduction = characterStats.stats[(int)StatsDefinition.TOUGH].GetCalculatedStatValue();
        // The integer Random.Range excludes its max, so the roll is 0 to toughness-1, and a roll
        // at or above the damage blocks it entirely. Toughness 10 against damage 12 always lets at
        // least 3 through.
        int blockValue = Random.Range(0, damageReduction);
        Debug.Log("Damage to be taken: " + damage_amount.ToString() + " damage reduction: " + blockValue.ToString());
        if(blockValue >= damage_amount) {
            if (!dead)
            {
                Instantiate(block_sound, transform);
            }
            return;
        } 
        // Damage still lowers HitPoints after death, but Death and the death sound run only on the
        // first lethal hit.
        damaged = true;
        int damageToBeTaken = damage_amount - blockValue;
        HitPoints = (HitPoints - damageToBeTaken);
        if (!dead)
        {
            if (HitPoints <= 0)
            {
                Death();
                Instantiate(death_sound, transform);
            }
            else
            {
                if(damaged_sound == null)
                {
                    damaged_sound = Instantiate(take_damage_sound, transform);
                }
                
            }
        }
        // The HP base value is passed as the maximum health.
        UIEventController.HealthChanged(HitPoints, characterStats.stats[(int)StatsDefinition.HP].BaseValue);
    }

    public void BlockDamage(int damage)
    {
        int damageReduction = characterStats.stats[(int)StatsDefinition.TOUGH].GetCalculatedStatValue();
        int blockValue = Random.Range(0, damageReduction);
        if (blockValue >= damage)
        {
            if (!dead)
            {
                Instantiate(block_sound, transform);                
            }
        }
        else
        {
            // Stamina absorbs the blow first, and whatever it can't cover goes to health. Damage
            // 30 against 12.7 stamina truncates to 12, so 18 reaches HP and stamina empties.
            if(damage > currentStamina)
            {
                damage -= (int)currentStamina;
                currentStamina = 0;
                HitPoints = (HitPoints - damage);
                damaged = true;
                if (!dead)
                {
                    if (HitPoints <= 0)
                    {
                        Death();
                        Instantiate(death_sound, transform);
                    }
                    else
                    {
                        if(damaged_sound == null)
                        damaged_sound = Instantiate(take_damage_sound, transform);
                    }        
                }            
                UIEventController.HealthChanged(HitPoints, characterStats.stats[(int)StatsDefinition.HP].BaseValue);
            } else
            {
                // Fully absorbed: only stamina drops and the block sound plays.
                currentStamina -= damage;
                Instantiate(block_sound, transform);
            }
        }
    }

    public void GainExperience(int amount)
    {
        Experience += amount;
        // The loop lets one large reward grant several levels. With Level 1, 500 to level and 1700
        // XP: 1700-500 = 1200, giving Level 2 with a threshold of 1000. Then 1200-1000 = 200,
        // giving Level 3 with a threshold of 1500 and 200 XP left.
        while(Experience >= xpToLvlUp)
        {
            Experience -= xpToLvlUp;
            LevelUp();
        }

        // Sent even when no level was gained.
        UIEventController.PlayerLeveled();
    }

    public void SetDamage()
    {
        if(weapon != null)
        {
            // Weapon damage equals the calculated power stat, so this must be called again after
            // power changes.
            weapon.damage = characterStats.stats[(int)StatsDefinition.POW].GetCalculatedStatValue();
            Debug.Log("Player weapon damage: " + weapon.damage + " player power: " + characterStats.stats[(int)StatsDefinition.POW].GetCalculatedStatValue());
        }
    }
    
    public void SetAttackSpeed()
    {
        int attackSpeedModifier = characterStats.stats[(int)StatsDefinition.SPD].GetCalculatedStatValue();
        player_control.setAttackSpeed(attackSpeedModifier);
    }

    public void Heal(int heal_amount)
    {
        // No cap here; PlayerConsumableController clamps the amount to the missing health before
        // calling.
        HitPoints += heal_amount;
        UIEventController.HealthChanged(HitPoints, characterStats.stats[(int)StatsDefinition.HP].BaseValue);
    }

    /// <summary>
    /// Turns off input and world interaction. The dead flag then stops further hurt and death
    /// sounds.
    /// </summary>
    void Death()
    {
        dead = true;
        player_control.enabled = false;
        worldInteraction.enabled = false;
    }

    void LevelUp()
    {
        Level++;
        skillpoints += 5;
        // The threshold grows by 500 per level. Current HP rises along with the max, so the amount
        // of missing health stays the same.
        xpToLvlUp = Level * 500;
        characterStats.stats[(int)StatsDefinition.HP].BaseValue += 10;
        maximumStamina += 10;
        stamina_slider.maxValue = maximumStamina;
        HitPoints += 10;
        UIEventController.HealthChanged(HitPoints, characterStats.stats[(int)StatsDefinition.HP].BaseValue);
        UIEventController.StatsChanged();
        UIEventController.WriteTextToDialogPanel("Character leveled up!");
    }
}
