/*
 * Runs a timed slide. A crouch press while sprinting and grounded sets PlayerMovement.isSliding,
 * shrinks the capsule collider and lowers the camera in a coroutine, and FixedUpdate pushes the
 * body with slideForce until the timer runs out or a jump ends the slide. Ending the slide clears
 * the flag and animates back to standing. If a ray above the camera hits something, the camera
 * instead moves to the Crouch component's target and isCrouching is set. The field of view widens
 * while sliding fast and eases back otherwise.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Sliding : MonoBehaviour
{
    #region variables

    [Header("References")]
    [SerializeField] public Transform orientation;
    [SerializeField] private Rigidbody rb;
    [SerializeField] private PlayerMovement playerMovement;
    [SerializeField] private Slope slope;

    [Header("Sliding")]
    [SerializeField] public float maxSlideTime;
    [SerializeField] public float slideForce;
    /// <summary>
    /// Counts down from maxSlideTime and is reset by each StartSlide; only sliding on flat ground
    /// uses it up.
    /// </summary>
    [SerializeField] private float slideTimer;
    [Space]
    [SerializeField] private float jumpForce = 10f;

    [Header("Parameter")]
    [SerializeField] private float raycastDistance;
    [SerializeField] private Color raycastColor = Color.red;

    [Header("Camera")]
    [SerializeField] private Camera cam;
    [SerializeField] private float fov;
    [SerializeField] private float slidingfov;
    [SerializeField] private float slidingfovTime;

    [Header("animation")]
    [SerializeField] public float timeToSlideAnimDown = 0.5f; // Zeit für die Kameranimation
    [SerializeField] public float timeToSlideAnimStand = 0.25f;
    [SerializeField] public float timeToSlideAnimCrouch = 0.1f;
    /// <summary>
    /// True while the down or stand animation runs, which blocks a new slide from starting
    /// mid-animation.
    /// </summary>
    [SerializeField] private bool duringSlideAnimation = false; // zeigt an, ob die Kamerabewegung stattfindet
    [Space]
    [SerializeField] private float slideHeight = 0.5f; // Zielhöhe für den Kollider im rutschenden Zustand
    [SerializeField] private float standinghHeight = 2f;
    [Space]
    [SerializeField] private Vector3 slidingCenter = new Vector3(0f, -0.5f, 0f);
    [SerializeField] private Vector3 standingCenter = new Vector3(0f, 0f, 0f);

    private Vector3 cameraStartPos;
    private Vector3 cameraSlideTargetPos;

    private Transform cameraPosition;

    // Variablen zur Speicherung der horizontalen und vertikalen Eingaben
    private float horizontalInput;
    private float verticalInput;



    #endregion

    private InputManager inputManager;
    private Crouch crouch;

    private CapsuleCollider capsuleCollider;
    private Transform cameraTransform;

    private void Start()
    {
        inputManager = InputManager.Instance;
        rb = GetComponent<Rigidbody>();
        playerMovement = GetComponent<PlayerMovement>();
        slope = GetComponent<Slope>();
        crouch = GetComponent<Crouch>();

        capsuleCollider = GetComponentInChildren<CapsuleCollider>();

        cameraTransform = Camera.main.transform;

        // Child transforms with these exact names must exist; the two camera positions are read
        // once here and not tracked afterwards.
        cameraStartPos = transform.Find("CameraStartPosition").localPosition; // Startposition der Kamera
        cameraSlideTargetPos = transform.Find("CameraSlideTargetPosition").localPosition; // Zielposition der Kamera fürs Rutschen
        cameraPosition = transform.Find("CameraPosition");
    }

    private void Update()
    {
        // Eingaben für horizontale und vertikale Bewegungen abrufen
        Vector2 movement = inputManager.GetPlayerMovement();
        horizontalInput = movement.x;
        verticalInput = movement.y;

        // A slide needs the player to be sprinting and grounded already, and PlayerMovement only
        // grants sprinting on the ground while not crouching.
        if (inputManager.GetPlayerCrouched() && !duringSlideAnimation && playerMovement.isSprinting && playerMovement.isGrounded)
        {
            StartSlide();
        }
        else if (inputManager.GetPlayerJumped() && playerMovement.isSliding)
        {
            // StopSlide runs first so the stand-up animation starts; vertical velocity is then
            // zeroed so the impulse gives a consistent height.
            StopSlide();
            rb.velocity = new Vector3(rb.velocity.x, 0f, rb.velocity.z);
            rb.AddForce(transform.up * jumpForce, ForceMode.Impulse); // Sprung-Kraft nach oben anwenden
        }

        // The field of view eases toward slidingfov only while sliding at 8 units per second or
        // more, and back to fov otherwise, closing slidingfovTime*deltaTime of the gap each frame.
        if (playerMovement.isSliding && rb.velocity.magnitude >= 8f)
        {
            cam.fieldOfView = Mathf.Lerp(cam.fieldOfView, slidingfov, slidingfovTime * Time.deltaTime);
        }
        else
        {
            cam.fieldOfView = Mathf.Lerp(cam.fieldOfView, fov, slidingfovTime * Time.deltaTime);
        }

        if (playerMovement.isSliding) Debug.DrawRay(cameraPosition.position, cameraPosition.up * raycastDistance, raycastColor); // Draw raycast upward
    }

    private void FixedUpdate()
    {
        if (playerMovement.isSliding) SlidingMovement();
    }

    private void StartSlide()
    {
        // isSliding is set before the coroutine starts because SlideAnimationDown reads it to pick
        // slide targets. Clearing isSprinting also lets PlayerMovement steer its speed toward
        // slideSpeed.
        playerMovement.isSliding = true;
        playerMovement.isSprinting = false;


        StartCoroutine(nameof(SlideAnimationDown));

        slideTimer = maxSlideTime;
    }

    private void SlidingMovement()
    {
        // Berechnung der Bewegungsrichtung basierend auf den Eingaben und der Orientierung
        Vector3 inputDirection = orientation.forward * verticalInput + orientation.right * horizontalInput;

        // The timer only runs down on flat ground, so a slide down a slope lasts until the body
        // leaves the slope. With zero input the normalized direction is zero and no force is
        // added, but the timer still runs. Time.deltaTime here returns the fixed timestep because
        // this runs from FixedUpdate.
        if (!slope.OnSlope())
        {
            // Anwendung der Rutsch-Kraft in Bewegungsrichtung
            rb.AddForce(inputDirection.normalized * slideForce, ForceMode.Force);

            // Rutschzeit abnehmen
            slideTimer -= Time.deltaTime;
        }
        else
        {
            rb.AddForce(slope.GetSlopeMoveDirection(inputDirection) * slideForce, ForceMode.Force);
        }

        // Wenn die Rutschzeit abgelaufen ist, das Rutschen beenden
        if (slideTimer <= 0)
        {
            StopSlide();
        }
    }

    private void StopSlide()
    {
        // Clearing the flag first makes SlideAnimationStand pick the standing height, center and
        // camera position.
        playerMovement.isSliding = false;

        StartCoroutine(SlideAnimationStand());
    }

    private IEnumerator SlideAnimationDown()
    {
        duringSlideAnimation = true;

        float timeElapsed = 0f; // Verstrichene Zeit

        // Targets are fixed when the coroutine starts, taken from the current flag and collider.
        // The loop stops before lerpValue reaches 1, so the end values are set exactly afterwards.
        // With timeToSlideAnimDown 0.5 and height going from 2 to 0.5, after 0.25 s lerpValue is
        // 0.5 and the height is 1.25.
        float targetHeight = playerMovement.isSliding ? slideHeight : standinghHeight; // Zielhöhe basierend darauf, ob der Spieler rutscht
        float currentHeight = capsuleCollider.height;

        Vector3 targetCenter = playerMovement.isSliding ? slidingCenter : standingCenter;
        Vector3 currentCenter = capsuleCollider.center;

        Vector3 ending = playerMovement.isSliding ? cameraSlideTargetPos : cameraStartPos;

        while (timeElapsed < timeToSlideAnimDown)
        {
            float lerpValue = timeElapsed / timeToSlideAnimDown; // wie weit der Prozess zur Animation ist (z.b. Tick 1 = 0%, Tick 100 = 100%)

            capsuleCollider.height = Mathf.Lerp(currentHeight, targetHeight, lerpValue); // Kollider anpassen
            capsuleCollider.center = Vector3.Lerp(currentCenter, targetCenter, lerpValue);

            // Kamera Position berechnen
            if (playerMovement.isSliding)
            {
                cameraPosition.localPosition = Vector3.Lerp(cameraStartPos, cameraSlideTargetPos, lerpValue);
            }
            else
            {
                cameraPosition.localPosition = Vector3.Lerp(cameraSlideTargetPos, cameraStartPos, lerpValue);
            }

            timeElapsed += Time.deltaTime;

            yield return null;
        }

        // Sicherstellen, dass die Position genau auf dem Ziel ist
        capsuleCollider.height = targetHeight; // Höhe des Kolliders anpassen
        capsuleCollider.center = targetCenter;
        cameraPosition.localPosition = ending; // Kamera Position anpassen

        duringSlideAnimation = false;
    }

    private IEnumerator SlideAnimationStand()
    {
        // A hit within raycastDistance straight up from the camera sends the player into a crouch
        // instead, leaving the collider at its slide height and center.
        if (Physics.Raycast(cameraTransform.position, Vector3.up, raycastDistance))
        {
            StartCoroutine(SlideAnimationCrouch()); // wenn Obstacle dann crouch Animation
            yield break; // End Coroutine
        }

        // A down animation still running would finish after this one and leave the slide height.
        StopCoroutine(nameof(SlideAnimationDown));
        duringSlideAnimation = true;

        float timeElapsed = 0f; // Verstrichene Zeit

        float targetHeight = playerMovement.isSliding ? slideHeight : standinghHeight; // Zielhöhe basierend darauf, ob der Spieler rutscht
        float currentHeight = capsuleCollider.height;

        Vector3 targetCenter = playerMovement.isSliding ? slidingCenter : standingCenter;
        Vector3 currentCenter = capsuleCollider.center;

        Vector3 ending = playerMovement.isSliding ? cameraSlideTargetPos : cameraStartPos;

        // Same interpolation as SlideAnimationDown, but over timeToSlideAnimStand.
        while (timeElapsed < timeToSlideAnimStand)
        {
            float lerpValue = timeElapsed / timeToSlideAnimStand; // wie weit der Prozess zur Animation ist (z.b. Tick 1 = 0%, Tick 100 = 100%)

            capsuleCollider.height = Mathf.Lerp(currentHeight, targetHeight, lerpValue); // Kollider anpassen
            capsuleCollider.center = Vector3.Lerp(currentCenter, targetCenter, lerpValue);

            // Kamera Position berechnen
            if (playerMovement.isSliding)
            {
                cameraPosition.localPosition = Vector3.Lerp(cameraStartPos, cameraSlideTargetPos, lerpValue);
            }
            else
            {
                cameraPosition.localPosition = Vector3.Lerp(cameraSlideTargetPos, cameraStartPos, lerpValue);
            }

            timeElapsed += Time.deltaTime;

            yield return null;
        }

        // Sicherstellen, dass die Position genau auf dem Ziel ist
        capsuleCollider.height = targetHeight; // Höhe des Kolliders anpassen
        capsuleCollider.center = targetCenter;
        cameraPosition.localPosition = ending; // Kamera Position anpassen

        duringSlideAnimation = false;
    }

    private IEnumerator SlideAnimationCrouch()
    {
        Debug.Log("start slide to crouch");

        float timeElapsed = 0f; // Verstrichene Zeit

        while (timeElapsed < timeToSlideAnimCrouch)
        {
            float lerpValue = timeElapsed / timeToSlideAnimCrouch; // wie weit der Prozess zur Animation ist (z.b. Tick 1 = 0%, Tick 100 = 100%)

            // Only the camera moves here, from the slide camera target to the Crouch component's
            // cameraTargetPos.
            cameraPosition.localPosition = Vector3.Lerp(cameraSlideTargetPos, crouch.cameraTargetPos, lerpValue);

            timeElapsed += Time.deltaTime;

            yield return null;
        }

        cameraPosition.localPosition = crouch.cameraTargetPos;

        // Set only after the camera arrives, so PlayerMovement's crouch speed and crouch state
        // take over at the end of the animation.
        playerMovement.isCrouching = true;
    }
}
