// The engine's part: builds the scene, then runs each line of standard input and prints the scene.
using System;
using System.Globalization;
using System.Linq;
using UnityEngine;

public static class Program {
    public const float Radius = 100.0f;
    /// <summary>
    /// Build sets this and Run and See write to it on every line, so Build has to run before Run,
    /// or this is null.
    /// </summary>
    static LeapUnityHandController device;

    /// <summary>
    /// Builds the scene once, then runs each input line in turn until ReadLine returns null at the
    /// end of input.
    /// </summary>
    public static void Main() {
        Build();
        string line;
        while ((line = Console.ReadLine()) != null) {
            Run(line);
        }
    }

    public static void Build() {
        // Empties the scene list and the started set and resets Time.time, so a second Build, as
        // each test makes, starts from nothing.
        Engine.Clear();
        var planet = Make("Planet", null, Vector3.zero);
        planet.AddComponent<RotationDriver>().angularVelocity = 10.0f;

        // The bullet prefab is an asset, not a body in the scene.
        var bullet = Make("Bullet", null, Vector3.zero);
        bullet.AddComponent<Rigidbody>();
        bullet.AddComponent<GravityDriver>().acceleration = 20.0f;
        // Every new GameObject adds itself to Engine.objects; taking the template out keeps it
        // from frames, physics and the report, while fireItem still holds it to be copied.
        Engine.objects.Remove(bullet);

        var player = Make("Player", null, new Vector3(0, Radius + 20.0f, 0));
        player.AddComponent<Rigidbody>();
        var control = player.AddComponent<PlayerControlDriver>();
        control.gravityTarget = planet;
        control.fireItem = bullet;
        control.surfaceHeight = Radius;

        var rig = Make("OVRCameraController", player, Vector3.zero);
        rig.AddComponent<OVRCameraController>();
        Make("CameraRight", rig, Vector3.zero);
        var plane = Make("Plane", rig, Vector3.zero);
        Display<ControllerDisplay>("ControllerDisplay", plane).playerObject = player;
        var distance = Display<DistanceDisplay>("DistanceDisplay", plane);
        distance.targetA = player;
        distance.targetB = planet;
        // With the player starting 120 from the planet's centre, the tests expect this bias to
        // give Distance:20.000km.
        distance.bias = -Radius;
        Display<IPDDisplay>("IPDDisplay", plane);
        var velocity = Display<VelocityDisplay>("VelocityDisplay", plane);
        velocity.target = player;
        velocity.accMovingAveragePeriod = 5;

        var reader = Make("LeapMotion", rig, Vector3.zero);
        var leap = reader.AddComponent<LeapMotionReader>();
        leap.displayPlane = plane;
        leap.enableControll = true;
        var hands = Make("HandController", reader, Vector3.zero);
        device = hands.AddComponent<LeapUnityHandController>();
        device.palms = new[] { Make("PalmRight", hands, Vector3.zero), Make("PalmLeft", hands, Vector3.zero) };

        // The marker lies 100 along x from the moon, so the launch runs along +x; the tests expect
        // (30, 0, -0.06) after one frame, the last being 3 × 0.02 toward the planet.
        var moon = Launched("Moon", new Vector3(0, 0, 300.0f), new Vector3(100.0f, 0, 300.0f), 30.0f, true);
        moon.gravityTarget = planet;
        moon.acceleration = 3.0f;
        moon.gameObject.AddComponent<HorizontalStabilizer>().gravityTarget = planet;
        var probe = Launched("Probe", new Vector3(-200.0f, 0, 0), new Vector3(-100.0f, 0, 100.0f), 10.0f, false);
        probe.gravityTarget = planet;
        probe.noAcceleration = true;
    }

