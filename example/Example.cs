// The example: it does the Unity editor's and engine's part, with plain objects for the art.
using System;
using System.Linq;
using UnityEngine;

/// <summary>
/// Builds the example scene in code and drives it frame by frame from text read on standard input,
/// printing every object after each input line.
/// </summary>
public static class Example
{
    // Builds the scene that the editor would hold and returns the player.
    public static GameObject BuildScene()
    {
        // Engine keeps the scene, coroutines, pending invokes and time in static fields, so each
        // build starts from an empty scene at time zero; without this, objects of an earlier build
        // would stay in Engine.Scene.
        Engine.Reset();
        // Bit 8 (256) matches target.layer = 8 below: Physics keeps an object when the mask
        // shifted right by its layer has bit 0 set, so 256 >> 8 = 1 keeps the target, while every
        // other object stays on layer 0 and is skipped.
        LayerMask targets = 1 << 8;
        GameObject player = new GameObject("Player");
        player.transform.position = new Vector3(0, 1, 0);
        Camera camera = player.AddComponent<Camera>();
        player.AddComponent<PlayerWeapons>();

        RPG rpg = player.AddComponent<RPG>();
        rpg.CameraModel = camera;
        rpg.RocketPrefab = Prefab("Rocket");
        rpg.rpgTip = Part("RPGTip", 0.5f, 0.8f, 1f);
        rpg.ImpactLayers = rpg.limitLayer = targets;

        Ring ring = player.AddComponent<Ring>();
        ring.CameraModel = camera;
        ring.RingCenter = Part("RingCenter", 0f, 0.5f, 1f);
        ring.LineRenderer = ring.RingCenter.AddComponent<LineRenderer>();
        ring.LineRenderer.enabled = false;
        ring.Pusher = Part("Pusher", 0f, 0.5f, 1f);
        ring.Pusher.AddComponent<Rigidbody>().isKinematic = true;
        ring.ImpactLayers = targets;

        Shotgun shotgun = player.AddComponent<Shotgun>();
        shotgun.CameraModel = camera;
        shotgun.ShotgunModel = Part("ShotgunModel", -0.5f, 0.8f, 0.5f);
        shotgun.bulletPrefab = Prefab("Bullet");
        shotgun.ShotgunTip = Part("ShotgunTip", -0.5f, 0.8f, 1f);
        shotgun.ImpactLayers = shotgun.limitLayer = targets;

        GameObject target = Part("Target", 0f, 1f, 30f);
        target.layer = 8;
        // A ray from the camera at (0, 1, 0) along z meets this radius-1 sphere at z = 30 - 1 =
        // 29.
        target.AddComponent<Collider>().radius = 1f;
        return player;
    }

    static GameObject Part(string name, float x, float y, float z)
    {
        GameObject part = new GameObject(name);
        part.transform.position = new Vector3(x, y, z);
        return part;
    }

    // a prefab is an asset, not an object of the scene
    static GameObject Prefab(string name)
    {
        GameObject prefab = new GameObject(name);
        prefab.AddComponent<Rigidbody>();
        // The GameObject constructor adds every object to Engine.Scene; taking the prefab out
        // keeps it from being updated, moved, hit or printed, and each Object.Instantiate copy is
        // added back.
        Engine.Scene.Remove(prefab);
        return prefab;
    }

    // Each line is a frame with the keys held in it; "wait N" plays N frames with nothing held.
    public static void Main()
    {
        PlayerWeapons pw = BuildScene().GetComponent<PlayerWeapons>();
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            // Only exactly two words starting with "wait" make a wait; "wait 5 x" holds three
            // keys, and int.Parse throws on a count that is not a number.
            bool wait = words.Length == 2 && words[0] == "wait";
            int frames = wait ? int.Parse(words[1]) : 1;
            // The line is split on spaces, so "mouse" stands for the two-word "mouse 0" that Input
            // reads for button 0: "2 mouse" holds key 2 and the left button.
            string[] held = wait ? new string[0] : words.Select(w => w == "mouse" ? "mouse 0" : w).ToArray();
            for (int i = 0; i < frames; i++)
            {
                Engine.Frame(1f / 60f, held);
            }
            Console.WriteLine($"t={Time.time:F2}s weapon={pw.getCurrentWeapon()}");
            foreach (GameObject g in Engine.Scene)
            {
                LineRenderer lineRenderer = g.GetComponent<LineRenderer>();
                Console.WriteLine($"  {g.name} at {g.transform.position} facing {g.transform.forward}" + (g.activeSelf ? "" : " hidden")
                    + (lineRenderer != null && lineRenderer.enabled ? $" line to {lineRenderer.GetPosition(1)}" : ""));
            }
        }
    }
}
