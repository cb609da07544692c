/*
 * Fires a grapple ray from the camera and freezes movement for a short delay. On a hit it then
 * launches the player on an arc toward the hit point and ends the grapple a second later. A miss
 * waits out the same delay and then cancels, and every end starts the cooldown that Update counts
 * down. The line renderer's end is fixed at the grapple point while LateUpdate keeps its start on
 * the gun tip.
 */
using UnityEngine;

public class Grappling : MonoBehaviour
{
    [Header("Reference")]
    private PlayerMovement playerMovement;
    public Transform cam;
    public Transform gunTip;
    public LayerMask WhatIsGrappleable;
    public LineRenderer lr;

    [Header("Grappling")]
    public float maxGrappleDistance;
    public float grappleDelayTime;
    public bool grappling;
    public float overshootYAxis;
    private Vector3 grapplePoint;


    [Header("CoolDown")]
    public float grapplingCd;
    private float grapplingCdTimer;

    private InputManager inputManager;
    private Transform cameraTransform;
    private Rigidbody rb;


    // Start is called before the first frame update
    void Start()
    {
        rb = GetComponent<Rigidbody>();
        playerMovement = GetComponent<PlayerMovement>();
        inputManager = InputManager.Instance;
        cameraTransform = Camera.main.transform;
    }

    // Update is called once per frame
    void Update()
    {
        if (inputManager.GetPlayerGrappled()) StartGrapple();

        if (grapplingCdTimer > 0) grapplingCdTimer -= Time.deltaTime;
    }

    void LateUpdate()
    {
        if (grappling)
            lr.SetPosition(0, gunTip.position);
    }

   

    private void StartGrapple()
    {
        // Ignored while cooling down or while a grapple is already in progress.
        if (grapplingCdTimer > 0 || grappling) return;

        grappling = true;

        playerMovement.freeze = true;

       
        
        if (Physics.Raycast(cam.position, cam.forward, out RaycastHit hit, maxGrappleDistance, WhatIsGrappleable))
        {
            lr.enabled = true;
            grapplePoint = hit.point;
            Invoke(nameof(ExecuteGrapple), grappleDelayTime);
        }
        else
        {
            // A miss uses the point at maxGrappleDistance along the view.
            grapplePoint = cam.position + cam.forward * maxGrappleDistance;

            Invoke(nameof(StopGrapple), grappleDelayTime);
        }


        lr.SetPosition(1, grapplePoint);


    }

    private void ExecuteGrapple()
    {
        playerMovement.freeze = false;

        Vector3 lowestPoint = new Vector3(transform.position.x, transform.position.y - 1f, transform.position.z);

        float grapplePointRelativeYPos = grapplePoint.y - lowestPoint.y;
        float highestPointOnArc = grapplePointRelativeYPos + overshootYAxis;

        // Targets below the feet get only the overshoot as arc height; with feet at y 2, a point
        // at y 10 and overshoot 2 give an apex of 10.
        if (grapplePointRelativeYPos < 0) highestPointOnArc = overshootYAxis;

        playerMovement.JumpToPosition(grapplePoint, highestPointOnArc);


        Invoke(nameof(StopGrapple), 1f);
    }

    public void StopGrapple()
    {
        playerMovement.freeze = false;

        grappling = false;

        // Cooldown restarts on every stop, whether the grapple hit or missed.
        grapplingCdTimer = grapplingCd;

        lr.enabled = false;
        
    }
    
}
