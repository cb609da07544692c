/*
 * Tests drive a freshly built player scene through text command lines and then check the player's
 * components, state label, collider height, camera and velocity. Each line goes to Program.Run,
 * either as "at" with three coordinates or as a count followed by held key names. Later lines act
 * on whatever state earlier lines left, so each test is an ordered scenario rather than a set of
 * independent checks.
 */
using System;
using UnityEngine;
using UnityEngine.InputSystem;
using Xunit;

// The engine stand-in is static, like Unity's: one scene at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test builds the example's scene and drives it with the example's input lines.
public class PlayerTests
{
    /// <summary>
    /// xUnit creates a new PlayerTests instance for every test method, so this initializer gives
    /// each test its own scene.
    /// </summary>
    private readonly GameObject player = Scene.Build();

    /// <summary>
    /// These properties fetch the component again on every read, so each assertion sees the values
    /// left by the most recent Run.
    /// </summary>
    private PlayerMovement Movement => player.GetComponent<PlayerMovement>();
    private Vector3 Position => player.transform.position;
    private Vector3 Velocity => player.GetComponent<Rigidbody>().velocity;
    private float Height => player.GetComponent<CapsuleCollider>().height;
    private Grappling Grappling => player.GetComponent<Grappling>();

    /// <summary>
    /// Lines are applied in the order given against the same player. A keyless line such as "1"
    /// releases every key.
    /// </summary>
    private void Run(params string[] lines)
    {
        foreach (string line in lines) Program.Run(player, line);
    }

    [Fact]
    public void WalkMovesAlongOrientationAndStopsIdle()
    {
        Run("10", "60 w");
        Assert.Equal("walk", Movement.state);
        // Holding only w moves the player along +z and leaves x within 0.01 of zero.
        Assert.True(Position.z > 3f && Math.Abs(Position.x) < 0.01f);

        Run("60");
        Assert.Equal("idle", Movement.state);
        Assert.True(Velocity.magnitude < 0.1f);
    }

    [Fact]
    public void SprintIsFasterAndEndsWhenInputStops()
    {
        // Sprint is reached by walking first and then adding shift. The assertion needs a forward
        // speed above 9.
        Run("10", "30 w", "60 w shift");
        Assert.True(Movement.isSprinting);
        Assert.Equal("sprint", Movement.state);
        Assert.True(Velocity.z > 9f);

        // A single keyless line is enough to clear the sprint flag.
        Run("1");
        Assert.False(Movement.isSprinting);
    }

    [Fact]
    public void JumpLiftsThePlayerIntoTheAir()
    {
        Run("10", "10 space");
        Assert.Equal("air", Movement.state);
        Assert.True(Position.y > 1.2f && Velocity.y > 0f);
    }

    [Fact]
    public void CrouchAwayFromTheOriginLowersCameraAndStandsAgain()
    {
        // Starting at (5, 1, 5) shows that the camera point keeps the player's x and z while it
        // drops below 1.
        Run("at 5 1 5", "10", "30 c");
        Assert.True(Movement.isCrouching);
        Assert.Equal("crouch", Movement.state);
        Assert.Equal(0.5f, Height);
        Vector3 camera = player.transform.Find("CameraPosition").position;
        Assert.True(Math.Abs(camera.x - 5f) < 0.01f && Math.Abs(camera.z - 5f) < 0.01f && camera.y < 1f);

        // A second c press after a release toggles the crouch off and restores the full height of
        // 2.
        Run("1", "30 c");
        Assert.False(Movement.isCrouching);
        Assert.Equal(2f, Height);
    }

    [Fact]
    public void JumpWhileCrouchingStandsUpInstead()
    {
        // Jump while crouched leaves vertical velocity at exactly 0. The following keyless run
        // must finish standing, with y at 1 to two decimals.
        Run("10", "30 c", "1 space");
        Assert.Equal(0f, Velocity.y);

        Run("30");
        Assert.False(Movement.isCrouching);
        Assert.Equal(2f, Height);
        Assert.Equal(1f, Position.y, 2);

        // Jump while the stand-up animation runs starts no second one.
        Run("30 c", "1", "1 c", "1 space", "30");
        Assert.False(Movement.isCrouching);
        Assert.Equal(2f, Height);
    }

    [Fact]
    public void CeilingKeepsTheCrouch()
    {
        // Walking crouched from (10, 1, 0) past z 12 puts the player where a second c press leaves
        // the crouch and the 0.5 height in place.
        Run("at 10 1 0", "10", "30 c", "400 w");
        Assert.True(Position.z > 12f);

        Run("1", "30 c");
        Assert.True(Movement.isCrouching);
        Assert.Equal(0.5f, Height);
    }

