/*
 * Detects sloped ground with a downward ray of 1.5 units and projects directions onto that
 * surface, using the hit stored by the most recent OnSlope call.
 */
using UnityEngine;

public class Slope : MonoBehaviour
{
    private float playerHeight = 2f;
    private RaycastHit slopeHit;

    public bool OnSlope()
    {
        if (Physics.Raycast(transform.position, Vector3.down, out slopeHit, playerHeight / 2 + 0.5f))
        {
            if (slopeHit.normal != Vector3.up)
            {
                return true;
            }
            else
            {
                return false;
            }
        }
        return false;
    }

    public Vector3 GetSlopeMoveDirection(Vector3 direction)
    {
        return Vector3.ProjectOnPlane(direction, slopeHit.normal).normalized;
    }
}
