/*
 * Toggles the player between standing and crouching by animating the capsule collider's height and
 * center and the camera anchor's local position over timeToCrouch. Update checks input and gates
 * every frame. It starts the CrouchStand coroutine only when ground is below, the player is not on
 * a slope, sprinting or sliding, and no animation is running. The coroutine picks its direction
 * from isCrouching and flips that flag only after finishing, so the flag holds the old state
 * throughout.
 */
using System.Collections;
using UnityEngine;

public class Crouch : MonoBehaviour
{
    

    [Header("Crouch parameter")]
    [SerializeField] private float crouchHeight = 0.5f;
    [SerializeField] private float standinghHeight = 2f;
    [SerializeField] private float timeToCrouch = 0.25f;
    [Space]
    [SerializeField] private Vector3 crouchingCenter = new Vector3(0, -0.5f, 0);
    [SerializeField] private Vector3 standingCenter = new Vector3(0, 0, 0);
    [Space]
    private Vector3 cameraStartPos;
    public Vector3 cameraTargetPos;
    public bool duringCrouchAnimation;
    


    [Header("Crouch Ground Detection")]
    [SerializeField] private LayerMask groundMask;



    private Transform cameraPosition;
    private InputManager inputManager;
    private CapsuleCollider capsuleCollider;
    private PlayerMovement playerMovement;
    private Transform cameraTransform;
    private Slope slope;

    void Start()
    {
        inputManager = InputManager.Instance;
        capsuleCollider = GetComponentInChildren<CapsuleCollider>();
        playerMovement = GetComponent<PlayerMovement>();
        slope = GetComponent<Slope>();
        cameraTransform = Camera.main.transform;
        // The camera anchor and both reference poses come from child objects found by name, so
        // those children must exist under this transform.
        cameraPosition = transform.Find("CameraPosition");
        cameraStartPos = transform.Find("CameraStartPosition").localPosition;
        cameraTargetPos = transform.Find("CameraCrouchTargetPosition").localPosition;
    }
    void Update()
    {
        crouch();
    }

    private void crouch()
    {
        FootCrouch();
        if (inputManager.GetPlayerCrouched() && !duringCrouchAnimation && FootCrouch() && !slope.OnSlope() && !playerMovement.isSprinting && 
            !playerMovement.isSliding) 
        {
            StartCoroutine(CrouchStand());
        }
        else if(inputManager.GetPlayerJumped() && !duringCrouchAnimation && FootCrouch() && !slope.OnSlope() && !playerMovement.isSprinting
             && playerMovement.isCrouching && !playerMovement.isSliding)
        {
            StartCoroutine(CrouchStand());
        }

        
       
    }

    private bool FootCrouch()
    {
        // The ray reaches one unit past the capsule height, cast straight down from the camera
        // against groundMask.
        float detectionDistance = capsuleCollider.height + 1f;
        if (Physics.Raycast(cameraTransform.position, Vector3.down, out RaycastHit hit, detectionDistance, groundMask))
        {
            Debug.DrawRay(cameraTransform.position, Vector3.down * detectionDistance, Color.green);
            return true;
        }
        else
        {
            Debug.DrawRay(cameraTransform.position, Vector3.down * detectionDistance, Color.green);
            return false;
        }
    }
    private IEnumerator CrouchStand()
    {
        // Standing up is cancelled when anything lies within one unit above the camera, so the
        // player stays crouched under low ceilings.
        if (playerMovement.isCrouching && Physics.Raycast(cameraTransform.position, Vector3.up, 1f)) yield break;

        duringCrouchAnimation = true;

        float timeElapsed = 0f;
        // Direction comes from the state before the toggle; with the defaults, standing at height
        // 2 crouches to 0.5 and passes 1.25 halfway, at 0.125 seconds.
        float targetHeight = playerMovement.isCrouching ? standinghHeight : crouchHeight;
        float currentHeight = capsuleCollider.height;
        Vector3 targetCenter = playerMovement.isCrouching ? standingCenter : crouchingCenter;
        Vector3 currentCenter = capsuleCollider.center;

        while (timeElapsed < timeToCrouch)
        {
            float lerpValue = timeElapsed / timeToCrouch;
            capsuleCollider.height = Mathf.Lerp(currentHeight, targetHeight, lerpValue);
            capsuleCollider.center = Vector3.Lerp(currentCenter, targetCenter, lerpValue);
            
            if(!playerMovement.isCrouching)
            {
                cameraPosition.localPosition = Vector3.Lerp(cameraStartPos, cameraTargetPos, lerpValue);
            }
            else
            {
                cameraPosition.localPosition = Vector3.Lerp(cameraTargetPos, cameraStartPos, lerpValue);
            }
            
            timeElapsed += Time.deltaTime;
            yield return null;
        }

        // The last loop step leaves lerpValue below 1, so height and center are set exactly to the
        // targets here.
        capsuleCollider.height = targetHeight;
        capsuleCollider.center = targetCenter;
        

        playerMovement.isCrouching = !playerMovement.isCrouching;
        duringCrouchAnimation = false;

    }
   
}
