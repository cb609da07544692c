/*
 * Reads lines from standard input: "at X Y Z" puts the player there at rest; "N key..." runs N
 * frames of 1/60 s holding those keys (w a s d space shift c e q). After each line it prints the
 * player's state.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.InputSystem;

public static class Program
{
    private static readonly Dictionary<string, string> Keys = new Dictionary<string, string>
    {
        ["w"] = "<Keyboard>/w", ["a"] = "<Keyboard>/a", ["s"] = "<Keyboard>/s", ["d"] = "<Keyboard>/d",
        ["space"] = "<Keyboard>/space", ["shift"] = "<Keyboard>/leftShift", ["c"] = "<Keyboard>/c", ["e"] = "<Keyboard>/e", ["q"] = "<Keyboard>/q",
    };

    public static void Main()
    {
        CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
        GameObject player = Scene.Build();
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            if (line.Trim().Length > 0) Console.WriteLine(Run(player, line));
        }
    }

    // A key held on this line but not on the one before is pressed in its first frame.
    public static string Run(GameObject player, string line)
    {
        string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (words[0] == "at")
        {
            player.transform.position = new Vector3(Number(words[1]), Number(words[2]), Number(words[3]));
            player.GetComponent<Rigidbody>().velocity = Vector3.zero;
        }
        else
        {
            string unknown = words.Skip(1).FirstOrDefault(word => !Keys.ContainsKey(word));
            if (unknown != null) throw new ArgumentException($"unknown key '{unknown}'; keys: {string.Join(" ", Keys.Keys)}");

            foreach (var key in Keys) InputSystem.SetControl(key.Value, words.Contains(key.Key) ? 1f : 0f);
            for (int frame = int.Parse(words[0]); frame > 0; frame--) Engine.Frame(1f / 60f);
        }
        return Status(player);
    }

    private static float Number(string word) => float.Parse(word, CultureInfo.InvariantCulture);

    private static string Status(GameObject player)
    {
        var movement = player.GetComponent<PlayerMovement>();
        return $"t={Time.time:F2} state={movement.state} pos={player.transform.position} vel={player.GetComponent<Rigidbody>().velocity} " +
            $"grounded={movement.isGrounded} sprinting={movement.isSprinting} crouching={movement.isCrouching} sliding={movement.isSliding} " +
            $"climbing={player.GetComponent<Climbing>().isClimbing} grapple={movement.activeGrapple} wallRunning={player.GetComponent<WallRun>().isWallRunning} " +
            $"bunnyHop={movement.isOnBunnyHop} height={player.GetComponent<CapsuleCollider>().height:F2} fov={Camera.main.fieldOfView:F1} " +
            $"cameraY={Camera.main.transform.localPosition.y:F3} airMultiplier={movement.airMultiplier:F2}";
    }
}
