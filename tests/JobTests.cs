// One test a job of ../shared/JOBS.md, then the rules the jobs rest on, all through the scene that
// example/ builds and plays.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// xUnit makes a new instance for each test, so each test starts from a scene built by its own
/// Scene constructor; tests run one at a time because the helpers read the static Host lists and
/// Log swaps the process-wide Console.Out.
/// </summary>
public class JobTests
{
    readonly Scene scene = new Scene();

    /// <summary>
    /// An unknown name makes GameObject.Find give null, so the call fails with a
    /// NullReferenceException rather than returning null.
    /// </summary>
    static T Get<T>(string name) where T : class => GameObject.Find(name).GetComponent<T>();
    static Player Player => Get<Player>("Player");
    static NPCController Knight => Get<NPCController>("Knight");
    static Animator Animator(string name) => Get<Animator>(name);
    /// <summary>
    /// A found object that has been destroyed counts as gone, because the stub's == treats a
    /// destroyed object as null.
    /// </summary>
    static bool Alive(string name) => GameObject.Find(name) != null;
    /// <summary>
    /// Stats are indexed by the enum's integer value, and the figure read is the calculated one, so
    /// equipment bonuses are included.
    /// </summary>
    static int Stat(StatsDefinition stat) => Player.characterStats.stats[(int)stat].GetCalculatedStatValue();
    static Transform InventoryList => InventoryController.Instance.inventoryUI.inventoryList;

    void Run(params string[] commands)
    {
        foreach (string command in commands)
        {
            scene.Run(command);
        }
    }

    /// <summary>
    /// Output written to Console during the action is collected and returned; the real console
    /// comes back once the action has finished.
    /// </summary>
    static string Log(Action action)
    {
        TextWriter console = Console.Out;
        var log = new StringWriter();
        Console.SetOut(log);
        action();
        Console.SetOut(console);
        return log.ToString();
    }

    // Puts the item in the inventory and uses it from there.
    void Use(string itemName)
    {
        // The new entry is taken to be the last child of the list, so with two entries already
        // present it clicks entry 2.
        InventoryController.Instance.AddItemByName(itemName);
        Run("click inventory " + (InventoryList.childCount - 1), "click use");
    }

    /// <summary>
    /// Zeroes the player's base toughness so that tests using it can expect exact damage figures
    /// such as 100 - 30.
    /// </summary>
    static void NoToughness() => Player.characterStats.stats[(int)StatsDefinition.TOUGH].BaseValue = 0;

    [Fact]
    public void Job01_MoveAndLook()
    {
        // Strafing covers the same ground at any frame rate, and stops at the chest on the right.
        Run("axis Horizontal 1");
        Host.Frame(0.01f);
        Host.Frame(0.01f);
        // Two 0.01-second frames moving 0.1 make 5 units a second, whatever the frame length.
        Assert.Equal(0.1f, Player.transform.position.x, 3);
        Run("frames 50");
        Assert.InRange(Player.transform.position.x, 1.05f, 1.25f);
        Run("place Player 0 0 0", "axis Mouse X 9", "press Jump", "frames 1");
        // One frame at Mouse X 9 turns the player from +z to +x, a quarter turn.
        Assert.Equal(1, Player.transform.forward.x, 3);
        Assert.Equal(-0.1f, Player.transform.position.z, 3);
        Assert.True(Animator("Player").GetBool("Jump"));
        Run("frames 1");
        Assert.False(Animator("Player").GetBool("Jump"));
    }

    [Fact]
    public void Job02_SprintDrainsAndRestRefillsStamina()
    {
        Run("hold LeftShift", "axis Vertical 1", "frames 50");
        Assert.Equal(2, Animator("Player").GetFloat("SpeedMultiplier"));
        Assert.Equal(89.8f, Player.currentStamina, 1);
        Assert.Equal(Player.currentStamina, Player.stamina_slider.value);
        Run("release LeftShift", "frames 50");
        // Resting 50 frames restores 10 of the 10.2 lost while sprinting, taking stamina from 89.8
        // to 99.8.
        Assert.Equal(99.8f, Player.currentStamina, 1);
    }