    // A line: an optional count of frames, then axes (Name=value), keys held, buttons pressed and hands seen.
    public static void Run(string line) {
        // Null separators split on whitespace and empty entries are dropped, so a blank line runs
        // one frame with no input.
        var words = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries).ToList();
        var frames = 1;
        // For example, 25 Yaw=1 runs 25 frames, 0 runs none and only draws and reports, and Fire1
        // runs one.
        if (words.Count > 0 && int.TryParse(words[0], out frames)) {
            words.RemoveAt(0);
        } else {
            // A failed TryParse leaves frames at 0, so the default is set again.
            frames = 1;
        }
        // Input holds only what this line names; an axis left out reads 0.
        Input.axes.Clear();
        Input.keys.Clear();
        Input.buttonsDown.Clear();
        // A hand not named in the line counts as showing no fingers, though its palm keeps its
        // last pose.
        device.fingers[0] = device.fingers[1] = 0;
        foreach (var word in words) {
            var pair = word.Split('=');
            KeyCode key;
            // Order matters: hand words first, then other Name=value pairs as axes, then KeyCode
            // names (matched case-sensitively), and any other word is a button.
            if (pair.Length == 2 && pair[0].StartsWith("hand")) {
                // hand0=1,3,0,4,0,10,180 gives hand 0 and seven numbers; fewer numbers or a hand
                // beyond 1 throws in See.
                See(int.Parse(pair[0].Substring(4)), pair[1].Split(',').Select(Number).ToArray());
            } else if (pair.Length == 2) {
                Input.axes[pair[0]] = Number(pair[1]);
            } else if (Enum.TryParse(word, out key)) {
                Input.keys.Add(key);
            } else {
                Input.buttonsDown.Add(word);
            }
        }
        for (var i = 0; i < frames; i++) {
            Engine.Frame();
            // A button counts as pressed only in the line's first frame, while axes and keys hold
            // through all of them, so 2 Fire1 fires once.
            Input.buttonsDown.Clear();
        }
        Engine.DrawGizmos();
        // One line per object in scene order: name, position, Euler angles, then velocity, quoted
        // text and inactive where they apply.
        foreach (var g in Engine.objects) {
            var text = g.GetComponent<TextMesh>();
            Console.WriteLine("{0} {1} {2}{3}{4}{5}", g.name, g.transform.position, g.transform.rotation.eulerAngles,
                g.rigidbody != null ? " velocity " + g.rigidbody.velocity : "",
                text != null ? " \"" + text.text + "\"" : "", g.activeInHierarchy ? "" : " inactive");
        }
    }

    // fingers, x, y, z of the palm, then its Euler angles.
    static void See(int hand, float[] v) {
        device.fingers[hand] = (int)v[0];
        device.palms[hand].transform.localPosition = new Vector3(v[1], v[2], v[3]);
        // Quaternion.Euler turns z, then x, then y.
        device.palms[hand].transform.localRotation = Quaternion.Euler(v[4], v[5], v[6]);
    }

    static float Number(string s) {
        // Invariant culture, so 0.1 parses with a dot in any locale.
        return float.Parse(s, CultureInfo.InvariantCulture);
    }

    static GameObject Make(string name, GameObject parent, Vector3 position) {
        var g = new GameObject(name);
        if (parent != null) g.transform.parent = parent.transform;
        g.transform.localPosition = position;
        return g;
    }

    static T Display<T>(string name, GameObject plane) where T : MonoBehaviour, new() {
        var g = Make(name, plane, Vector3.zero);
        g.AddComponent<TextMesh>();
        return g.AddComponent<T>();
    }

    // A body launched by InitialVelocityDriver toward a marker, and pulled by its GravityDriver.
    static GravityDriver Launched(string name, Vector3 position, Vector3 marker, float magnitude, bool removeMarker) {
        var body = Make(name, null, position);
        body.AddComponent<Rigidbody>();
        var launch = body.AddComponent<InitialVelocityDriver>();
        // The marker is a root object of its own, so it stays in the scene and the report until
        // something destroys it.
        launch.toward = Make(name + "Marker", null, marker);
        launch.magnitude = magnitude;
        launch.removeTowardObject = removeMarker;
        return body.AddComponent<GravityDriver>();
    }
}