    [Fact]
    public void SlideLowersWidensViewAndStandsUp()
    {
        // The slide needs walk, then sprint, then c while still moving forward. It widens the
        // field of view past 70 and drops the camera point below its parent.
        Run("10", "30 w", "30 w shift", "30 w c");
        Assert.True(Movement.isSliding);
        Assert.Equal("sliding", Movement.state);
        Assert.Equal(0.5f, Height);
        Assert.True(Camera.main.fieldOfView > 70f);
        Assert.True(player.transform.Find("CameraPosition").localPosition.y < 0f);

        // Holding w alone ends both slide and crouch and restores the height.
        Run("60 w");
        Assert.False(Movement.isSliding || Movement.isCrouching);
        Assert.Equal(2f, Height);
    }

    [Fact]
    public void SlideEndingUnderTheCeilingGoesIntoCrouch()
    {
        // This slide starts at z -10 and ends past z 10, where it falls back into crouch instead
        // of standing.
        Run("at 10 1 -10", "10", "30 w", "20 w shift", "120 w c");
        Assert.True(Position.z > 10f);
        Assert.False(Movement.isSliding);
        Assert.True(Movement.isCrouching);
        Assert.Equal("crouch", Movement.state);
    }

    [Fact]
    public void JumpEndsASlide()
    {
        // Space during the slide must cancel it and give upward velocity. The keyless run
        // afterwards checks that the height still returns to 2.
        Run("10", "30 w", "30 w shift", "10 w c", "10 w space");
        Assert.False(Movement.isSliding);
        Assert.True(Velocity.y > 0f && Position.y > 1.2f);

        // The slide's down animation, cut short by the jump, does not finish later.
        Run("60");
        Assert.Equal(2f, Height);
    }

    [Fact]
    public void RampIsASlopeThatMovementClimbs()
    {
        // The start height is read after settling, so the rise of more than 0.3 comes from the
        // walk alone.
        Run("at 20 2.5 6", "30");
        float start = Position.y;
        Run("30 w");
        Assert.True(player.GetComponent<Slope>().OnSlope());
        Assert.Equal("onSlope", Movement.state);
        Assert.True(Position.y > start + 0.3f);
    }

    [Fact]
    public void VaultCarriesThePlayerOverTheWallAndTiltsTheCamera()
    {
        var climbing = player.GetComponent<Climbing>();
        Run("at 30 1 0", "10", "1 space");
        float maxTilt = 0f;
        bool labelled = false;
        // The loop checks after each single step, recording the highest tilt and whether the
        // climbing flag and the "climbing" label ever held together.
        for (int frame = 0; frame < 90; frame++)
        {
            Run("1");
            maxTilt = Math.Max(maxTilt, climbing.tilt);
            labelled |= climbing.isClimbing && Movement.state == "climbing";
        }
        Assert.True(labelled && maxTilt > 5f);
        Assert.False(climbing.isClimbing);
        Assert.Equal(0f, climbing.tilt);
        Assert.True(Position.z > 2.1f);

        // A tilt still rising when the climb ends is brought back down after it.
        Scene.Set(climbing, ("camTiltTime", 0.6f));
        Run("at 30 1 0", "10", "1 space", "150");
        Assert.Equal(0f, climbing.tilt);
        Assert.False(climbing.camIsMoving);
    }

    [Fact]
    public void GrappleHitShowsTheRopeFreezesThenLaunches()
    {
        LineRenderer rope = Grappling.lr;
        // A press of e at (60, 1, 0) shows the rope and freezes movement right away. After 5 more,
        // velocity is exactly zero. After 20 more, the launch has started.
        Run("at 60 1 0", "30 w", "1 w e");
        Assert.True(rope.enabled && Movement.freeze);

        Run("5");
        Assert.Equal(Vector3.zero, Velocity);

        Run("20");
        Assert.True(Movement.activeGrapple);
        Assert.Equal("grappling", Movement.state);
        Assert.True(Velocity.z > 15f && Velocity.y > 0f);

        Run("60");
        Assert.False(Movement.activeGrapple || Grappling.grappling || rope.enabled);
        Assert.True(Position.z > 10f);
    }

    [Fact]
    public void GrappleMissStopsAfterTheDelayAndCoolsDown()
    {
        // Here the press starts a grapple with the rope still hidden, which is the miss case.
        Run("10", "1 e");
        Assert.True(Grappling.grappling);
        Assert.False(Grappling.lr.enabled);

        // A second press during the delay is ignored and does not push the cooldown back.
        Run("11", "1 e", "9", "1 e");
        Assert.False(Grappling.grappling || Movement.freeze);

        // After the extra 60 the cooldown has passed, so e starts a new grapple.
        Run("60", "1 e");
        Assert.True(Grappling.grappling);
    }

