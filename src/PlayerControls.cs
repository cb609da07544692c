/*
 * The player's input actions, in the shape that the Input System generates from an actions asset,
 * built in code: the map "Player" with Movement (WASD), Look (mouse delta), Jump, Sprint, Crouch,
 * Grapple and Swinging. InputManager enables it and reads the actions through Player.
 */
using UnityEngine.InputSystem;

public class PlayerControls
{
    private readonly InputActionMap player;
    private readonly InputAction movement;
    private readonly InputAction look;
    private readonly InputAction jump;
    private readonly InputAction sprint;
    private readonly InputAction crouch;
    private readonly InputAction grapple;
    private readonly InputAction swinging;

    public PlayerControls()
    {
        player = new InputActionMap("Player");

        movement = player.AddAction("Movement", InputActionType.Value);
        movement.AddCompositeBinding("2DVector")
            .With("Up", "<Keyboard>/w")
            .With("Down", "<Keyboard>/s")
            .With("Left", "<Keyboard>/a")
            .With("Right", "<Keyboard>/d");

        look = player.AddAction("Look", InputActionType.Value, "<Mouse>/delta");
        jump = player.AddAction("Jump", InputActionType.Button, "<Keyboard>/space");
        sprint = player.AddAction("Sprint", InputActionType.Button, "<Keyboard>/leftShift");
        crouch = player.AddAction("Crouch", InputActionType.Button, "<Keyboard>/c");
        grapple = player.AddAction("Grapple", InputActionType.Button, "<Keyboard>/e");
        swinging = player.AddAction("Swinging", InputActionType.Button, "<Keyboard>/q");
    }

    public PlayerActions Player => new PlayerActions(this);

    public void Enable()
    {
        player.Enable();
    }

    public void Disable()
    {
        player.Disable();
    }

    public struct PlayerActions
    {
        private readonly PlayerControls wrapper;

        public PlayerActions(PlayerControls wrapper)
        {
            this.wrapper = wrapper;
        }

        public InputAction Movement => wrapper.movement;
        public InputAction Look => wrapper.look;
        public InputAction Jump => wrapper.jump;
        public InputAction Sprint => wrapper.sprint;
        public InputAction Crouch => wrapper.crouch;
        public InputAction Grapple => wrapper.grapple;
        public InputAction Swinging => wrapper.swinging;
    }
}