    [Fact]
    public void Job03_AttackAndBlockInput()
    {
        // With no weapon equipped, holding the attack button does not set Attack.
        Run("hold Mouse0", "frames 1");
        Assert.False(Animator("Player").GetBool("Attack"));
        Run("release Mouse0", "frames 1");
        Use("Axe");
        Run("hold Mouse0", "frames 1");
        Assert.True(Animator("Player").GetBool("Attack"));
        // Holding the block button overrides the attack; releasing it brings the attack back while
        // Mouse0 is still held.
        Run("hold Mouse1", "frames 1");
        Assert.False(Animator("Player").GetBool("Attack"));
        Assert.True(Animator("Player").GetBool("Defense"));
        Run("release Mouse1", "frames 1");
        Assert.True(Animator("Player").GetBool("Attack"));
        // The Axe gives SPD -20, so the multiplier is 0.5 * (1 - 0.2) = 0.4.
        Assert.Equal(0.5f * (-20 / 100f + 1), Animator("Player").GetFloat("AttackspeedMultiplier"), 4);
    }

    [Fact]
    public void Job04_PlayerSwingWoundsNpcOnce()
    {
        Use("Sword");
        // A yaw of 180 turns the knight, 1.5 in front of the player, to face back toward it.
        Run("place Knight 0 0 1.5 180");
        Knight.toughness = 0;
        Run("press Mouse0", "frames 60");
        Assert.Equal(80 - 30, Knight.HitPoints);
        Assert.True(Alive("SwordHit(Clone)"));
        // Fifty more frames leave the knight at 80 - 30, so the one swing landed only once.
        Run("frames 50");
        Assert.Equal(80 - 30, Knight.HitPoints);
    }

    [Fact]
    public void Job05_NpcDiesOnceAndIgnoresFurtherHits()
    {
        Use("Sword");
        Run("place Knight 0 0 1.5 180");
        Knight.toughness = 0;
        Knight.HitPoints = 1;
        // Holding the button swings again and again for 160 frames, yet health ends at 1 - 30 and
        // experience at 300, so hits and rewards after death are ignored.
        Run("hold Mouse0", "frames 160");
        Assert.Equal(1 - 30, Knight.HitPoints);
        Assert.Equal(300, Player.Experience);
        Assert.True(Animator("Knight").GetBool("Dead"));
        Assert.Equal(RigidbodyConstraints.None, Knight.GetComponentInChildren<WeaponScript>().GetComponent<Rigidbody>().constraints);
        Assert.False(Get<NavMeshAgent>("Knight").enabled);
        Assert.Equal(Animator("Knight").GetFloat("DeadBodyPosition"), Get<CapsuleCollider>("Knight").height);
    }

    [Fact]
    public void Job06_NpcSpotsChasesAndStrikesAfterCooldown()
    {
        // At 10 units away and facing the player, the knight finds its target within one frame.
        Run("place Knight 0 0 10 180", "frames 1");
        Assert.True(Knight.hasTarget);
        var attackFrames = new List<int>();
        for (int frame = 0; frame < 300; frame++)
        {
            Run("frames 1");
            if (Animator("Knight").GetBool("Attack"))
            {
                attackFrames.Add(frame);
            }
        }
        Assert.InRange(Knight.transform.position.z, 1.42f, 1.5f);
        // The gap between the first two frames with Attack set, times the frame length, gives the
        // strike cooldown in seconds.
        Assert.InRange((attackFrames[1] - attackFrames[0]) * Scene.FrameTime, 1.5f, 1.54f);
    }

    [Fact]
    public void Job07_NpcStrikeHurtsThePlayerAndCanKill()
    {
        NoToughness();
        Run("place Knight 0 0 1.5 180", "frames 150");
        Assert.Equal(70, Player.HitPoints);
        Assert.Equal(70, Player.health_slider.value);
        Assert.True(Player.damage_image.color.a > 0);
        Assert.True(Alive("Hurt(Clone)"));
        // With 10 health left a 30-point hit kills, which disables movement and spawns the death
        // sound.
        Player.HitPoints = 10;
        Player.TakeDamage(30);
        Assert.False(Get<PlayerController>("Player").enabled);
        Assert.True(Alive("Death(Clone)"));
    }

