/*
 * Drives the player's rigidbody. Update checks ground contact, turns input into moveDirection,
 * picks drag and a smoothed moveSpeed, labels the state and handles jumping, and FixedUpdate turns
 * moveDirection and moveSpeed into acceleration forces. The public flags such as isSprinting,
 * isSliding and isCrouching are also written by other components (Sliding sets them), so speed,
 * drag and state follow those components too. A grapple launch sets activeGrapple, which stops the
 * normal movement force and switches to grapple drag. It applies a computed arc velocity after a
 * short delay and clears itself on the next collision or after a fixed timeout.
 */
using UnityEngine;

public class PlayerMovement : MonoBehaviour
{
    [SerializeField] private Transform orientation;

    [Header("Movement")]
    [SerializeField] private float moveSpeed = 6f; // Bewegungsgeschwindigkeit
    [SerializeField] public float airMultiplier = 0.4f; // Multiplikator für Bewegung in der Luft
    /// <summary>
    /// Turns moveSpeed into an acceleration for ForceMode.Acceleration; at walkSpeed 4 the ground
    /// push is 40 units per second squared, held in check by ground drag.
    /// </summary>
    private float movementMultiplier = 10f; // Multiplikator für Bewegung am Boden

    [Header("Speed")]
    [SerializeField] private float walkSpeed = 4f; // Gehgeschwindigkeit
    [SerializeField] private float sprintSpeed = 8f; // Sprintgeschwindigkeit
    [SerializeField] private float crouchSpeed = 2f; // Kriechgeschwindigkeit
    [SerializeField] private float slideSpeed = 10f; // Rutschgeschwindigkeit
    [SerializeField] private float acceleration = 10f; // Beschleunigung

    [Header("Jumping")]
    public float jumpForce = 5f; // Sprungkraft

    [Header("Drag")]
    [SerializeField] private float groundDrag = 6f; // Reibung am Boden
    [SerializeField] private float airDrag = 2f; // Reibung in der Luft
    /// <summary>
    /// Applied whenever activeGrapple is set, taking precedence over both ground and air drag.
    /// </summary>
    [SerializeField] private float grappleDrag;

    // Tastatureingaben
    private float horizontalMovement;
    private float verticalMovement;

    [Header("Ground Detection")]
    [SerializeField] private Transform groundCheck; // Referenz zum GroundCheck-Objekt
    [SerializeField] private float groundDistance = 0.2f; // Distanz zum Boden
    [SerializeField] private LayerMask groundMask; // LayerMask für den Boden
    public bool isGrounded { get; private set; } // Gibt an, ob der Spieler auf dem Boden steht

    [Header("debug")]
    [SerializeField] public bool isCrouching;
    [SerializeField] public bool isSprinting;
    [SerializeField] public bool isSliding;
    [SerializeField] public bool swinging;
    [SerializeField] public bool isOnBunnyHop;
    [SerializeField] public bool freeze;
    [SerializeField] public string state;

    public bool activeGrapple;

    public Vector3 moveDirection; // Bewegungsrichtung des Spielers

    private Rigidbody rb; // Rigidbody-Komponente des Spielers
    private CapsuleCollider capsuleCollider;
    private InputManager inputManager; // InputManager-Instanz
    private Transform cameraTransform;
    private Transform cameraPosition;

    // Referenzen zu den Bewegungs-Skripten
    private Climbing climbing;
    private WallRun wallRun;
    private Sliding sliding;
    private Slope slope;

    private void Start()
    {
        rb = GetComponent<Rigidbody>(); // Rigidbody-Komponente initialisieren
        rb.freezeRotation = true; // Rotation des Rigidbody einfrieren, um ungewollte Drehungen zu verhindern
        inputManager = InputManager.Instance; // Referenz zur InputManager-Instanz abrufen
        cameraTransform = Camera.main.transform; // Referenz zur Kamera-Komponente abrufen
        capsuleCollider = GetComponentInChildren<CapsuleCollider>();
        climbing = GetComponent<Climbing>(); // Referenz zum Climbing-Skript abrufen
        wallRun = GetComponent<WallRun>();
        sliding = GetComponent<Sliding>();
        slope = GetComponent<Slope>();
    }

