/*
 * Launches the player upward each time it lands on a bunny-hop surface, and multiplies the air
 * control multiplier with every consecutive hop. Collision callbacks arm a touch flag, and Update
 * fires the impulse when the sphere check also overlaps the mask. Landing on ordinary ground
 * resets the hop count and the multiplier.
 */
using UnityEngine;

public class BunnyHop : MonoBehaviour
{
    [Header("BunnyHop Parameter")]
    [SerializeField] private Transform bunnyHopCheck;
    [SerializeField] private float bunnyHopDistance;
    [SerializeField] private LayerMask bunnyHopMask;
    [SerializeField] private float forceBunnyHopJump;
    [SerializeField] private float increase;
    [SerializeField] private int jump;
    [SerializeField] private bool touch;
    /// <summary>
    /// Value restored to the movement's air multiplier whenever the player is grounded outside a
    /// hop.
    /// </summary>
    private float originalAirMultiplier = 0.4f;

    private int previousJump;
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
        if (CheckBunnyHop() && touch)
        {
            playerMovement.isOnBunnyHop = true;
            rb.AddForce(transform.up * forceBunnyHopJump, ForceMode.Impulse);
            jump++;
            // Disarming here stops the impulse from repeating every frame until a fresh collision
            // enter.
            touch = false;
        }
        else if (playerMovement.isGrounded)
        {
            playerMovement.isOnBunnyHop = false;
            jump = 0;
            playerMovement.airMultiplier = originalAirMultiplier;
        }

        BunnyhopAir();
    }

    bool CheckBunnyHop()
    {
        return Physics.CheckSphere(bunnyHopCheck.position, bunnyHopDistance, bunnyHopMask);
    }

    private void BunnyhopAir()
    {
        // True only in the frame jump was incremented; with increase 1.2 the multiplier goes 0.4,
        // 0.48, 0.576 over two hops.
        if (jump == previousJump + 1)
        {
            playerMovement.airMultiplier *= increase;
        }

        previousJump = jump;
    }

    private void OnCollisionEnter(Collision collision)
    {
        if (collision.gameObject.layer == LayerMask.NameToLayer("bunnyHop"))
        {
            touch = true;
        }
    }

    private void OnCollisionExit(Collision collision)
    {
        if (collision.gameObject.layer == LayerMask.NameToLayer("bunnyHop"))
        {
            touch = false;
        }
    }
}