    [Fact]
    public void Job08_ArcherArrowHitsOnce()
    {
        NoToughness();
        // From (6, 0, 6) a yaw of 225 points along (-0.71, 0, -0.71), straight at the player at
        // the origin.
        Run("place Archer 6 0 6 225", "frames 90");
        Assert.Equal(100 - 30, Player.HitPoints);
        Assert.False(Alive("Arrow(Clone)"));
    }

    [Fact]
    public void Job09_ExperienceRaisesLevel()
    {
        // Each L gives 200 experience, so three make 600; past the 500 threshold that is level 2
        // with 100 left over and a next threshold of 1000.
        Run("press L", "frames 1", "press L", "frames 1", "press L", "frames 1");
        Assert.Equal((2, 100, 1000, 5), (Player.Level, Player.Experience, Player.xpToLvlUp, Player.skillpoints));
        Assert.Equal((110, 110, 110f), (Player.characterStats.stats[(int)StatsDefinition.HP].BaseValue, Player.HitPoints, Player.maximumStamina));
        Assert.Equal("Character leveled up!", Get<Text>("DialogText").text);
        Assert.True(Animator("DialogPanel").GetBool("RevealSelf"));
        // After 260 frames the dialog panel has hidden itself again.
        Run("frames 260");
        Assert.False(Animator("DialogPanel").GetBool("RevealSelf"));
        // A destroyed dialog no longer hears messages.
        UnityEngine.Object.Destroy(Player.GetComponent<WorldInteraction>());
        // Destroy only takes effect at the end of a frame, so one frame has to pass before the
        // message is sent.
        Run("frames 1");
        UIEventController.WriteTextToDialogPanel("after");
        Assert.Equal("Character leveled up!", Get<Text>("DialogText").text);
    }

    [Fact]
    public void Job10_LookAtAndUseThings()
    {
        Run("axis Mouse X 9", "frames 1");
        Assert.True(Animator("Chest").GetBool("Play"));
        // A second frame with the axis still at 9 turns the player on past the chest, so Play is
        // cleared.
        Run("frames 1", "axis Mouse X 0");
        Assert.False(Animator("Chest").GetBool("Play"));
        EventSystem.current.pointerOverGameObject = true;
        // A click while the pointer is over UI must not reach the world item.
        Assert.DoesNotContain("Interacted with base action item", Log(() => Run("press Mouse0", "frames 1")));
        EventSystem.current.pointerOverGameObject = false;
        Assert.Contains("Interacted with base action item", Log(() => Run("press Mouse0", "frames 1")));
    }

    [Fact]
    public void Job11_PickUpAnItem()
    {
        // One frame at -9 turns the player to face -x, where the sword lies on the ground.
        Run("axis Mouse X -9", "frames 1", "axis Mouse X 0", "press Mouse0", "frames 1");
        Assert.Equal("Sword", InventoryController.Instance.playerItems[0].ItemName);
        Assert.Equal("InventoryManager", GameObject.Find("PickUpItem(Clone)").transform.parent.gameObject.name);
        Assert.False(Alive("SwordItem"));
    }

    [Fact]
    public void Job12_ChestFillsContainerAndKeepsWhatIsLeft()
    {
        string log = Log(() => Run("axis Mouse X 9", "frames 1", "axis Mouse X 0", "press Mouse0", "frames 1"));
        // One of the chest's names has no matching item; it is logged and skipped while the other
        // four still fill the container.
        Assert.Contains("Item Rusty Key was not found", log);
        Assert.Equal(4, Get<Transform>("ContainerList").childCount);
        Assert.True(Animator("Chest").GetBool("Open"));
        Assert.True(Alive("ChestOpen(Clone)"));
        // Taking entry 0, the Axe, and closing leaves the chest holding only the three untaken
        // names, in their order.
        Run("click container 0", "click take", "click container 0", "click close", "frames 1");
        Assert.Equal(new[] { "Leather Cap", "Iron Helmet", "Health Potion" }, Get<ChestItem>("Chest").itemNames);
        Assert.Equal("Axe", InventoryController.Instance.playerItems[0].ItemName);
        Assert.False(GameObject.Find("Container").transform.GetChild(1).gameObject.activeSelf);
        Assert.False(Animator("Chest").GetBool("Open"));
    }