    private void Update()
    {
        // Überprüfung, ob der Spieler auf dem Boden steht
        isGrounded = Physics.CheckSphere(groundCheck.position, groundDistance, groundMask);

        MyInput(); // Überprüfung der Tastatureingaben
        ControlDrag(); // Steuerung der Reibung
        ControlSpeed(); // Steuerung der Geschwindigkeit
        Freeze(); // Stillstand während des Greifhakens
        State(); // Steuerung der Zustände des Spielers

        // Überprüfung, ob der Spieler springen möchte und auf dem Boden ist
        if (inputManager.GetPlayerJumped() && isGrounded)
        {
            Jump();
        }
    }

    private void MyInput()
    {
        Vector2 movement = inputManager.GetPlayerMovement(); // Bewegungseingabe vom InputManager abrufen
        horizontalMovement = movement.x; // Horizontale Bewegung setzen
        verticalMovement = movement.y; // Vertikale Bewegung setzen

        // Berechnung der Bewegungsrichtung basierend auf der Orientierung
        moveDirection = orientation.forward * verticalMovement + orientation.right * horizontalMovement;
    }

    public void Jump()
    {
        if (isGrounded && !isCrouching && !isSliding)
        {
            // Vertical velocity is zeroed first, so the impulse gives the same jump height whether
            // the body was rising or falling.
            rb.velocity = new Vector3(rb.velocity.x, 0f, rb.velocity.z);
            rb.AddForce(transform.up * jumpForce, ForceMode.Impulse); // Sprung-Kraft nach oben anwenden
        }
    }

    private void ControlSpeed()
    {
        // Branch order sets priority: sprint beats crouch and slide, and freeze only zeroes speed
        // when none of those is set. Each Lerp closes acceleration*deltaTime of the gap; at 60 fps
        // that is about 0.17, so going from walk 4 toward sprint 8 gives about 4.67 after one
        // frame.
        if (isSprinting && !freeze)
        {
            moveSpeed = Mathf.Lerp(moveSpeed, sprintSpeed, acceleration * Time.deltaTime);
        }
        else if (isCrouching)
        {
            moveSpeed = Mathf.Lerp(moveSpeed, crouchSpeed, acceleration * Time.deltaTime);
        }
        else if (isSliding)
        {
            moveSpeed = Mathf.Lerp(moveSpeed, slideSpeed, acceleration * Time.deltaTime);
        }
        else if (freeze)
        {
            moveSpeed = 0;
        }
        else
        {
            moveSpeed = Mathf.Lerp(moveSpeed, walkSpeed, acceleration * Time.deltaTime);
        }
    }

    private void Sprint()
    {
        // Sprinting stays on once set: it remains true until movement input is exactly zero or
        // another component clears it, even after the sprint input is released.
        if (inputManager.GetPlayerSprinted() && !isCrouching && isGrounded && !isSliding)
        {
            isSprinting = true;
        }

        else if (inputManager.GetPlayerMovement().magnitude == 0)
        {
            isSprinting = false;
        }
    }

    private void Freeze()
    {
        if (freeze)
        {
            rb.velocity = Vector3.zero;
        }
    }

    private void State()
    {
        Sprint();

        // First match wins: grounded flat-ground cases are tested before grappling, climbing or
        // wall running. For example, a grounded player with activeGrapple set is labelled idle,
        // walk or sprint.
        if (inputManager.GetPlayerMovement().magnitude == 0 && !isCrouching && isGrounded && !slope.OnSlope() && !isSprinting && !isSliding)
        {
            state = "idle";
        }
        else if (isSprinting == false && !isCrouching && isGrounded && !slope.OnSlope() && !isSliding)
        {
            state = "walk";
        }
        else if (isSprinting && !isCrouching && isGrounded && !slope.OnSlope() && !isSliding)
        {
            state = "sprint";
        }
        else if (isCrouching && !slope.OnSlope() && !isSliding && isGrounded)
        {
            state = "crouch";
        }
        else if (activeGrapple)
        {
            state = "grappling";
        }
        else if (climbing.isClimbing)
        {
            state = "climbing";
        }
        else if (slope.OnSlope())
        {
            state = "onSlope";
        }
        else if (wallRun.isWallRunning)
        {
            state = "WallRun";
        }
        else if (isSliding)
        {
            state = "sliding";
        }
        else if (swinging)
        {
            state = "swinging";
        }
        else if (isOnBunnyHop)
        {
            state = "bunnyHop";
        }
        else if (freeze)
        {
            state = "freeze";
        }
        else
        {
            state = "air";
        }
    }

