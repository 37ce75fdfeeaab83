/*
 * Weapon held by the player or an NPC that deals damage through trigger contacts while its active
 * flag is set. Start freezes the body, checks whether a PlayerController sits above it, and for
 * ranged weapons keeps the child arrow as a template and copies damage onto it. The holder sets
 * active when a swing begins and clears it afterwards. The first valid hit also clears it, so one
 * activation damages at most once. Shoot launches arrow clones, and ReleaseGrip lets the weapon
 * fall.
 */
using UnityEngine;

[RequireComponent(typeof(Rigidbody))]
public class WeaponScript : MonoBehaviour {
	GameObject weapon;
    public int damage;
    public bool ranged = false;
    GameObject arrow = null;
    bool holdedByPlayer;
    Rigidbody rigidBody;
    public bool active;
    GameObject blockSound;
    void Start () {
        blockSound = Resources.Load<GameObject>("Sounds/DefendSound");
        weapon = this.gameObject;
        if(ranged)
        {
            arrow = GetComponentInChildren<Arrow>().gameObject;
            // Copied once here, so later changes to damage don't reach the arrow template.
            GetComponentInChildren<Arrow>().damage = damage;
        }
        rigidBody = GetComponent<Rigidbody>();
        // Frozen so the held weapon doesn't fall or get pushed by physics; ReleaseGrip undoes
        // this.
        rigidBody.constraints = RigidbodyConstraints.FreezeAll;
        active = false;
        findHolder();
    }

    // Update is called once per frame
    void Update () {
        if(ranged)
        {
            Debug.DrawRay(transform.position, transform.forward);
        }
    }

    public void Shoot()
    {
        if(arrow != null)
        {
            int force = 500;
            // The clone is spawned at the template's world pose with no parent, so it flies free
            // of the hand. Its scale is therefore set as a fixed world value.
            var clone = Instantiate(arrow, arrow.transform.position, arrow.transform.rotation);
            clone.transform.localScale = new Vector3(0.02f, 0.3f, 0.02f);
            // Enabling the collider lets the clone's Arrow trigger deal damage.
            clone.GetComponent<Collider>().enabled = true;
            Rigidbody rb = clone.GetComponent<Rigidbody>();
            if(rb != null)
            {
                rb.constraints = RigidbodyConstraints.None;
                rb.AddForce(transform.forward.normalized * force);
                rb.useGravity = true;
            }
        }
    }

    public void ReleaseGrip()
    {
        rigidBody.constraints = RigidbodyConstraints.None;
        rigidBody.useGravity = true;
    }

    public void setInactive()
    {
        active = false;
    }

    void OnTriggerEnter(Collider target)
    {
        if(active)
        {
            // Ownership decides the victim: a player-held weapon hurts only NPCs, and any other
            // weapon hurts only the Player. Hitting anything else leaves active set.
            if(holdedByPlayer && target.gameObject.GetComponent<NPCController>() != null)
            {
                target.gameObject.GetComponent<NPCController>().takeDamage(damage);
                active = false;
            } else if(!holdedByPlayer && target.gameObject.GetComponent<Player>() != null) {
                bool takeDamage = true;
                // Cleared before the block check so the same activation can't hit the player
                // twice.
                active = false;
                if(target.gameObject.GetComponent<PlayerController>() != null  && target.gameObject.GetComponent<PlayerController>().isDefending())
                {
                    Vector3 targetVector = this.transform.position - target.transform.position;
                    targetVector.y = 0;
                    Vector3 playerForward = target.transform.forward;
                    playerForward.y = 0;
                    // Both vectors are flattened to the ground plane. The hit is blocked when the
                    // weapon lies within angleOfDefense degrees of where the player faces; 30°
                    // off-axis against an angleOfDefense of 45 is blocked.
                    if (Vector3.Angle(targetVector, playerForward) < target.gameObject.GetComponent<PlayerController>().angleOfDefense && Vector3.Angle(targetVector, playerForward) > -1*target.gameObject.GetComponent<PlayerController>().angleOfDefense)
                    {
                        target.gameObject.GetComponent<Player>().BlockDamage(damage);
                        takeDamage = false;
                    }
                }
                if (takeDamage)
                {
                    target.gameObject.GetComponent<Player>().TakeDamage(damage);
                }
            }
        }
        
    }

    /// <summary>
    /// Only ever sets the flag to true. A weapon with no PlayerController above it keeps the
    /// default false and counts as NPC-held.
    /// </summary>
    void findHolder()
    {
        if(GetComponentInParent<PlayerController>() != null)
        {
            holdedByPlayer = true;
        }
    }
}