    [Fact]
    public void Job13_InventoryEntriesShowAndUseTheirItem()
    {
        InventoryController.Instance.AddItemByName("Iron Helmet");
        UIInventoryItem entry = InventoryList.GetChild(0).GetComponent<UIInventoryItem>();
        // The entry shows the item's name and an icon whose sprite is named by the item's slug.
        Assert.Equal(("Iron Helmet", "ironhelmet"), (entry.itemText.text, entry.itemIcon.sprite.name));
        Run("click inventory 0");
        Assert.StartsWith("Iron Helmet", Get<Text>("ItemDetails").text);
        Run("click use");
        Assert.Equal(0, InventoryList.childCount);
        Assert.False(GameObject.Find("ItemDetails").activeSelf);
    }

    [Fact]
    public void Job14_EquipAWeaponAndSwapIt()
    {
        Use("Sword");
        Transform hand = GameObject.Find("PlayerHand").transform;
        Assert.Equal(("sword(Clone)", "Player"), (hand.GetChild(0).gameObject.name, hand.GetChild(0).tag));
        // The sword's own stat is 10, but the player's POW reads 30 with it equipped, and the
        // weapon's damage follows that total.
        Assert.Equal(10, hand.GetComponentInChildren<IWeapon>().Stats[0].BaseValue);
        Assert.Equal((30, 30), (Stat(StatsDefinition.POW), Player.weapon.damage));
        Assert.Equal("sword", Get<Image>("WeaponIcon").sprite.name);
        Assert.Equal("Sword", Get<CharacterPanelUI>("CharacterPanel").slotTexts[0].text);
        Assert.True(Alive("PickUpItem(Clone)"));
        Use("Axe");
        Assert.Equal("axe(Clone)", hand.GetChild(0).gameObject.name);
        // Swapping to the Axe replaces the sword in the hand and sends the sword back to inventory
        // slot 0.
        Assert.Equal((35, 35, -20), (Stat(StatsDefinition.POW), Player.weapon.damage, Stat(StatsDefinition.SPD)));
        Assert.Equal(0.4f, Animator("Player").GetFloat("AttackspeedMultiplier"), 4);
        Assert.Equal("Sword", InventoryController.Instance.playerItems[0].ItemName);
    }

    [Fact]
    public void Job15_EquipAnItemReplacingOneOfItsType()
    {
        Use("Leather Cap");
        Assert.Equal(5 + 3, Stat(StatsDefinition.TOUGH));
        Use("Iron Helmet");
        // The helmet replaces the cap instead of stacking with it: toughness becomes 5 + 8, not 5
        // + 3 + 8, and the cap returns to the inventory.
        Assert.Equal((5 + 8, -10), (Stat(StatsDefinition.TOUGH), Stat(StatsDefinition.SPD)));
        Assert.Equal("Leather Cap", InventoryController.Instance.playerItems[0].ItemName);
        Assert.Equal("Iron Helmet", Get<CharacterPanelUI>("CharacterPanel").slotTexts[1].text);
    }

    [Fact]
    public void Job16_PotionHealsAPercentCappedAtWhatIsMissing()
    {
        Player.HitPoints = 50;
        Use("Health Potion");
        // From 50 of 100 the potion restores 25, a quarter of the maximum; from 90 it restores
        // only the missing 10.
        Assert.Equal(75, Player.HitPoints);
        Assert.True(Alive("Drink(Clone)"));
        Player.HitPoints = 90;
        Use("Health Potion");
        Assert.Equal(100, Player.HitPoints);
    }

    [Fact]
    public void Job17_CharacterPanelAndHealthBar()
    {
        Use("Mace");
        CharacterPanelUI panel = Get<CharacterPanelUI>("CharacterPanel");
        // The stats panel lists each stat on its own line, with POW raised by the Mace.
        Assert.Equal("POW: 32\nTOUGH: 10\nSPD: 0\nHP: 100", panel.statsText.text);
        Assert.Equal(("Level 1, XP 0/500", "Mace"), (panel.levelText.text, panel.slotTexts[0].text));
        Run("press K", "frames 1");
        Assert.Equal(Player.HitPoints, panel.healthBar.value);
    }

