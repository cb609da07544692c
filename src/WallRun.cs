/*
 * Runs along a wall: while a wall on the wall layer is beside the player, the player is off the
 * ground and forward input is held, isWallRunning is set, vertical speed is held at zero and a
 * force pushes the body along the wall in the direction the player faces.
 */
using UnityEngine;

public class WallRun : MonoBehaviour
{
    [Header("References")]
    [SerializeField] private Transform orientation;

    [Header("Wall Running")]
    [SerializeField] private LayerMask wallMask;
    [SerializeField] private float wallCheckDistance = 1f; // Länge der Strahlen zur Seite
    [SerializeField] private float wallRunForce = 20f;
    [SerializeField] public bool isWallRunning;

    private RaycastHit wallHit;
    private Rigidbody rb;
    private PlayerMovement playerMovement;
    private InputManager inputManager;

    void Start()
    {
        inputManager = InputManager.Instance;
        playerMovement = GetComponent<PlayerMovement>();
        rb = GetComponent<Rigidbody>();
    }

    void Update()
    {
        bool wallBeside = Physics.Raycast(transform.position, orientation.right, out wallHit, wallCheckDistance, wallMask)
            || Physics.Raycast(transform.position, -orientation.right, out wallHit, wallCheckDistance, wallMask);

        isWallRunning = wallBeside && !playerMovement.isGrounded && inputManager.GetPlayerMovement().y > 0;
    }

    void FixedUpdate()
    {
        if (!isWallRunning) return;

        rb.velocity = new Vector3(rb.velocity.x, 0f, rb.velocity.z);

        // Along the wall, turned toward where the player faces.
        Vector3 wallForward = Vector3.Cross(wallHit.normal, transform.up);
        if (Vector3.Dot(orientation.forward, wallForward) < 0) wallForward = -wallForward;

        rb.AddForce(wallForward * wallRunForce, ForceMode.Force);
    }
}
