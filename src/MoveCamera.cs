/*
 * Snaps this object to the cameraPosition transform's position every frame.
 */
using UnityEngine;

public class MoveCamera : MonoBehaviour
{
    [SerializeField] private Transform cameraPosition;
    void Update()
    {
        transform.position = cameraPosition.position;
    }
}
