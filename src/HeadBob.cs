/*
 * Bobs the main camera vertically along a sine wave while the player moves, with speed and height
 * chosen by the movement state. When horizontal movement stops, the camera height snaps back to
 * zero.
 */
using UnityEngine;

public class HeadBob : MonoBehaviour
{
    [Header("headbolb Parameter")]
    [SerializeField] private float walkBobSpeed = 14f;
    [SerializeField] private float walkBobAmout = 0.05f;
    [SerializeField] private float sprintBobSpeed = 18f;
    [SerializeField] private float sprintBobAmout = 0.11f;
    [SerializeField] private float crouchBobSpeed = 8f;
    [SerializeField] private float crouchBobAmout = 0.025f;

    private float timer;

    private PlayerMovement playerMovement;
    private Crouch crouch;
    private Transform cameraTransform;

    void Start()
    {
        playerMovement = GetComponent<PlayerMovement>();
        crouch = GetComponent<Crouch>();
        cameraTransform = Camera.main.transform;
    }

    void Update()
    {
        headBob();
    }

    private void headBob()
    {
        // Skips bobbing only when airborne, not sliding and not mid-crouch.
        if (!playerMovement.isGrounded && playerMovement.state != "sliding" && !crouch.duringCrouchAnimation) return;

        if (Mathf.Abs(playerMovement.moveDirection.x) > 0.1f || Mathf.Abs(playerMovement.moveDirection.z) > 0.1f)
        {
            // States other than crouch, sprint and walk give zero speed and amplitude, leaving the
            // camera at height 0.
            timer += Time.deltaTime * (playerMovement.state == "crouch" ? crouchBobSpeed :
                                       playerMovement.state == "sprint" ? sprintBobSpeed :
                                       playerMovement.state == "walk" ? walkBobSpeed : 0);

            // Walking at speed 14 raises the camera by up to 0.05 units, with a period of about
            // 0.45 seconds.
            cameraTransform.localPosition = new Vector3(
                cameraTransform.localPosition.x,
                Mathf.Sin(timer) * (playerMovement.state == "crouch" ? crouchBobAmout :
                                    playerMovement.state == "sprint" ? sprintBobAmout :
                                    playerMovement.state == "walk" ? walkBobAmout : 0),
                cameraTransform.localPosition.z
            );
        }
        else
        {
            // The timer is kept, so bobbing resumes mid-cycle.
            cameraTransform.localPosition = new Vector3(cameraTransform.localPosition.x, 0, cameraTransform.localPosition.z);
        }
    }
}
