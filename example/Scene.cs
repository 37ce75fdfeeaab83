// The host's part that Unity would play: it builds the scene the game's scripts expect (objects,
// components, inspector values), registers the prefabs and runs frames from typed commands. No game
// logic: that all stays in src/.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Each field keeps a UI piece or controller built in the constructor, so that the Screen and Click
/// commands can read or drive the same objects the game scripts were given.
/// </summary>
public class Scene
{
    /// <summary>
    /// Each frame advances time by 0.02 s, so "frames 50" plays one second; at multiplier 1 that is
    /// one full attack swing in Clip.
    /// </summary>
    public const float FrameTime = 0.02f;
    /// <summary>
    /// Both the player's and the NPCs' hands start at this local spot. Clip records it as the rest
    /// pose when it starts and returns the hand to it after each attack.
    /// </summary>
    static readonly Vector3 HandRest = new Vector3(0.5f, 1, 0.3f);
    readonly Slider health, stamina;
    readonly Image flash, icon;
    readonly Animator dialog;
    readonly Text dialogText, detailsText, containerText;
    readonly CharacterPanelUI panel;
    readonly GameObject container, details, containerDetails;
    readonly InventoryUI inventoryUI;
    readonly InventoryController inventory;

    public Scene()
    {
        // Host.Reset clears any earlier scene's objects, assets, pending destroys, input and
        // clock, so a new Scene always starts at time zero with nothing registered.
        Host.Reset();
        // Each sound becomes a registered prefab under "Sounds/" plus its name. Registering it
        // takes the prefab out of the scene, so it never updates on its own. This must run before
        // any Sound call below, which loads by that same path and otherwise gets null.
        foreach (string sound in new[] { "SwordHit", "DefendSound", "PickUpItem", "Hurt", "Death", "Swing", "Drink", "ChestOpen", "ChestClose" })
        {
            GameObject prefab = new GameObject(sound);
            prefab.AddComponent<AudioSource>().clip = new AudioClip { name = sound, length = 0.5f };
            prefab.AddComponent<DestroySoundAfterPlaying>();
            Host.Register("Sounds/" + sound, prefab);
        }
        // Icons are registered as sprites under "Icons/" plus the slug. A slug that is not in this
        // list has no registered sprite.
        foreach (string slug in new[] { "sword", "axe", "mace", "leathercap", "ironhelmet", "HPpotion" })
        {
            Host.Register("Icons/" + slug, new Sprite { name = slug });
        }
        // Each Weapon call gives a prefab with a WeaponScript and a trigger box reaching forward
        // from the hand. Sword, axe and mace then get their own scripts, and the bow is only
        // flagged as ranged.
        GameObject sword = Weapon("sword"), axe = Weapon("axe"), mace = Weapon("mace"), bow = Weapon("bow");
        sword.AddComponent<Sword>();
        axe.AddComponent<Axe>();
        mace.AddComponent<Mace>();
        bow.GetComponent<WeaponScript>().ranged = true;
        // The arrow is a child of the bow prefab, 1.5 units ahead, so it is cloned along with the
        // bow. It starts with its body frozen and its trigger collider switched off.
        GameObject arrow = Make("Arrow", bow, new Vector3(0, 0, 1.5f));
        Rigidbody arrowBody = arrow.AddComponent<Rigidbody>();
        arrowBody.constraints = RigidbodyConstraints.FreezeAll;
        arrowBody.mass = 0.5f;
        Collider arrowCollider = Shape(arrow.AddComponent<BoxCollider>(), Vector3.zero, Vector3.one * 0.2f);
        arrowCollider.isTrigger = true;
        arrowCollider.enabled = false;
        arrow.AddComponent<Arrow>();
        // Each weapon is registered under "Weapons/" plus the slug it was made with, since Make
        // names the object after that slug.
        foreach (GameObject weapon in new[] { sword, axe, mace, bow })
        {
            Host.Register("Weapons/" + weapon.name, weapon);
        }
        // This entry prefab is cloned once per listed item. Its Name text and Icon image are the
        // fields that Entries reads back when the screen is printed.
        GameObject entry = new GameObject("Entry");
        entry.AddComponent<Button>();
        UIInventoryItem entryItem = entry.AddComponent<UIInventoryItem>();
        entryItem.itemText = Make("Name", entry).AddComponent<Text>();
        entryItem.itemIcon = Make("Icon", entry).AddComponent<Image>();
        Host.Register("UI/Entry", entry);

        GameObject canvas = Make("Canvas");
        health = Make("HealthBar", canvas).AddComponent<Slider>();
        // Assignment runs right to left, so maxValue is already 100 when value is set to it.
        health.value = health.maxValue = 100;
        stamina = Make("StaminaBar", canvas).AddComponent<Slider>();
        stamina.value = stamina.maxValue = 100;
        flash = Make("DamageImage", canvas).AddComponent<Image>();
        GameObject dialogPanel = Make("DialogPanel", canvas);
        dialog = dialogPanel.AddComponent<Animator>();
        dialogText = Make("DialogText", dialogPanel).AddComponent<Text>();
        icon = Make("WeaponIcon", canvas).AddComponent<Image>();
        container = Make("Container", canvas);
        GameObject containerList = Make("ContainerList", container);
        containerDetails = Make("ContainerDetails", container);
        containerText = containerDetails.AddComponent<Text>();
        details = Make("ItemDetails", canvas);
        detailsText = details.AddComponent<Text>();
        // These panels start inactive. Click's Shown checks and Details both test
        // activeInHierarchy, so they report the panels hidden until the game scripts open them.
        foreach (GameObject hidden in new[] { container, containerDetails, details })
        {
            hidden.SetActive(false);
        }
        panel = Make("CharacterPanel", canvas).AddComponent<CharacterPanelUI>();
        panel.healthBar = health;
        panel.statsText = Make("Stats", panel.gameObject).AddComponent<Text>();
        panel.levelText = Make("Level", panel.gameObject).AddComponent<Text>();
        // The slot texts are in ItemType order, so the weapon slot is at index 0 and the head slot
        // at index 1.
        panel.slotTexts = new[] { Make("WeaponSlot", panel.gameObject).AddComponent<Text>(), Make("HeadSlot", panel.gameObject).AddComponent<Text>() };
        Make("EventSystem").AddComponent<EventSystem>();
        // InventoryUI sits on the canvas and gets both lists. The container panel is the object it
        // shows and hides.
        inventoryUI = canvas.AddComponent<InventoryUI>();
        inventoryUI.inventoryList = Make("InventoryList", canvas).transform;
        inventoryUI.containerList = containerList.transform;
        inventoryUI.inventoryContainer = container;
        inventoryUI.itemEntry = entry;
        // InventoryDatabase and InventoryController only set their Instance properties in Awake,
        // so neither can be reached through Instance before the first frame runs.
        GameObject manager = Make("InventoryManager");
        manager.AddComponent<InventoryDatabase>();
        inventory = manager.AddComponent<InventoryController>();
        inventory.inventoryUI = inventoryUI;
        inventory.itemDetailsPanel = details;
        inventory.itemDetailsText = detailsText;
        inventory.containerDetailsPanel = containerDetails;
        inventory.containerDetailsText = containerText;

        GameObject playerObject = Make("Player");
        playerObject.tag = "Player";
        Shape(playerObject.AddComponent<CharacterController>(), new Vector3(0, 1, 0), new Vector3(0.6f, 2, 0.6f));
        Player player = playerObject.AddComponent<Player>();
        player.health_slider = health;
        player.stamina_slider = stamina;
        player.damage_image = flash;
        // HitPoints and max_health both become 100, because the assignment runs right to left.
        player.HitPoints = player.max_health = 100;
        player.power = 20;
        player.toughness = 5;
        player.Level = 1;
        player.maximumStamina = 100;
        player.take_damage_sound = Sound("Hurt");
        player.death_sound = Sound("Death");
        playerObject.AddComponent<PlayerController>().swingSound = Sound("Swing");
        WorldInteraction worldInteraction = playerObject.AddComponent<WorldInteraction>();
        worldInteraction.dialogPanel = dialogPanel;
        worldInteraction.dialogText = dialogText;
        GameObject hand = Make("PlayerHand", playerObject, HandRest);
        PlayerWeaponController weaponController = playerObject.AddComponent<PlayerWeaponController>();
        weaponController.player_hand = hand;
        weaponController.player = player;
        weaponController.ingameWeaponIcon = icon;
        weaponController.characterPanel = panel;
        inventory.playerWeaponController = weaponController;
        inventory.playerConsumableController = playerObject.AddComponent<PlayerConsumableController>();
        inventory.playerConsumableController.DrinkSound = Sound("Drink");
        playerObject.AddComponent<TestTakeDamage>().player = player;
        // The camera is a child placed 1.5 units up the player, and the MainCamera tag lets
        // scripts find it by that tag.
        Make("Camera", playerObject, new Vector3(0, 1.5f, 0)).AddComponent<Camera>().tag = "MainCamera";
        // The player's Clip moves the player by the Speed parameter. When an attack starts, it
        // sends PerformWeaponAttack and then PlaySwingsound to the player's scripts.
        Animate(playerObject, hand, "Speed", "PerformWeaponAttack", "PlaySwingsound");
        panel.player = player;

        // The NPCs stand far off, facing away from the player.
        GameObject knight = Character("Knight", "sword", new Vector3(0, 0, 60), 0);
        // The waypoints are children of the knight, so their positions are local. With the knight
        // at (0, 0, 60) and yaw 0, they stand at world (3, 0, 60) and (3, 0, 63).
        Make("WayPoint", knight, new Vector3(3, 0, 0)).tag = "WayPoint";
        Make("WayPoint", knight, new Vector3(3, 0, 3)).tag = "WayPoint";
        Transform archerHand = Character("Archer", "bow", new Vector3(-60, 0, 0), 270).GetComponent<NPCController>().player_hand.transform;
        // The bow's pose aims the arrow where the archer's body, turned 31 degrees off, really faces.
        archerHand.localPosition = new Vector3(0, 1.3f, 0);
        archerHand.localRotation = Quaternion.Euler(0, -31, 0) * Quaternion.Inverse(Quaternion.Euler(-57, 80, 109));

        // Interactable gives each object the Interactable tag, an Animator and a 1 by 2 by 1 box.
        // The chest then gets its five item names and the UI it fills.
        ChestItem chest = Interactable("Chest", new Vector3(2, 0, 0)).AddComponent<ChestItem>();
        chest.itemNames = new List<string> { "Axe", "Leather Cap", "Iron Helmet", "Health Potion", "Rusty Key" };
        chest.inventoryUI = inventoryUI;
        chest.inventoryContainer = container;
        chest.openChestSound = Sound("ChestOpen");
        chest.closeChestSound = Sound("ChestClose");
        // This pickable item only carries a name. Its item data comes from the database when it is
        // looked up by that name.
        PickableItem pickable = Interactable("SwordItem", new Vector3(-2, 0, 0)).AddComponent<PickableItem>();
        pickable.ItemName = "Sword";
        pickable.PickupSound = Sound("PickUpItem");
        Interactable("Lever", new Vector3(0, 0, -2)).AddComponent<ActionItem>();
        // The scene loads: every script wakes and starts.
        Host.Frame(FrameTime);
    }

