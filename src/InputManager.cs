/*
 * Wraps the generated PlayerControls actions in a single shared instance that other components
 * fetch in their Start. Button queries return triggered, which is true only in the frame an action
 * is performed. The swinging helpers read held values every frame.
 */
using UnityEngine;

public class InputManager : MonoBehaviour
{
    public static InputManager Instance => _instance;
    private static InputManager _instance;


    private PlayerControls playerControls;

    private void Awake()
    {
        // A second copy destroys its GameObject and leaves the existing instance registered.
        if (_instance != null && _instance != this)
        {
            Destroy(gameObject);
        }
        else
        {
            _instance = this;
        }

        playerControls = new PlayerControls();

        // Hides the system cursor as soon as the manager wakes.
        Cursor.visible = false;

    }

    private void OnEnable()
    {
        playerControls.Enable();
    }

    private void OnDisable()
    {
        playerControls.Disable();
    }

    public Vector2 GetPlayerMovement()
    {
        return playerControls.Player.Movement.ReadValue<Vector2>();
    }

    public Vector2 GetMouseDelta()
    {
        return playerControls.Player.Look.ReadValue<Vector2>();
    }

    public bool GetPlayerJumped()
    {

        return playerControls.Player.Jump.triggered;

    }

    public bool GetPlayerSprinted()
    {
        return playerControls.Player.Sprint.triggered;
    }

    public bool GetPlayerCrouched()
    {
        return playerControls.Player.Crouch.triggered;
    }

    public bool GetPlayerGrappled()
    {
        return playerControls.Player.Grapple.triggered;
    }

    public bool GetPlayerSwingedKeyUp()
    {
        // Reports released whenever the swing value is below a full press.
        return playerControls.Player.Swinging.ReadValue<float>() < 1f;
    }

    public bool GetPlayerSwingedKeyDown()
    {
        return playerControls.Player.Swinging.triggered;
    }

    /// <summary>
    /// Reuses the Sprint binding as a held check, as the next two helpers do with Jump and Crouch.
    /// </summary>
    public bool GetPlayerSwingedGoToUpNumb1()
    {
        return playerControls.Player.Sprint.ReadValue<float>() > 0f;
    }
    public bool GetPlayerSwingedGoToUpNumb2()
    {
        return playerControls.Player.Jump.ReadValue<float>() > 0f;
    }

    public bool GetPlayerSwingedGoToDown()
    {
        return playerControls.Player.Crouch.ReadValue<float>() > 0f;
    }

}
