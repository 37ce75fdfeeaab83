// The host's part: what the characters' animator controllers would play in Unity (clip timing,
// animation events, curves, root motion and the hand's pose during an attack). No game logic.
using UnityEngine;

public class Clip : MonoBehaviour
{
    public Transform hand;
    // The parameter that drives root motion: Speed for the player, Walk for an NPC.
    public string motion;
    public string[] startEvents;
    Animator animator;
    Vector3 rest;
    float attack = -1, shoot;

    void Start()
    {
        animator = GetComponent<Animator>();
        rest = hand.localPosition;
    }

    void Update()
    {
        if (animator.GetBool("Dead"))
        {
            animator.SetFloat("DeadBodyPosition", 0.3f);
        }
        else
        {
            transform.position += transform.forward * animator.GetFloat(motion) * animator.GetFloat("SpeedMultiplier") * 2 * Time.deltaTime;
        }
        animator.SetFloat("DefenseActive", animator.GetBool("Defense") ? 1 : 0);
        // The attack clip lasts 1 s at multiplier 1, and plays again while Attack stays raised.
        if (attack < 0 && animator.GetBool("Attack"))
        {
            attack = 0;
            foreach (string animationEvent in startEvents)
            {
                gameObject.SendMessage(animationEvent);
            }
        }
        if (attack >= 0)
        {
            attack += Time.deltaTime * animator.GetFloat("AttackspeedMultiplier");
            // The weapon first leaves what stands in front, then sweeps through it.
            hand.localPosition = attack < 0.5f ? rest + Vector3.up * 2 : new Vector3(0, rest.y, 1);
            if (attack >= 1)
            {
                attack = -1;
                hand.localPosition = rest;
                gameObject.SendMessage("SetWeaponInactive");
            }
        }
        animator.SetFloat("attackAnimationActive", attack < 0 ? 0 : 1);
        // While Shoot is raised, the bow clip sends shootArrow once a second.
        shoot = animator.GetBool("Shoot") ? shoot + Time.deltaTime : 0;
        if (shoot >= 1)
        {
            shoot = 0;
            gameObject.SendMessage("shootArrow");
        }
    }
}