    /// <summary>
    /// With no parent, the object becomes a root, so its local position is also its world position.
    /// </summary>
    static GameObject Make(string name, GameObject parent = null, Vector3 position = default)
    {
        var gameObject = new GameObject(name);
        gameObject.transform.SetParent(parent?.transform);
        gameObject.transform.localPosition = position;
        return gameObject;
    }

    /// <summary>
    /// Shape returns the collider it was given, so callers can set isTrigger or keep a reference in
    /// the same line.
    /// </summary>
    static Collider Shape(Collider collider, Vector3 center, Vector3 size)
    {
        collider.center = center;
        collider.size = size;
        return collider;
    }

    /// <summary>
    /// Sound returns the registered sound prefab, or null if that name was not registered in the
    /// constructor.
    /// </summary>
    static GameObject Sound(string name) => Resources.Load<GameObject>("Sounds/" + name);

    static GameObject Weapon(string slug)
    {
        GameObject weapon = Make(slug);
        weapon.AddComponent<WeaponScript>();
        // The trigger box is 1.2 units long and centred 0.7 ahead, so it reaches from 0.1 to 1.3
        // units in front of the hand.
        Shape(weapon.AddComponent<BoxCollider>(), new Vector3(0, 0, 0.7f), new Vector3(0.2f, 0.2f, 1.2f)).isTrigger = true;
        return weapon;
    }

