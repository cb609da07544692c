/*
 * Builds what a Unity scene file would hold: the InputManager, the camera holder with the main
 * camera, the player with its scripts and child marks, and a level of boxes with a spot for each
 * job (README.md lists them). [SerializeField] fields get their values the way a scene gives them.
 */
using System.Reflection;
using UnityEngine;

public static class Scene
{
    public static GameObject Build()
    {
        // Reset comes first: it destroys every root object and clears the layer names, so a second
        // Build starts from an empty scene and the names added next are not wiped.
        Engine.Reset();
        // The list index is the layer number, so ground is 1, bunnyHop 2, vault 3, grapple 4 and
        // wall 5; every Mask and Box call below looks names up here, and an unknown name gives -1.
        Engine.layerNames.AddRange(new[] { "Default", "ground", "bunnyHop", "vault", "grapple", "wall" });

        // Made before the player, so its Awake and OnEnable have already run by the time the
        // player's scripts are added.
        new GameObject("InputManager").AddComponent<InputManager>();

        var cameraHolder = new GameObject("CameraHolder");
        // The only Camera built, so Camera.main returns it.
        Camera camera = Child(cameraHolder, "Main Camera", 0f).AddComponent<Camera>();

        var player = new GameObject("Player");
        // With the capsule's default height 2 and radius 0.5, a body at y 1 has the bottom of its
        // lower sphere at y 0, resting on top of the ground.
        player.transform.position = new Vector3(0, 1, 0);
        player.AddComponent<Rigidbody>();
        player.AddComponent<CapsuleCollider>();
        Transform orientation = Child(player, "Orientation", 0f).transform;
        // One unit below the body's centre: world y 0, the capsule's bottom.
        Transform groundCheck = Child(player, "GroundCheck", -1f).transform;
        Transform bunnyHopCheck = Child(player, "BunnyHopCheck", -1f).transform;
        Transform cameraPosition = Child(player, "CameraPosition", 0.6f).transform;
        Child(player, "CameraStartPosition", 0.6f);
        Child(player, "CameraCrouchTargetPosition", -0.3f);
        Child(player, "CameraSlideTargetPosition", -0.5f);
        GameObject gunTip = Child(player, "GunTip", 0.3f);

        // Fields are set right after AddComponent, which has already run Awake and OnEnable; Start
        // waits for the first Engine.Frame, so these values are in place for Start but not for
        // Awake.
        Set(cameraHolder.AddComponent<MoveCamera>(), ("cameraPosition", cameraPosition));
        // Mask("ground") is 1 << 1 = 2.
        Set(player.AddComponent<PlayerMovement>(), ("orientation", orientation), ("groundCheck", groundCheck), ("groundMask", Mask("ground")), ("grappleDrag", 1f));
        Set(player.AddComponent<Sliding>(), ("orientation", orientation), ("maxSlideTime", 1f), ("slideForce", 40f), ("raycastDistance", 1f),
            ("cam", camera), ("fov", 60f), ("slidingfov", 80f), ("slidingfovTime", 5f));
        Set(player.AddComponent<Crouch>(), ("groundMask", Mask("ground")));
        Set(player.AddComponent<Climbing>(), ("vaultLayerMask", Mask("vault")), ("camTilt", 10f), ("camTiltTime", 0.3f));
        player.AddComponent<Slope>();
        player.AddComponent<LateUpdateGravity>();
        Set(player.AddComponent<Grappling>(), ("cam", camera.transform), ("gunTip", gunTip.transform), ("WhatIsGrappleable", Mask("grapple")),
            ("lr", gunTip.AddComponent<LineRenderer>()), ("maxGrappleDistance", 25f), ("grappleDelayTime", 0.25f), ("overshootYAxis", 2f), ("grapplingCd", 1f));
        Set(player.AddComponent<BunnyHop>(), ("bunnyHopCheck", bunnyHopCheck), ("bunnyHopDistance", 0.3f), ("bunnyHopMask", Mask("bunnyHop")),
            ("forceBunnyHopJump", 8f), ("increase", 1.5f));
        player.AddComponent<HeadBob>();
        Set(player.AddComponent<WallRun>(), ("orientation", orientation), ("wallMask", Mask("wall")));

        // The level: the ground's top is y 0; the player faces +z from each spot.
        Box("Ground", "ground", new Vector3(0, -0.5f, 0), new Vector3(200, 1, 200));
        // Its underside is at y 1.3, below the top of a standing capsule at y 2, and it covers x 8
        // to 12 and z 10 to 40.
        Box("Ceiling", "Default", new Vector3(10, 1.55f, 25), new Vector3(4, 0.5f, 30));
        // Euler(-20, 0, 0) tips the box's +z up by 20 degrees, so its top face meets the ground
        // near z 2.36 and climbs toward +z.
        Box("Ramp", "ground", new Vector3(20, 1.58f, 8.17f), new Vector3(4, 1, 12)).transform.rotation = Quaternion.Euler(-20, 0, 0);
        // Top at y 2; its faces are at z 1.9 and 2.1, in front of the spot at x 30.
        Box("VaultWall", "vault", new Vector3(30, 1, 2), new Vector3(4, 2, 0.2f));
        // Top at y 0.5.
        Box("BunnyHopPad", "bunnyHop", new Vector3(40, 0.25f, 0), new Vector3(3, 0.5f, 3));
        // Its inner face is at x 50.75 and covers y 0 to 6 and z -5 to 25, so WallRun's one-unit
        // side rays reach it from x 49.75 on.
        Box("RunWall", "wall", new Vector3(51, 3, 10), new Vector3(0.5f, 6, 30));
        // Reaches from y 0 to 10.
        Box("GrapplePillar", "grapple", new Vector3(60, 5, 15), new Vector3(2, 10, 2));

        return player;
    }

    /// <summary>
    /// The child gets no rotation, so its world y is the parent's y plus height.
    /// </summary>
    private static GameObject Child(GameObject parent, string name, float height)
    {
        var child = new GameObject(name);
        child.transform.parent = parent.transform;
        child.transform.localPosition = new Vector3(0, height, 0);
        return child;
    }

    private static GameObject Box(string name, string layer, Vector3 position, Vector3 size)
    {
        var box = new GameObject(name) { layer = LayerMask.NameToLayer(layer) };
        box.transform.position = position;
        box.AddComponent<BoxCollider>().size = size;
        return box;
    }

    /// <summary>
    /// Each layer number becomes one bit: wall, layer 5, gives 32.
    /// </summary>
    private static LayerMask Mask(string layer) => 1 << LayerMask.NameToLayer(layer);

    public static void Set(Component component, params (string field, object value)[] values)
    {
        foreach (var (field, value) in values)
        {
            // Finds private [SerializeField] fields as well; a name the type lacks makes GetField
            // return null so SetValue throws, and a value of the wrong type makes SetValue throw
            // too.
            component.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(component, value);
        }
    }
}
