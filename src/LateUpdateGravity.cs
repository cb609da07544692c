/*
 * Pulls vertical velocity toward -gravityMax once the player has stayed in the air or bunny-hop
 * state for airTimeMax seconds. Any other state resets the air timer.
 */
using UnityEngine;

public class LateUpdateGravity : MonoBehaviour
{
    private Rigidbody rb;
    private PlayerMovement playerMovement;

    [Header("Gravity")]
    public float gravityMax = 10f;
    public float gravityIncreaseRate = 0.5f;
    public float airTimeMax = 2f;
    public float airTime;
    void Start()
    {
        rb = GetComponent<Rigidbody>();
        playerMovement = GetComponent<PlayerMovement>();
    }

    void LateUpdate()
    {
        if (playerMovement.state == "air" || playerMovement.state == "bunnyHop")
        {
            airTime += Time.deltaTime;
            if (airTime >= airTimeMax)
            {
                float desiredGravity = -gravityMax;
                // At 60 frames per second with rate 0.5, each frame closes about 0.8 percent of
                // the gap to -gravityMax.
                float newYVelocity = Mathf.Lerp(rb.velocity.y, desiredGravity, gravityIncreaseRate * Time.deltaTime);
                rb.velocity = new Vector3(rb.velocity.x, newYVelocity, rb.velocity.z);
            }
        }
        else
        {
            airTime = 0f;
        }
    }
}