    static GameObject Character(string name, string weaponType, Vector3 position, float yaw)
    {
        GameObject character = Make(name, null, position);
        character.tag = "NPC";
        // Yaw is a turn about the vertical axis only. At 270 the archer's forward points toward
        // negative x.
        character.transform.rotation = Quaternion.Euler(0, yaw, 0);
        NPCController controller = character.AddComponent<NPCController>();
        // The CapsuleCollider is looked up here, not added, so it has to be on the object once
        // NPCController has been added above.
        Shape(character.GetComponent<CapsuleCollider>(), new Vector3(0, 1, 0), new Vector3(0.6f, 2, 0.6f));
        character.AddComponent<NavMeshAgent>();
        controller.weaponType = weaponType;
        controller.player_hand = Make(name + "Hand", character, HandRest);
        // Clip multiplies the walk value by SpeedMultiplier. At Walk 1 and multiplier 1, it moves
        // an NPC 1 × 1 × 2 × 0.02 = 0.04 units a frame, or 2 units a second.
        character.GetComponent<Animator>().SetFloat("SpeedMultiplier", 1);
        Animate(character, controller.player_hand, "Walk", "PlaySwingsound");
        return character;
    }

    /// <summary>
    /// Animate attaches a Clip to the character. The motion parameter and start events are the
    /// names that Clip reads and sends.
    /// </summary>
    static void Animate(GameObject character, GameObject hand, string motion, params string[] startEvents)
    {
        Clip clip = character.AddComponent<Clip>();
        clip.hand = hand.transform;
        clip.motion = motion;
        clip.startEvents = startEvents;
    }

