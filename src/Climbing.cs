/*
 * Vaults the player onto a surface seen ahead when jump is pressed, moving the transform to the
 * hit point over lerpDuration and tilting the camera midway. MoveToTarget advances the shared
 * elapsedTimeMove field, and cameraMove polls it to start the tilt-in halfway through.
 * MoveCameraEnd then waits for the tilt-in to finish before easing the tilt back to zero. The
 * camIsMoving and step flags keep each climb to one tilt cycle.
 */
using System.Collections;
using UnityEngine;


public class Climbing : MonoBehaviour
{
    [Header("Climbing Parameter")]
    [SerializeField] private LayerMask vaultLayerMask;
    [SerializeField] private Color raycastColor = Color.red;
    [SerializeField] private float raycastDistance = 3f;
    [SerializeField] private float lerpDuration = 1f;
    [SerializeField] public bool isClimbing;

    [Header("Camera Parameter")]
    [SerializeField] private Camera mainCamera;
    [SerializeField] private float camTilt;
    [SerializeField] private float camTiltTime;

    [Header("camera Debugging")]
    [SerializeField] public bool camIsMoving;
    [SerializeField] private bool cameraStepOne;
    [SerializeField] private bool cameraStepTwo;


    /// <summary>
    /// Current camera roll produced by the tilt coroutines, readable by other components.
    /// </summary>
    public float tilt { get; private set; }
    private Vector3 targetPosition;
    private float elapsedTimeMove;

    private InputManager inputManager;
    private PlayerMovement playerMovement;

    void Start()
    {
        inputManager = InputManager.Instance;
        mainCamera = Camera.main;
        playerMovement = GetComponent<PlayerMovement>();
    }

    void Update()
    {
        if (inputManager.GetPlayerJumped() && !isClimbing && Physics.Raycast(mainCamera.transform.position, mainCamera.transform.forward, out RaycastHit hit, raycastDistance, vaultLayerMask))
        {
            targetPosition = hit.point;

            if(playerMovement.state != "crouch")
            {
                // A crouching player does not start the climb even when the ray hits.
                StartCoroutine(MoveToTarget());
            }
            
        }

        cameraMove();
        Debug.DrawRay(mainCamera.transform.position, mainCamera.transform.forward * raycastDistance, raycastColor);
    }
    private IEnumerator MoveToTarget()
    {
        isClimbing = true;
        Vector3 startPosition = transform.position;

        while (elapsedTimeMove < lerpDuration)
        {
            float t = elapsedTimeMove / lerpDuration;
            transform.position = Vector3.Lerp(startPosition, targetPosition, t);

            elapsedTimeMove += Time.deltaTime;
            yield return null;
        }

        // Resetting here means cameraMove cannot fire again until the next climb advances the
        // timer past half.
        elapsedTimeMove = 0f;
        transform.position = targetPosition;
        // Pushes the player 0.4 units beyond the hit point along the camera's forward direction.
        transform.position += mainCamera.transform.forward * 0.4f;
        isClimbing = false;
        StartCoroutine(MoveCameraEnd());

    }

    private IEnumerator MoveCameraStart()
    {
        if (!cameraStepTwo)
        {
            cameraStepOne = true;
            float elapsedTime = 0f;

            while (elapsedTime < camTiltTime)
            {
                float t = elapsedTime / camTiltTime;
                tilt = Mathf.Lerp(0f, camTilt, t);
                elapsedTime += Time.deltaTime;
                yield return null;
            }
            cameraStepOne = false;
        }
    }

    private IEnumerator MoveCameraEnd()
    {
        while (cameraStepOne) yield return null;

        cameraStepTwo = true;
        float elapsedTime = 0f;

        while (elapsedTime < camTiltTime * 2)
        {
            // t reaches 2 by the end but Mathf.Lerp clamps it, so the tilt hits zero after
            // camTiltTime and stays there for the second half.
            float t = elapsedTime / camTiltTime;
            tilt = Mathf.Lerp(camTilt, 0f, t);
            elapsedTime += Time.deltaTime;
            yield return null;
        }
        cameraStepTwo = false;
        camIsMoving = false;
    }
    private void cameraMove()
    {
        // With lerpDuration 1 the tilt starts once the climb has run 0.5 seconds; camIsMoving
        // stays set until MoveCameraEnd ends.
        if (elapsedTimeMove >= lerpDuration / 2 && !camIsMoving)
        {
            StartCoroutine(MoveCameraStart());
            camIsMoving = true;
        }
    }
}