    [Fact]
    public void Job18_DebugKeys()
    {
        Run("press K", "frames 1", "press L", "frames 1");
        // The K key takes between 6 and 10 health.
        Assert.InRange(Player.HitPoints, 90, 94);
        Assert.Equal(200, Player.Experience);
    }

    [Fact]
    public void Job19_OneShotSoundRemovesItself()
    {
        Run("press K", "frames 20");
        Assert.True(Alive("Hurt(Clone)"));
        Run("frames 10");
        Assert.False(Alive("Hurt(Clone)"));
    }

    [Fact]
    public void Job20_WeaponAndPotionCallsLog()
    {
        Use("Mace");
        Assert.Contains("Mace Attack!", Log(() => Run("press Mouse0", "frames 1")));
        Assert.Contains("You drank a potion", Log(() => new GameObject().AddComponent<Potion>().Consume()));
    }

    [Fact]
    public void MovementRules_PitchClampStrafeWhileMovingAndAirbornePush()
    {
        Run("axis Mouse Y 5", "frames 2");
        // Camera forward.y is the sine of the pitch, so 50 degrees and then 55 degrees are checked
        // through it.
        Assert.Equal(Math.Sin(50 * Math.PI / 180), Camera.main.transform.forward.y, 3);
        Run("axis Mouse Y -0.5", "frames 1", "axis Mouse Y 0");
        Assert.Equal(Math.Sin(55 * Math.PI / 180), Camera.main.transform.forward.y, 3);
        Run("place Player 0 1 0", "axis Horizontal 1", "axis Vertical 1", "frames 1");
        // One frame in the air with both axes held moves the player 0.05 sideways and drops it
        // 0.05.
        Assert.Equal((0.05f, 0.95f), (Player.transform.position.x, Player.transform.position.y));
    }

    [Fact]
    public void SprintLatchLocksBelowTenUntilStaminaIsBack()
    {
        Run("hold LeftShift", "axis Vertical 1", "frames 1");
        Player.currentStamina = 0.1f;
        // With stamina forced near zero, sprinting stays locked even while Shift is held, until
        // stamina has recovered.
        Run("frames 45");
        Assert.Equal(1, Animator("Player").GetFloat("SpeedMultiplier"));
        Run("frames 10");
        Assert.Equal(2, Animator("Player").GetFloat("SpeedMultiplier"));
    }

    [Fact]
    public void DamageRules_RollAtOrAboveDamageBlocks()
    {
        // A damage of zero is always met by the roll, so both sides block and nothing changes.
        Player.TakeDamage(0);
        Knight.takeDamage(0);
        Assert.Equal((100, 100f, 80), (Player.HitPoints, Player.health_slider.value, Knight.HitPoints));
        Assert.Equal("Player", GameObject.Find("DefendSound(Clone)").transform.parent.gameObject.name);
        Assert.Equal("DefendSound", Knight.GetComponentInChildren<AudioSource>().clip.name);
    }

    [Fact]
    public void DamageRules_StaminaAbsorbsABlockAndTheRestHitsHealth()
    {
        NoToughness();
        Player.currentStamina = 20;
        // Blocked damage comes out of stamina first: 20 against 20 costs no health, and 30 against
        // 20 lets the extra 10 through.
        Player.BlockDamage(20);
        Assert.Equal((0f, 100), (Player.currentStamina, Player.HitPoints));
        Player.currentStamina = 20;
        Player.BlockDamage(30);
        Assert.Equal((0f, 90), (Player.currentStamina, Player.HitPoints));
    }

