/*
 * First-person controller driven each frame by mouse, axes and buttons. Mouse X yaws the body,
 * mouse Y pitches the child camera, and the axes feed animator parameters plus a sideways
 * CharacterController move. Sprint doubles the animator's speed multiplier while draining the
 * Player's stamina. Jump, attack and defense are handed to the animator as bools, and jump height
 * is read back from it.
 */
using UnityEngine;

[RequireComponent(typeof(Animator))]
[RequireComponent(typeof(CharacterController))]
[RequireComponent(typeof(Player))]
public class PlayerController : MonoBehaviour
{

    public GameObject swingSound;

    private float _rotationY;
    private float _rotationX;
    private float _forward;
    private float _side;
    private float jumpCoef = 0.30f;
    public float Speed = 0.1f;
    public float SideSpeed = 0.05f;
    public float RotationSpeed = 10f;
    public float MovementSpeed = 10f;
    public int angleOfDefense = 60;
    private int angleOfView = 60;

    public Animator animator;
    private CharacterController charControl;
    private Player player;
    private Camera cam;

    private float DefaultAttackSpeedMultiplier = 0.5f;
    private bool canSprint = true;
    // Use this for initialization
    void Start()
    {
        animator = GetComponent<Animator>();
        charControl = GetComponent<CharacterController>();
        player = GetComponent<Player>();
        cam = GetComponentInChildren<Camera>();

    }

    // Update is called once per frame
    void Update()
    {
        if (player.currentStamina >= 10)
        {
            canSprint = true;
        }

        _rotationX += Input.GetAxis("Mouse X") * RotationSpeed;
        _rotationY += Input.GetAxis("Mouse Y") * RotationSpeed;
        _forward = Input.GetAxis("Vertical");
        _side = Input.GetAxis("Horizontal");
        animator.SetFloat("Speed", _forward);
        animator.SetFloat("Direction", _side);

        if (_forward > 0 && Input.GetKey(KeyCode.LeftShift) && canSprint && player.currentStamina > 0)
        {
            animator.SetFloat("SpeedMultiplier", 2.0f);
            // Drains 20 stamina per second of held sprint and mirrors the value on the Player's
            // slider.
            player.currentStamina -= Time.deltaTime * 20;
            player.stamina_slider.value = player.currentStamina;
        }
        // Releasing Shift or running dry resets the multiplier; below 10 stamina the latch locks
        // sprint until the check at the top of Update reopens it.
        if (!Input.GetKey(KeyCode.LeftShift) || player.currentStamina <= 0)
        {
            if (player.currentStamina < 10)
            {
                canSprint = false;
            }
            animator.SetFloat("SpeedMultiplier", 1.0f);
        }

        transform.localRotation = Quaternion.Euler(0f, _rotationX, 0f);

        // Pitch is held within ±60 degrees; past a limit the value is clamped, but the camera
        // keeps its last angle that frame, and at exactly 60 none of the branches moves it.
        if (_rotationY < angleOfView && _rotationY > -1 * (angleOfView))
        {
            cam.transform.localRotation = Quaternion.Euler(-1f * _rotationY, 0f, 0f);
        }
        else if (_rotationY > angleOfView)
        {
            _rotationY = angleOfView;
        }
        else if (_rotationY < -1 * angleOfView)
        {
            _rotationY = -1 * angleOfView;
        }
        // Strafing alone moves twice as far per step as strafing while also moving forward or
        // back.
        if (_forward == 0)
        {
            SideSpeed = 0.1f;
        }
        else
        {
            SideSpeed = 0.05f;
        }
        // For example, at 60 fps with fixedDeltaTime 0.02 the scale below is about 0.83, so a full
        // strafe at 0.05 moves about 0.042 units that frame.
        Vector3 sidemovement = transform.right * _side * SideSpeed;
        if (_side != 0 && !charControl.isGrounded)
        {
            sidemovement = transform.right * _side * SideSpeed + transform.up * (-0.05f);
        }
        // SideSpeed is the distance per 0.02 s physics step; Move stops at colliders.
        charControl.Move(sidemovement * (Time.deltaTime / Time.fixedDeltaTime));

        // JumpHeight is an animator float added straight to the position each frame, outside
        // CharacterController.Move, and scaled by 0.3.
        Vector3 jump = transform.up * animator.GetFloat("JumpHeight") * jumpCoef;
        transform.position += jump;
        // Jump is cleared every frame, so it stays true only for the frame the button went down
        // while grounded.
        animator.SetBool("Jump", false);
        if (Input.GetButtonDown("Jump") && charControl.isGrounded)
        {
            animator.SetBool("Jump", true);
        }

        // Attack only starts when a WeaponScript exists somewhere under the player.
        if (Input.GetMouseButtonDown(0) && GetComponentInChildren<WeaponScript>() != null)
        {
            animator.SetBool("Attack", true);
        }

        //Reset the anim to stop repeated attacks
        if (Input.GetMouseButtonUp(0) && GetComponentInChildren<WeaponScript>() != null)
        {
            animator.SetBool("Attack", false);
        }

        if (Input.GetMouseButtonDown(1))
        {
            animator.SetBool("Attack", false);
            animator.SetBool("Defense", true);
        }
        if (Input.GetMouseButtonUp(1))
        {
            animator.SetBool("Defense", false);
            if (Input.GetMouseButton(0) && GetComponentInChildren<WeaponScript>() != null)
            {
                animator.SetBool("Attack", true);
            }
        }
    }

    private void SetWeaponInactive()
    {
        GetComponentInChildren<WeaponScript>().active = false;
    }

    public bool isDefending()
    {
        // Reads a float the animator controller supplies rather than the Defense bool, so defense
        // counts only once that value passes 0.5.
        return animator.GetFloat("DefenseActive") > 0.5;
    }


    public void PlaySwingsound()
    {
        GetComponentInChildren<WeaponScript>().active = true;
        Instantiate(swingSound, transform);
    }

    public void setAttackSpeed(int speedStat)
    {
        // Dividing by 100.0f keeps the fraction: speedStat 50 gives 0.5 × 1.5 = 0.75, while 0
        // gives the 0.5 default.
        float newAttackSpeedMultiplier = DefaultAttackSpeedMultiplier * ((speedStat / 100.0f) + 1.0f);
        Debug.Log("New attackspeed modifier: " + newAttackSpeedMultiplier);
        animator.SetFloat("AttackspeedMultiplier", newAttackSpeedMultiplier);
    }


}