    static GameObject Interactable(string name, Vector3 position)
    {
        GameObject interactable = Make(name, null, position);
        interactable.tag = "Interactable";
        interactable.AddComponent<Animator>();
        Shape(interactable.AddComponent<BoxCollider>(), new Vector3(0, 1, 0), new Vector3(1, 2, 1));
        return interactable;
    }

    /// <summary>
    /// WrongCommand marks input that names no known command, key, axis, object, button or entry.
    /// Run catches it and prints its message.
    /// </summary>
    class WrongCommand : Exception
    {
        public WrongCommand(string message) : base(message) { }
    }

    public void Run(string line)
    {
        // Runs of spaces give no empty words. A blank line therefore has no first word, and
        // FirstOrDefault returns null for it.
        string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        try
        {
            switch (words.FirstOrDefault())
            {
                case null:
                    break;
                case "frames":
                    // A count of zero or less runs no frames. A count that is not an integer
                    // raises FormatException, which is reported below.
                    for (int i = int.Parse(words[1]); i > 0; i--)
                    {
                        Host.Frame(FrameTime);
                    }
                    break;
                case "press":
                    // Press holds the key for the next frame only. Hold keeps it down until a
                    // release command.
                    Input.Press(Key(words[1]));
                    break;
                case "hold":
                    Input.Hold(Key(words[1]));
                    break;
                case "release":
                    Input.Release(Key(words[1]));
                    break;
                case "axis":
                    // All words between the command and the last word form the axis name, so
                    // two-word axes work. For "axis Mouse X 0.5", the name is "Mouse X" and the
                    // value is 0.5.
                    string axis = string.Join(" ", words[1..^1]);
                    if (!new[] { "Vertical", "Horizontal", "Mouse X", "Mouse Y" }.Contains(axis))
                    {
                        throw new WrongCommand("no axis named " + axis);
                    }
                    Input.SetAxis(axis, Number(words[^1]));
                    break;
                case "place":
                    Transform placed = Find(words[1]).transform;
                    // The coordinates are world positions. The optional fifth word sets the yaw
                    // and replaces the whole rotation.
                    placed.position = new Vector3(Number(words[2]), Number(words[3]), Number(words[4]));
                    if (words.Length > 5)
                    {
                        placed.rotation = Quaternion.Euler(0, Number(words[5]), 0);
                    }
                    break;
                case "click":
                    // Without an index, a click picks entry 0.
                    Click(words[1], words.Length > 2 ? int.Parse(words[2]) : 0);
                    break;
                case "screen":
                    Screen();
                    break;
                case "inspect":
                    Inspect(Find(words[1]));
                    break;
                default:
                    throw new WrongCommand("no command " + words[0]);
            }
        }
        catch (Exception e) when (e is WrongCommand || e is FormatException || e is IndexOutOfRangeException)
        {
            Console.WriteLine("Cannot do '" + line + "': " + e.Message);
        }
    }

    /// <summary>
    /// The invariant culture makes "0.5" parse the same way whatever the machine's locale is.
    /// </summary>
    static float Number(string word) => float.Parse(word, CultureInfo.InvariantCulture);

    /// <summary>
    /// A key is any KeyCode name, matched with case, or the button name Jump.
    /// </summary>
    static string Key(string name) => Enum.IsDefined(typeof(KeyCode), name) || name == "Jump" ? name : throw new WrongCommand("no key named " + name);

    /// <summary>
    /// GameObject.Find searches by object name, so "place" and "inspect" act on the first object
    /// that carries that name.
    /// </summary>
    static GameObject Find(string name) => GameObject.Find(name) ?? throw new WrongCommand("no object named " + name);

