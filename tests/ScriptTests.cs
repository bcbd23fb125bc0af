// Each test builds the example's scene, gives it input lines as a user would and checks what the scripts did.
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class ScriptTests {
    /// <summary>
    /// xUnit makes a new instance per test, so Build rebuilds the static scene before each; Engine,
    /// Input, Time and Console.Out are shared, hence no parallel runs.
    /// </summary>
    public ScriptTests() {
        Program.Build();
    }

    static GameObject Player { get { return GameObject.Find("Player"); } }
    static PlayerControlDriver Driver { get { return Player.GetComponent<PlayerControlDriver>(); } }
    static Transform Plane { get { return GameObject.Find("Plane").transform; } }

    static string Text(string name) {
        return GameObject.Find(name).GetComponent<TextMesh>().text;
    }

    static void Near(Vector3 expected, Vector3 actual, float tolerance = 1e-4f) {
        Assert.True((expected - actual).magnitude < tolerance, "was " + actual.x + ", " + actual.y + ", " + actual.z);
    }

    // What the lines print: their Debug.Log, gizmo lines and reports.
    static string Output(string line) {
        var writer = new StringWriter();
        var console = Console.Out;
        // Restored in finally, so a throwing Run still leaves Console.Out as it was.
        Console.SetOut(writer);
        try {
            Program.Run(line);
        } finally {
            Console.SetOut(console);
        }
        return writer.ToString();
    }

    [Fact]
    public void ThrustRunsAlongForwardRightAndUp() {
        // The expected values imply 0.6 per unit of axis per frame: 0.1 gives 0.06 on z, and 0.05
        // gives 0.03 on x and on y.
        Program.Run("Vertical=0.1 Horizontal=0.05 Up=0.05");
        Near(new Vector3(0.03f, 0.03f, 0.06f), Player.rigidbody.velocity);
    }

    [Theory]
    [InlineData("Yaw=1", 0, 0, 45, 0)]
    [InlineData("Pitch=1", 0, 45, 0, 0)]
    [InlineData("Roll=1", 0, 0, 0, 45)]
    [InlineData("Roll=1", 90, 0, 90, 45)]
    public void TurnsAt90DegreesASecondPerUnitAboutItsOwnAxes(string axis, float yaw, float x, float y, float z) {
        // Turns are compared through a rotated vector, so q and -q count as the same; 25 frames of
        // 0.02 s at 90° a second make 45°, and the last case rolls about the player's own z after
        // a 90° yaw.
        Player.transform.rotation = Quaternion.Euler(0, yaw, 0);
        Program.Run("25 " + axis);
        var v = new Vector3(1, 2, 3);
        Near(Quaternion.Euler(x, y, z) * v, Player.transform.rotation * v, 1e-3f);
    }

    [Fact]
    public void ThrustFactorIs1AlongTheMotionAnd5AgainstItAndBrakeKeeps80Percent() {
        // Two frames give 2 × 0.03; against the motion 5 × 0.03 is taken, 0.06 - 0.15 = -0.09; a
        // braked frame keeps 0.8 × -0.09 = -0.072.
        Program.Run("2 Vertical=0.05");
        Near(new Vector3(0, 0, 0.06f), Player.rigidbody.velocity);
        Program.Run("Vertical=-0.05");
        Near(new Vector3(0, 0, -0.09f), Player.rigidbody.velocity);
        Program.Run("Brake=1");
        Near(new Vector3(0, 0, -0.072f), Player.rigidbody.velocity);
    }

    [Fact]
    public void OrbitHoldKeepsTheDistanceAndTheSurfaceCheckPutsThePlayerBack() {
        Program.Run("10 Vertical=1");
        // Four seconds with no input; the player started 120 from the planet's centre and must
        // stay within 0.1 of that.
        Program.Run("200");
        Assert.InRange(Player.transform.position.magnitude, 119.9f, 120.1f);
        Player.transform.position = new Vector3(0, 90, 0);
        // 90 lies inside the surface at 100, and one frame must put the player back on it.
        Program.Run("1");
        Assert.Equal(100, Player.transform.position.magnitude, 3);
    }

    [Fact]
    public void ControllerDisplayShowsLastInput() {
        Program.Run("Vertical=1 Yaw=-0.5");
        Assert.Equal("F30.00,R0.00,U0.00,y-45.00,r0.00,p0.00", Text("ControllerDisplay"));
    }

    [Fact]
    public void Fire1LaunchesABulletThatFallsTowardThePlanet() {
        Program.Run("3 Vertical=1");
        // Fire1 is down only in the first of the two frames, so there is one bullet, with twice
        // the player's velocity, starting 300 ahead of CameraRight and moved one step since.
        Program.Run("2 Fire1");
        var bullet = GameObject.Find("Bullet(Clone)");
        var v = Player.rigidbody.velocity;
        Near(v * 2, bullet.rigidbody.velocity);
        var ahead = GameObject.Find("CameraRight").transform.forward * 300;
        Near(Player.transform.position + ahead + v * Time.deltaTime, bullet.transform.position, 1e-3f);
        var distance = bullet.transform.position.magnitude;
        Program.Run("50");
        Assert.True(bullet.transform.position.magnitude < distance);
    }

    [Fact]
    public void Fire1FiresOnceWhateverThePhysicsStepsInItsFrame() {
        Input.buttonsDown.Add("Fire1");
        // A frame with no physics step, then one with two: the press must still fire only once.
        Engine.Frame(0);
        Input.buttonsDown.Clear();
        Engine.Frame(2);
        Assert.Single(Engine.objects, g => g.name == "Bullet(Clone)");
    }

    [Fact]
    public void DisplayHidesAndShowsThePlane() {
        Program.Run("Display");
        var shown = Text("ControllerDisplay");
        Program.Run("Vertical=0.5");
        Assert.False(Plane.gameObject.activeSelf);
        Assert.Equal(shown, Text("ControllerDisplay"));
        // Display shows the plane again in the first frame, and the second writes 0.5 × 30 = 15,
        // while the text had stayed unchanged through the hidden line.
        Program.Run("2 Display Vertical=0.5");
        Assert.True(Plane.gameObject.activeSelf);
        Assert.Equal("F15.00,R0.00,U0.00,y0.00,r0.00,p0.00", Text("ControllerDisplay"));
    }

    [Fact]
    public void RWidensAndFNarrowsTheIpd() {
        var occ = GameObject.Find("OVRCameraController").GetComponent<OVRCameraController>();
        var ipd = 0.0f;
        // R held for two frames widens by 16/15 each time, one F frame narrows once, and the
        // display rounds 0.0683 to 0.068.
        Program.Run("2 R");
        occ.GetIPD(ref ipd);
        Assert.Equal(0.064f * 16 / 15 * 16 / 15, ipd, 6);
        Program.Run("F");
        occ.GetIPD(ref ipd);
        Assert.Equal(0.064f * 16 / 15, ipd, 6);
        Program.Run("1");
        Assert.Equal("IPD:0.068km", Text("IPDDisplay"));
    }

    [Fact]
    public void GravityPullsAtAConstantAccelerationOrOnlyTurnsTheVelocity() {
        Program.Run("1");
        // The moon leaves at 30 along x and gains 3 × 0.02 toward the planet on -z; the probe
        // moves at 10 along z.
        Near(new Vector3(30, 0, -0.06f), GameObject.Find("Moon").rigidbody.velocity);
        Near(new Vector3(0, 0, 10), GameObject.Find("Probe").rigidbody.velocity);
    }

    [Fact]
    public void LaunchesTowardTheTargetAndDrawsItWhileItExists() {
        // With no frame run nothing has started, yet two lines are drawn; after one frame only the
        // probe's line is left, drawn from z 10 × 0.02 = 0.2.
        Assert.Equal(2, Output("0").Split('\n').Count(l => l.StartsWith("Gizmo line")));
        var drawn = Output("1").Split('\n').Where(l => l.StartsWith("Gizmo line")).ToList();
        Assert.Equal("Gizmo line (-200.0, 0.0, 0.2) (-100.0, 0.0, 100.0) RGBA(1.000, 0.000, 0.000, 1.000)", Assert.Single(drawn));
        Assert.True(GameObject.Find("MoonMarker") == null);
        Assert.Equal(30, GameObject.Find("Moon").rigidbody.velocity.x, 4);
    }

    [Fact]
    public void PlanetTurnsAboutItsUp() {
        Program.Run("50");
        // 50 frames make one second at 10 a second, so the planet has turned 10° about y.
        Near(new Vector3(0, 10, 0), GameObject.Find("Planet").transform.rotation.eulerAngles, 1e-2f);
    }

    [Fact]
    public void StabilizerLogsOnceTheSweepPasses5Degrees() {
        Assert.DoesNotContain("HorizontalStabilizer:", Output("40"));
        Assert.Contains("HorizontalStabilizer:", Output("10"));
    }

    [Fact]
    public void HandsPlaceThePlaneAndSteerThePlayer() {
        Program.Run("hand0=1,3,0,4,0,10,180 hand1=2,1,0,6,0,10,180");
        // The palms at (3, 0, 4) and (1, 0, 6) average to (2, 0, 5).
        Near(new Vector3(2, 0, 5), Plane.localPosition);
        Near(new Vector3(0, 10, 0), Plane.localRotation.eulerAngles, 1e-2f);
        Near(new Vector3(90, 30, 0), new Vector3(Driver.PitchSpeed, Driver.YawSpeed, Driver.RollSpeed), 1e-2f);
        Near(new Vector3(40, 0, 100), new Vector3(Driver.RightSpeed, 0, Driver.ForwardSpeed), 1e-3f);
    }

    [Fact]
    public void OneHandStandsForBothNoFingerRestsAndTiltFolds() {
        Program.Run("hand1=1,1,2,3,0,0,180");
        Near(new Vector3(1, 2, 3), Plane.localPosition);
        // Hand 0 with no fingers, and hand1 left out so also none, puts the plane back at its
        // origin, unturned.
        Program.Run("hand0=0,1,2,3,0,0,180");
        Near(Vector3.zero, Plane.localPosition);
        Assert.Equal(Quaternion.identity, Plane.localRotation);
        Program.Run("hand0=1,0,0,0,350,0,180");
        Assert.Equal(60, Driver.PitchSpeed, 2);
    }

    [Fact]
    public void DistanceDisplayAddsTheBias() {
        Program.Run("1");
        // The start 120 from the centre plus the bias of -100.
        Assert.Equal("Distance:20.000km", Text("DistanceDisplay"));
    }

    [Fact]
    public void VelocityDisplayAveragesTheAccelerationOverItsPeriod() {
        Program.Run("Vertical=0.1");
        // One frame's acceleration of 3, averaged over the period of 5 with no earlier motion,
        // reads 0.6; the velocity 0.06 prints as 0.1 at one decimal.
        Assert.Equal("SPD:0.060(0.0, 0.0, 0.1)km/s ACC:0.600km/s2", Text("VelocityDisplay"));
    }

    [Fact]
    public void VelocityDisplayMeasuresByMotionFromPositions() {
        GameObject.Find("VelocityDisplay").GetComponent<VelocityDisplay>().measureByMotion = true;
        Program.Run("Vertical=0.1");
        // A second frame without input gives the display a step between two positions, and the
        // speed must still come out at 0.06.
        Program.Run("1");
        Assert.StartsWith("SPD:0.060", Text("VelocityDisplay"));
    }
}