    [Fact]
    public void DamageRules_DefenceBlocksOnlyTowardTheWeaponAndOnceASwing()
    {
        NoToughness();
        WeaponScript sword = Knight.GetComponentInChildren<WeaponScript>();
        Collider player = Get<Collider>("Player");
        Run("place Knight 0 0 1.5 180", "hold Mouse1", "frames 1");
        sword.active = true;
        sword.gameObject.SendMessage("OnTriggerEnter", player);
        // Facing the knight while blocking turns the 30-point hit into a stamina cost, from 100 to
        // 70.
        Assert.Equal((100, 70), (Player.HitPoints, (int)Player.currentStamina));
        // Mouse X 18 is twice the quarter turn of Job01, so the player now faces away and the
        // block no longer counts.
        Run("axis Mouse X 18", "frames 1");
        sword.active = true;
        sword.gameObject.SendMessage("OnTriggerEnter", player);
        // A second trigger from the same swing does nothing, so health drops only once, to 70.
        sword.gameObject.SendMessage("OnTriggerEnter", player);
        Assert.Equal(70, Player.HitPoints);
        Get<NPCController>("Archer").GetComponentInChildren<WeaponScript>().Shoot();
        GameObject arrow = GameObject.Find("Arrow(Clone)");
        arrow.SendMessage("OnTriggerEnter", player);
        // Two triggers from one arrow also hit only once, taking health from 70 to 40.
        arrow.SendMessage("OnTriggerEnter", player);
        Assert.Equal(40, Player.HitPoints);
    }

    [Fact]
    public void LevelRules_OneGainCanRaiseSeveralLevels()
    {
        // 1700 pays 500 for level 2 and 1000 for level 3, leaving 200 toward a threshold of 1500.
        Player.GainExperience(1700);
        Assert.Equal((3, 200, 1500), (Player.Level, Player.Experience, Player.xpToLvlUp));
    }

    [Fact]
    public void NpcRules_SightAngleDistanceNearnessAndCover()
    {
        bool Sees(string place)
        {
            Knight.hasTarget = false;
            Run(place, "frames 1");
            return Knight.hasTarget;
        }
        // Sight reaches about 40 units; facing away hides the player except at close range; at (4,
        // 0, 0) the chest blocks the view.
        Assert.True(Sees("place Knight 0 0 39 180"));
        Assert.False(Sees("place Knight 0 0 41 180"));
        Assert.False(Sees("place Knight 0 0 10 0"));
        Assert.True(Sees("place Knight 0 0 1.4 0"));
        Assert.False(Sees("place Knight 4 0 0 270"));
        // With a target set, the knight's agent is switched on and sent to the player's position.
        Knight.hasTarget = true;
        Run("frames 1");
        Assert.True(Get<NavMeshAgent>("Knight").enabled);
        Assert.Equal(Player.transform.position, Get<NavMeshAgent>("Knight").destination);
    }

    [Fact]
    public void NpcRules_AggroSpreadsOnlyWithinSevenUnits()
    {
        NPCController archer = Get<NPCController>("Archer");
        // Eight units apart the archer stays calm; at six it picks up the knight's target.
        Run("place Knight 50 0 50 90", "place Archer 58 0 50 90");
        Knight.hasTarget = true;
        Run("frames 1");
        Assert.False(archer.hasTarget);
        Run("place Archer 56 0 50 90", "frames 1");
        Assert.True(archer.hasTarget);
    }

    [Fact]
    public void NpcRules_PatrolWrapsBackToTheSpawnPoint()
    {
        // The knight patrols from its spawn point; the test passes once it has come within 1.1 of
        // the last waypoint and later within 1.1 of the spawn point.
        Vector3 spawn = new Vector3(0, 0, 60), lastWayPoint = new Vector3(3, 0, 63);
        bool reachedLast = false;
        for (int frame = 0; frame < 500; frame++)
        {
            Run("frames 1");
            reachedLast |= Vector3.Distance(Knight.transform.position, lastWayPoint) < 1.1f;
            if (reachedLast && Vector3.Distance(Knight.transform.position, spawn) < 1.1f)
            {
                return;
            }
        }
        Assert.Fail("The knight never walked back to its spawn point.");
    }

    [Fact]
    public void ConsumableRules_AnyConsumablePlaysTheDrinkSound()
    {
        // An item with no healing still plays the drink sound and leaves health at 100.
        Get<PlayerConsumableController>("Player").ConsumeItem(new Item { ObjectSlug = "bread" });
        Assert.Equal(100, Player.HitPoints);
        Assert.True(Alive("Drink(Clone)"));
    }
}