    // A button's click, handled within a frame: what it destroys is gone when it returns.
    void Click(string button, int index)
    {
        // Each case first checks that its list or panel is shown, as only a visible button can be
        // clicked. A refused click throws before the inventory is touched.
        switch (button)
        {
            case "inventory":
                Entry(inventoryUI.inventoryList, index).OnSelectItemButton();
                break;
            case "container":
                Entry(inventoryUI.containerList, index).ContainerOnSelectItemButton();
                break;
            case "use":
                // The details panel only opens once an inventory entry has been selected.
                // Requiring it here keeps "use" from running with no item selected.
                Shown(details);
                inventory.UseItem();
                break;
            case "take":
                Shown(containerDetails);
                inventory.TakeItem();
                break;
            case "close":
                Shown(container);
                inventoryUI.ToggleInvetoryContainer(false);
                break;
            default:
                throw new WrongCommand("no button " + button);
        }
        // Flush applies the Destroy calls made by UseItem or TakeItem now, so the entry is gone
        // from the list before the next command.
        Host.Flush();
    }

    static UIInventoryItem Entry(Transform list, int index)
    {
        Shown(list.gameObject);
        // Valid indexes run from 0 to childCount minus 1. With three entries, index 3 or -1 raises
        // WrongCommand.
        return index >= 0 && index < list.childCount ? list.GetChild(index).GetComponent<UIInventoryItem>() : throw new WrongCommand("no entry " + index);
    }

    static void Shown(GameObject panel)
    {
        // activeInHierarchy also counts a parent's state, so ContainerDetails counts as hidden
        // whenever its Container is hidden.
        if (!panel.activeInHierarchy)
        {
            throw new WrongCommand(panel.name + " is not shown");
        }
    }

    /// <summary>
    /// Entries lists each entry as its index, item name and icon sprite, joined with commas. An
    /// empty list gives an empty string.
    /// </summary>
    static string Entries(Transform list) => string.Join(", ", list.Cast<Transform>().Select(entry => entry.GetComponent<UIInventoryItem>()).Select((entry, i) => i + ": " + entry.itemText.text + " [icon " + entry.itemIcon.sprite + "]"));

    /// <summary>
    /// Details flattens the panel's lines into one comma-separated line, or gives "none" while the
    /// panel is hidden.
    /// </summary>
    static string Details(GameObject panel, Text text) => panel.activeInHierarchy ? text.text.Replace("\n", ", ") : "none";

    void Screen()
    {
        // Stamina is printed to one decimal, since it can change by fractions from frame to frame.
        Console.WriteLine($"health {health.value}/{health.maxValue}, stamina {stamina.value:F1}/{stamina.maxValue}, damage flash {flash.color}");
        // Whether the dialog counts as shown comes only from the dialog Animator's RevealSelf
        // flag, not from the panel's active state.
        Console.WriteLine($"dialog ({(dialog.GetBool("RevealSelf") ? "shown" : "hidden")}): {dialogText.text}");
        Console.WriteLine("weapon icon: " + icon.sprite);
        Console.WriteLine("inventory: " + Entries(inventoryUI.inventoryList));
        Console.WriteLine("item details: " + Details(details, detailsText));
        Console.WriteLine(container.activeInHierarchy ? "container: " + Entries(inventoryUI.containerList) + "; details: " + Details(containerDetails, containerText) : "container: hidden");
        Console.WriteLine($"character panel: {panel.statsText.text.Replace("\n", ", ")}, {panel.levelText.text}, weapon: {panel.slotTexts[0].text}, head: {panel.slotTexts[1].text}");
        Console.WriteLine("sounds: " + string.Join(", ", UnityEngine.Object.FindObjectsOfType<AudioSource>().Select(source => source.gameObject.name)));
    }

    static void Inspect(GameObject target)
    {
        // This line prints for any object. The stat lines below only print when a Player or
        // NPCController is on it.
        Console.WriteLine($"{target.name} at {target.transform.position} facing {target.transform.forward}; {target.GetComponent<Animator>()}");
        Player player = target.GetComponent<Player>();
        NPCController npc = target.GetComponent<NPCController>();
        if (player != null)
        {
            Console.WriteLine($"HitPoints {player.HitPoints}, Experience {player.Experience}, Level {player.Level}, stamina {player.currentStamina:F1}");
        }
        if (npc != null)
        {
            Console.WriteLine($"HitPoints {npc.HitPoints}, hasTarget {npc.hasTarget}");
        }
    }
}