    [Fact]
    public void CalculateJumpVelocityMatchesItsWorkedExample()
    {
        // The expected components are fixed to two decimals for this start, end and height.
        Vector3 velocity = Movement.CalculateJumpVelocity(Vector3.zero, new Vector3(10, 1, 0), 2f);
        Assert.Equal(6.26f, velocity.y, 2);
        Assert.Equal(9.17f, velocity.x, 2);
    }

    [Fact]
    public void BunnyHopPadBouncesAndEachHopRaisesAirMultiplierUntilGround()
    {
        Run("at 40 3 0", "60");
        Assert.True(Movement.isOnBunnyHop);
        Assert.Equal("bunnyHop", Movement.state);
        Assert.True(Position.y > 1.6f);

        // Staying on the pad keeps hopping, and the air multiplier climbs above 0.6.
        Run("120");
        Assert.True(Movement.airMultiplier > 0.6f);

        // Reaching ground at (45, 1, 0) clears the hop flag and resets the multiplier to exactly
        // 0.4.
        Run("at 45 1 0", "10");
        Assert.False(Movement.isOnBunnyHop);
        Assert.Equal(0.4f, Movement.airMultiplier);
    }

    [Fact]
    public void LongFallIsPulledFasterThanAirDragAllows()
    {
        // Dropping from y 60 gives more than 2 of air time and a fall faster than -5.2.
        Run("at 0 60 0", "240");
        Assert.True(player.GetComponent<LateUpdateGravity>().airTime > 2f);
        Assert.True(Velocity.y < -5.2f);
    }

    [Fact]
    public void HeadBobFollowsMovementAndRestsAtZero()
    {
        Run("10", "20 w");
        Assert.NotEqual(0f, Camera.main.transform.localPosition.y);

        Run("1");
        // One keyless line puts the camera's local y back to exactly 0.
        Assert.Equal(0f, Camera.main.transform.localPosition.y);
    }

    [Fact]
    public void CameraHolderFollowsTheCameraPosition()
    {
        Run("at 3 1 4", "30 w");
        Assert.Equal(player.transform.Find("CameraPosition").position, Camera.main.transform.parent.position);
    }

    [Fact]
    public void InputManagerIsASingleInstanceThatReadsEveryAction()
    {
        InputManager first = InputManager.Instance;
        Assert.False(first == null || Cursor.visible);
        // The freshly added duplicate compares equal to null, and Instance still refers to the
        // first manager.
        InputManager second = new GameObject("Second").AddComponent<InputManager>();
        Assert.True(second == null);
        Assert.Same(first, InputManager.Instance);

        // A delta of (3, 4) should read back with length 5, since sqrt(9 + 16) = 5.
        InputSystem.SetControl("<Mouse>/delta", new Vector2(3, 4));
        Run("1 w d q");
        // w plus d together read back with length 1, not 1.414.
        Assert.Equal(1f, first.GetPlayerMovement().magnitude, 3);
        Assert.Equal(5f, first.GetMouseDelta().magnitude);
        // q on its first held line counts as key down and not as key up.
        Assert.True(first.GetPlayerSwingedKeyDown());
        Assert.False(first.GetPlayerSwingedKeyUp());

        // Holding q on a second line no longer counts as key down, while the other actions read as
        // held.
        Run("1 w d q shift space c");
        Assert.False(first.GetPlayerSwingedKeyDown());
        Assert.True(first.GetPlayerSprinted() && first.GetPlayerJumped() && first.GetPlayerCrouched());
        Assert.True(first.GetPlayerSwingedGoToUpNumb1() && first.GetPlayerSwingedGoToUpNumb2() && first.GetPlayerSwingedGoToDown());
    }

    [Fact]
    public void WallRunHoldsHeightAlongTheWall()
    {
        Run("at 50 2 0", "30 w");
        Assert.True(player.GetComponent<WallRun>().isWallRunning);
        Assert.Equal("WallRun", Movement.state);
        // On the wall, vertical speed stays within 0.5 while forward speed exceeds 5.
        Assert.True(Math.Abs(Velocity.y) < 0.5f && Velocity.z > 5f);

        // Releasing w for one line ends the wall run.
        Run("1");
        Assert.False(player.GetComponent<WallRun>().isWallRunning);
    }
}
