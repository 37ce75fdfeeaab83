/*
 * Drives an enemy each frame. It spots the player by a raycast inside a view cone, or takes up the
 * fight from a nearby NPC that already has a target, and then chases and attacks; otherwise it
 * walks a loop of child waypoints. Start loads the sounds, spawns the weapon named by weaponType,
 * parents it to the hand and builds the patrol path, and Update relies on all of these. Hits
 * arrive through takeDamage, which rolls a toughness reduction and gives experience once on death.
 * shootArrow, PlaySwingsound and SetWeaponInactive fire the ranged weapon and open and close the
 * melee hit window.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;

[RequireComponent(typeof(Animator))]
[RequireComponent(typeof(CapsuleCollider))]
[RequireComponent(typeof(Rigidbody))]
public class NPCController : MonoBehaviour
{
    public int HitPoints = 80;
    public int Stregth = 30;
    public int toughness = 15;
    public int ExperienceGain = 300;
    public int AttackSpeed = 0;
    public GameObject player_hand;
    Animator animator;
    CapsuleCollider collid;
    /// <summary>
    /// Base animation speed, scaled by the AttackSpeed bonus in setAttackSpeed.
    /// </summary>
    private float DefaultAttackSpeedModifier = 0.4f;
    Rigidbody body;
    public bool hasTarget = false;
    bool patrol;
    public string weaponType = "sword";
    bool clearView;
    bool NPCinView;
    float maxViewDistance = 40f;
    float angleOfView = 60f;
    float minAgroDistance = 1.5f;
    float distanceToAttack = 2.5f;
    float distanceToStop = 1.5f;
    /// <summary>
    /// Overwritten in Start by setAttackSpeed.
    /// </summary>
    float attackCooldown = 1.5f;
    float distanceToGainAgroFromAnotherNPC = 7f;
    GameObject player;
    GameObject[] othersNPC;
    /// <summary>
    /// Serves both as the current patrol waypoint and as the player's last seen position.
    /// </summary>
    Vector3 lastPosition;
    float distanceFromPLayer;
    List<Vector3> path;
    int pathItter;
    NavMeshAgent navMeshAgent;
    GameObject weapon;
    /// <summary>
    /// Starts at zero, so a new NPC must wait attackCooldown seconds before its first melee swing.
    /// </summary>
    float timeFromAttack;
    WeaponScript wepScript;
    GameObject slashSound;
    GameObject block_sound;
    GameObject swing_sound;
    /// <summary>
    /// Makes sure experience is given only once, even if more hits land after HitPoints reaches
    /// zero.
    /// </summary>
    bool xp_given;

    void Start()
    {
        slashSound = Resources.Load<GameObject>("Sounds/SwordHit");
        block_sound = Resources.Load<GameObject>("Sounds/DefendSound");
        swing_sound = Resources.Load<GameObject>("Sounds/Swing");
        animator = GetComponent<Animator>();
        collid = GetComponent<CapsuleCollider>();
        body = GetComponent<Rigidbody>();
        navMeshAgent = GetComponent<NavMeshAgent>();
        player = GameObject.FindGameObjectWithTag("Player");
        othersNPC = GameObject.FindGameObjectsWithTag("NPC");
        // weaponType names a prefab under Resources/Weapons. The weapon is spawned at the hand's
        // pose and then parented so it follows the hand.
        weapon = Instantiate(Resources.Load<GameObject>("Weapons/" + weaponType), player_hand.transform.position, player_hand.transform.rotation);
        weapon.transform.SetParent(player_hand.transform);
        if(weapon.GetComponent<WeaponScript>().ranged)
        {
            // Both the rotation and the lift are applied in local space, after parenting, so they
            // orient ranged weapons relative to the hand.
            weapon.transform.Rotate(new Vector3(-57, 80, 109));
            weapon.transform.Translate(new Vector3 (0, 0.1f, 0));
        }
        wepScript = weapon.GetComponent<WeaponScript>();
        // Set before WeaponScript.Start runs on the new weapon, which is where a ranged weapon
        // copies damage onto its arrow.
        wepScript.damage = Stregth;
        hasTarget = false;
        pathItter = 0;
        patrol = false;
        // Must run while the NPC still stands at its spawn point, because that position becomes
        // waypoint 0.
        setPath();
        clearView = false;
        // Must come after the animator lookup, because it writes an animator parameter.
        setAttackSpeed();
    }


    void Update()
    {
        if (HitPoints > 0)
        {
            // othersNPC was captured once in Start, so NPCs spawned later never spread aggro.
            foreach (GameObject NPC in othersNPC)
            {
                if (NPC.GetComponent<NPCController>().hasTarget)
                {
                    Vector3 direction = NPC.transform.position - this.transform.position;
                    RaycastHit hit;

                    // The ray starts 1 unit up. The check passes when the first collider it hits
                    // is tagged NPC and that NPC is closer than 7 units.
                    if (Vector3.Magnitude(direction) < distanceToGainAgroFromAnotherNPC && Physics.Raycast(this.transform.position + new Vector3(0, 1, 0), direction, out hit))
                    {
                        if (hit.collider.tag == "NPC")
                        {
                            hasTarget = true;
                        }
                    }
                }
            }

            Vector3 directionToPlayer = player.transform.position - this.transform.position;
            RaycastHit info;

            // If the ray hits nothing, clearView and NPCinView keep last frame's values.
            if (Physics.Raycast(this.transform.position + new Vector3(0, 1, 0), directionToPlayer, out info))
            {
                distanceFromPLayer = (this.transform.position - player.transform.position).magnitude;
                clearView = info.collider.tag == "Player";
                NPCinView = info.collider.tag == "NPC";
                if (clearView && distanceFromPLayer < maxViewDistance)
                {
                    float angle = Vector3.Angle(directionToPlayer, this.transform.forward);
                    // Example: a player 20 units away at 45° from forward is seen (45 < 60). At
                    // 90° only a distance under 1.5 gives aggro. Nothing in Update sets hasTarget
                    // back to false.
                    if (angle < angleOfView || distanceFromPLayer < minAgroDistance)
                    {
                        hasTarget = true;
                        animator.SetFloat("Walk", 0);
                        lastPosition = player.transform.position;
                    }
                }
            }

            if (hasTarget)
            {
                // Heights are zeroed so facing and stopping distance use ground-plane vectors
                // only.
                Vector3 targetPosition = new Vector3(player.transform.position.x, 0, player.transform.position.z);
                Vector3 NPCPosition = new Vector3(this.transform.position.x, 0, this.transform.position.z);
                if (clearView || NPCinView)
                {
                    // When the player or an NPC is in line, the agent is switched off and the NPC
                    // steers itself. Otherwise the NavMeshAgent paths toward the player.
                    navMeshAgent.enabled = false;
                    if (wepScript.ranged)
                    {
                        this.transform.forward = Quaternion.Euler(0, 31, 0) * (targetPosition - NPCPosition);
                    }
                    else
                    {
                        this.transform.forward = (targetPosition - NPCPosition);
                    }
                }
                else
                {
                    navMeshAgent.enabled = true;
                    navMeshAgent.SetDestination(player.transform.position);
                }
                // Movement stops while attackAnimationActive is at or above 0.5, so the NPC
                // doesn't slide during a swing.
                if ((targetPosition - NPCPosition).magnitude > distanceToStop && animator.GetFloat("attackAnimationActive") < 0.5)
                {
                    // Ranged NPCs stand and shoot while they have line of sight, and advance only
                    // when they lose it. Melee NPCs always close in at 4 units per second along
                    // their forward.
                    if (!wepScript.ranged || (!clearView && !NPCinView))
                    {
                        animator.SetFloat("Speed", 1);
                        body.MovePosition(this.transform.position + this.transform.forward * Time.deltaTime * 4f);
                    }
                }
                else
                {
                    animator.SetFloat("Speed", 0);
                }

                if (!wepScript.ranged)
                {
                    // Attack is reset every frame, so it is true for only one frame per swing.
                    animator.SetBool("Attack", false);
                    // distanceFromPLayer is the full 3D distance, refreshed only when the player
                    // raycast hits something.
                    if ((distanceFromPLayer < distanceToAttack) && (timeFromAttack > attackCooldown))
                    {
                        animator.SetBool("Attack", true);
                        timeFromAttack = 0;
                    }
                }
                else
                {
                    if (clearView)
                    {
                        animator.SetBool("Shoot", true);
                    }
                }
            }
            else
            {
                if (patrol)
                {
                    // Once within 1 unit of the waypoint, the index moves on and wraps. With 3
                    // points, index 2 becomes (2+1)%3 = 0, the spawn point.
                    if (Vector3.Distance(this.transform.position, lastPosition) > 1)
                    {
                        Vector3 patrolDirection = lastPosition - this.transform.position;
                        patrolDirection.y = 0;
                        this.transform.forward = patrolDirection;
                        animator.SetFloat("Walk", 1);
                    }
                    else
                    {
                        pathItter = (pathItter + 1) % path.Count;
                        lastPosition = path[pathItter];
                    }
                }
            }
            // Stops adding just past the cooldown, which keeps the timer bounded.
            if (timeFromAttack <= attackCooldown)
            {
                timeFromAttack += Time.deltaTime;
            }
        }
        else
        {
            // Runs every frame after death. The weapon drops, the agent stops, the collider height
            // follows the DeadBodyPosition parameter, and a huge mass keeps the body from being
            // pushed.
            animator.SetBool("Attack", false);
            animator.SetBool("Dead", true);
            wepScript.ReleaseGrip();
            navMeshAgent.enabled = false;
            collid.height = animator.GetFloat("DeadBodyPosition");
            body.mass = 10000;
        }
    }

    public void takeDamage(int amount)
    {
        if (!(animator.GetBool("Dead")))
        {
            // The integer Random.Range excludes its max, so the reduction is 0 to toughness-1. A
            // reduction at or above amount blocks fully. With amount 20 and toughness 15, at least
            // 6 damage always lands.
            int damageReduction = Random.Range(0, toughness);
            Debug.Log("NPC Damage to be taken: " + amount.ToString() + " damage reduction: " + damageReduction.ToString());
            if (damageReduction >= amount)
            {
                Instantiate(block_sound, transform);
            }
            else
            {
                Instantiate(slashSound, transform);
                int damageToBeTaken = amount - damageReduction;
                HitPoints -= damageToBeTaken;
                // HitPoints may go negative; Update handles the death from the next frame on.
                if(HitPoints <= 0 && !xp_given)
                {
                    player.GetComponent<Player>().GainExperience(ExperienceGain);
                    xp_given = true;
                }
            }
        }
    }

    public void setPath()
    {
        // Index 0 is the spawn position, followed by each direct child tagged WayPoint in
        // hierarchy order. The child positions are read now because the children move with the NPC
        // once it walks.
        path = new List<Vector3>(5);
        path.Add(this.transform.position);
        foreach (Transform child in transform)
        {
            if (child.tag == "WayPoint")
            {
                path.Add(child.position);
            }
        }
        // Without at least one waypoint, patrol stays off and an idle NPC stands still.
        if (path.Count > 1)
        {
            patrol = true;
            lastPosition = path[0];
        }
    }

    void SetWeaponInactive()
    {
        wepScript.active = false;
    }

    void shootArrow()
    {
        wepScript.Shoot();
    }


    /// <summary>
    /// Opens the melee hit window and then plays the swing sound; SetWeaponInactive closes the
    /// window.
    /// </summary>
    public void PlaySwingsound()
    {
        GetComponentInChildren<WeaponScript>().active = true;
        if (swing_sound != null)
        {
            Instantiate(swing_sound, transform);
        }
    }

    void setAttackSpeed()
    {
        // AttackSpeed is a percentage bonus. With 50, the animation speed becomes 0.4*1.5 = 0.6
        // and the cooldown shrinks to 1.5/1.5 = 1 second.
        float modifier = DefaultAttackSpeedModifier * ((float) AttackSpeed / 100 + 1);
        attackCooldown = 1.5f / ((float)AttackSpeed / 100 + 1);
        Debug.Log("NPC attack speed modifier: " + modifier +" attack cooldown: " + attackCooldown);
        animator.SetFloat("AttackspeedMultiplier", modifier);
    }
}
