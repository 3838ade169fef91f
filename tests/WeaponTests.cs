/*
 * Checks the three weapons by playing frames of the example scene and finding shots and parts by
 * name in Engine.Scene. xUnit builds a new WeaponTests for each test, so the field initializer
 * rebuilds the scene and resets the engine's static state every time. Play runs frames of 1/60 s
 * with the given keys held; the weapon key and the click go in separate Play calls, because
 * GetKeyDown only reports a key that was not held in the frame before. Expected shot positions
 * come from the tip, the aim point and one frame of travel at the weapon's speed.
 */
using System.Linq;
using UnityEngine;
using Xunit;

// The example's scene: the camera at (0, 1, 0) looks along z at a target of radius 1 at (0, 1, 30).
public class WeaponTests
{
    /// <summary>
    /// The ray from the camera meets the radius-1 target at z = 30 - 1 = 29.
    /// </summary>
    private static readonly Vector3 aim = new Vector3(0, 1, 29);
    private readonly GameObject player = Example.BuildScene();

    private static void Play(int frames, params string[] held)
    {
        for (int i = 0; i < frames; i++)
        {
            Engine.Frame(1f / 60f, held);
        }
    }

    private static GameObject Named(string name) => Engine.Scene.Find(g => g.name == name);
    private static GameObject[] Shots(string name) => Engine.Scene.Where(g => g.name == name).ToArray();
    private static void MoveTargetAway() => Named("Target").transform.position = new Vector3(100, 1, 0);

    private static void AssertNear(Vector3 expected, Vector3 actual) =>
        Assert.True(Vector3.Distance(expected, actual) < 0.01f, $"{actual} is not {expected}");

    // a shot fired in the last frame left its tip toward the point at its speed
    private static void AssertFired(GameObject shot, string tip, Vector3 point, float speed)
    {
        Vector3 start = Named(tip).transform.position;
        // Engine.Frame moves a non-kinematic body by velocity × 1/60 after the Update that created
        // it, so a rocket at 50 a second is checked 50 / 60 ≈ 0.83 units from its tip.
        AssertNear(start + (point - start).normalized * (speed / 60f), shot.transform.position);
    }

    [Fact]
    public void KeyTwoMakesTheRingActOnTheButtonAndNoRocketFly()
    {
        Play(1, "2");
        Play(1, "mouse 0");
        Assert.True(player.GetComponent<Ring>().LineRenderer.enabled);
        Assert.Empty(Shots("Rocket"));
    }

    [Fact]
    public void TheRpgFiresARocketFromItsTipTowardTheAimAndHidesTheTipForTheReload()
    {
        Play(1, "mouse 0");
        AssertFired(Assert.Single(Shots("Rocket")), "RPGTip", aim, 50f);
        Assert.False(Named("RPGTip").activeSelf);
        Play(30);
        Assert.True(Named("RPGTip").activeSelf);
    }

    [Fact]
    public void HoldingTheRingStretchesItsLineTowardTheAimWithThePusherAtItsEnd()
    {
        Ring ring = player.GetComponent<Ring>();
        Vector3 centre = ring.RingCenter.transform.position;
        Play(1, "2");
        // The 5f below is 3 frames × 100 / 60 units per frame.
        Play(3, "mouse 0");
        // three frames at 100 a second
        AssertNear(centre + (aim - centre).normalized * 5f, ring.LineRenderer.GetPosition(1));
        AssertNear(ring.LineRenderer.GetPosition(1), ring.Pusher.transform.position);
        Assert.False(ring.Pusher.GetComponent<Rigidbody>().isKinematic);
    }

    [Fact]
    public void TheShotgunFiresABulletFromItsTipTowardTheAim()
    {
        Play(1, "3");
        Play(1, "mouse 0");
        AssertFired(Assert.Single(Shots("Bullet")), "ShotgunTip", aim, 65f);
    }

    [Theory]
    [InlineData("1", "Rocket")]
    [InlineData("3", "Bullet")]
    public void AClickInsideTheReloadFiresNothingAndTheNextOneAfterItDoes(string key, string shot)
    {
        MoveTargetAway();
        Play(1, key);
        Play(1, "mouse 0");
        // The second click comes 11 frames after the first, inside the reload; the third, 31
        // frames after the second, is expected to fire.
        Play(10);
        Play(1, "mouse 0");
        Assert.Single(Shots(shot));
        Play(30);
        Play(1, "mouse 0");
        Assert.Equal(2, Shots(shot).Length);
    }

    [Theory]
    [InlineData("1", "Rocket", "RPGTip", 50f)]
    [InlineData("3", "Bullet", "ShotgunTip", 65f)]
    public void AShotWithNothingInItsAimFliesTowardTheFarPoint(string key, string shot, string tip, float speed)
    {
        MoveTargetAway();
        Play(1, key);
        Play(1, "mouse 0");
        AssertFired(Assert.Single(Shots(shot)), tip, new Vector3(0, 1, 300), speed);
    }

    [Theory]
    [InlineData("1", "Rocket")]
    [InlineData("3", "Bullet")]
    public void AShotIsRemovedNearTheLimitLayerOrPastItsRange(string key, string shot)
    {
        Play(1, key);
        Play(1, "mouse 0");
        Play(10);
        Assert.Single(Shots(shot));
        Play(30);
        Assert.Empty(Shots(shot));

        MoveTargetAway();
        Play(1, "mouse 0");
        // With the target gone, a rocket at 50 a second covers 200 units in these 4 s and 325 by
        // the next check, and a bullet at 65 covers 260 and about 423, so each range is expected
        // to lie between.
        Play(240);
        Assert.Single(Shots(shot));
        Play(150);
        Assert.Empty(Shots(shot));
    }

    [Fact]
    public void ARocketWithinItsRangeIsRemovedAfterTenSeconds()
    {
        player.GetComponent<RPG>().maxRocketDistance = 1000f;
        MoveTargetAway();
        Play(1, "mouse 0");
        // The click is frame 1, so the rocket is checked about 9.8 s and 10.2 s after it was
        // fired.
        Play(590);
        Assert.Single(Shots("Rocket"));
        Play(20);
        Assert.Empty(Shots("Rocket"));
    }

    [Fact]
    public void TheShotgunModelTurnsDuringTheReloadAndIsBackAfterIt()
    {
        Transform model = player.GetComponent<Shotgun>().ShotgunModel.transform;
        Quaternion initial = model.localRotation;
        Play(1, "3");
        Play(1, "mouse 0");
        Play(10);
        Assert.NotEqual(initial, model.localRotation);
        Play(30);
        Assert.Equal(initial, model.localRotation);
    }

    [Fact]
    public void LettingGoOfTheRingPutsItsLineAwayAndThePusherBackAtTheCentreKinematic()
    {
        Ring ring = player.GetComponent<Ring>();
        Play(1, "2");
        Play(5, "mouse 0");
        // An empty frame right after frames holding "mouse 0" makes GetMouseButtonUp true.
        Play(1);
        Assert.False(ring.LineRenderer.enabled);
        AssertNear(ring.RingCenter.transform.position, ring.Pusher.transform.position);
        Assert.True(ring.Pusher.GetComponent<Rigidbody>().isKinematic);
    }
}