    private void ControlDrag()
    {
        // activeGrapple overrides grounding, so grappleDrag applies even while the player still
        // touches the ground.
        if (isGrounded && !activeGrapple)
        {
            rb.drag = groundDrag;
        }
        else if (activeGrapple)
        {
            rb.drag = grappleDrag;
        }
        else
        {
            rb.drag = airDrag;
        }
    }

    private void OnDrawGizmos()
    {
        Gizmos.color = Color.yellow;
        Gizmos.DrawWireSphere(groundCheck.position, groundDistance);
    }

    private void FixedUpdate()
    {
        MovePlayer(); // Bewegung des Spielers ausführen
    }

    private void MovePlayer()
    {
        // No input force is added during a grapple launch, so only physics and drag change the
        // velocity set by SetVelocity.
        if (activeGrapple) return;

        if (isGrounded && !slope.OnSlope())
        {
            rb.AddForce(moveDirection.normalized * moveSpeed * movementMultiplier, ForceMode.Acceleration);
        }
        else if (isGrounded && slope.OnSlope())
        {
            rb.AddForce(slope.GetSlopeMoveDirection(moveDirection) * moveSpeed * movementMultiplier, ForceMode.Acceleration);
        }
        else if (!isGrounded)
        {
            // In the air the force is scaled by airMultiplier; with 0.4 at walk speed this gives
            // 16 instead of 40.
            rb.AddForce(moveDirection.normalized * moveSpeed * movementMultiplier * airMultiplier, ForceMode.Acceleration);
        }
    }

    private Vector3 velocityToSet;
    /// <summary>
    /// Armed only when the launch velocity is actually applied, so a collision during the 0.1 s
    /// delay does not end the grapple.
    /// </summary>
    private bool enableMovementOnNextTouch;
    public void JumpToPosition(Vector3 targetPosition, float trajectoryHeight)
    {
        activeGrapple = true;

        velocityToSet = CalculateJumpVelocity(transform.position, targetPosition, trajectoryHeight);
        // Adding 1.5 times the horizontal part makes horizontal speed 2.5 times the computed arc
        // speed while vertical speed stays the same. Ignoring drag, the apex height is unchanged
        // but the body covers 2.5 times the horizontal distance.
        velocityToSet += new Vector3(velocityToSet.x * 1.5f, 0, velocityToSet.z * 1.5f);
        // Velocity is applied 0.1 s later, and ResetRestrictions at 1 s clears activeGrapple even
        // if no collision has happened.
        Invoke(nameof(SetVelocity), 0.1f);
        Invoke(nameof(ResetRestrictions), 1.0f);
    }

    private void SetVelocity()
    {
        enableMovementOnNextTouch = true;
        rb.velocity = velocityToSet;
    }

    public void ResetRestrictions()
    {
        activeGrapple = false;
    }

    private void OnCollisionEnter(Collision collision)
    {
        if (enableMovementOnNextTouch)
        {
            enableMovementOnNextTouch = false;
            ResetRestrictions();

            GetComponent<Grappling>().StopGrapple();
        }
    }

    /// <summary>
    /// Solves an arc that peaks trajectoryHeight above the start. Vertical speed sqrt(-2g·h)
    /// reaches the apex, and horizontal speed is the XZ distance divided by rise time plus fall
    /// time. With g = -9.81, h = 2, a rise of 1 and 10 units across: vy ≈ 6.26, time ≈ 0.64 + 0.45
    /// = 1.09 s, vxz ≈ 9.17. trajectoryHeight must be at least displacementY, or the fall-time root
    /// turns NaN.
    /// </summary>
    public Vector3 CalculateJumpVelocity(Vector3 startPoint, Vector3 endPoint, float trajectoryHeight)
    {
        float gravity = Physics.gravity.y;
        float displacementY = endPoint.y - startPoint.y;
        Vector3 displacementXZ = new Vector3(endPoint.x - startPoint.x, 0f, endPoint.z - startPoint.z);

        Vector3 velocityY = Vector3.up * Mathf.Sqrt(-2 * gravity * trajectoryHeight);
        Vector3 velocityXZ = displacementXZ / (Mathf.Sqrt(-2 * trajectoryHeight / gravity) + Mathf.Sqrt(2 * (displacementY - trajectoryHeight) / gravity));

        return velocityXZ + velocityY;
    }
}
