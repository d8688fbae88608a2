/*
 * Plays the dive frame by frame and checks how the world answers the Player: challenge banners,
 * the timing bar, the arrow, the circle bar, the backgrounds, the camera, the wave tiles, and the
 * spawned drones, coins and airplane. At 60 frames a second, Frames(61) is just over one second.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class WorldTests : GameTest
{
    [Fact]
    public void ChallengeBannerTracksProgressAndAnnouncesTheCompletionOnce()
    {
        SecondLeap();
        Assert.Equal("Reach 25 m high", Text("NewChallengeBannerText0"));
        // Progress shows the best height cut to a whole number, out of 25.
        Assert.Equal((int)player.maxHeigth + "/25", Text("NewChallengeBannerText1"));
        Until(() => player.maxHeigth >= 25);
        Frames(61);
        Assert.Equal("CHALLENGE COMPLETED\nReach 25 m high", Text("ChallengeCompleteBannerText0"));
        Frames(4 * 60);
        // Four seconds after the completion banner appears, it is gone and only the small text
        // remains.
        Assert.Null(Object("ChallengeCompleteBanner"));
        Assert.Equal("Reach 25 m high", Text("ChallengeCompleteSmallText0"));
        PlayerPrefs.path = PlayerPrefs.path;
        Assert.Equal(1, PlayerPrefs.GetInt("REDEEEM_LAST_CHALLENGE"));
        // The errors writer gathers logs and exceptions, so any exception in the challenge flow
        // fails here.
        Assert.DoesNotContain("Exception", errors.ToString());
    }

    [Fact]
    public void TimingBarDrainsOnAGoodDescentAndRatesWhereItStops()
    {
        LoadSkippingTutorial();
        Teleport("Player", 0, 60);
        body.velocity = new Vector2(0, 0);
        body.rotation = 280;
        Frames(61);
        Image ring = Object("TimingBar").GetComponent<Image>();
        // From rest at 60, the Player falls for one second; the ring must then be half full, to
        // one decimal.
        Assert.Equal(0.5f, ring.fillAmount, 1);
        Frames(56);
        // Upward velocity ends the descent; a stop here must rate INSANE, with magenta text and
        // ten sparks.
        body.velocity = new Vector2(0, 1);
        Frames(1);
        Assert.Equal("INSANE!", Text("Congratz"));
        Assert.Equal(new Color(1, 0, 1), Object("Congratz").GetComponent<Text>().color);
        Assert.Equal(10, Object("Sparks").GetComponent<ParticleSystem>().particleCount);
        Frames(6);
        Assert.True(Object("TimingRing").transform.localScale.x > 1);
    }

    [Fact]
    public void ArrowTurnsGreenWithAHapticPulsesWhenRedAndFadesUnderWater()
    {
        LoadDive();
        player.needShowTutorialAir = false;
        Until(() => y > player.waterHeigth);
        body.rotation = 280;
        Frames(1);
        SpriteRenderer arrow = Object("Arrow").GetComponent<SpriteRenderer>();
        Assert.Equal(Color.green, arrow.color);
        // Turning green fires exactly two light haptic impacts.
        Assert.Equal(2, Count("haptic LightImpact"));
        body.rotation = 180;
        Frames(6);
        // Red makes the arrow pulse larger; at -5, under water, it turns translucent and its scale
        // returns to 1.
        Assert.Equal(Color.red, arrow.color);
        Assert.True(arrow.transform.localScale.x > 1);
        Teleport("Player", 0, -5);
        Frames(1);
        Assert.Equal(new Color(255, 255, 255, 0.4f), arrow.color);
        Assert.Equal(1, arrow.transform.localScale.x);
    }

    [Fact]
    public void CircleBarIsOpaqueOnlyWhileFalling()
    {
        LoadSkippingTutorial();
        Frames(2);
        Assert.Equal(0.1f, Object("CircleBar").GetComponent<Image>().color.a);
        Teleport("Player", 0, 30);
        body.velocity = new Vector2(0, 0);
        // Resting at 30, the Player starts falling and the bar goes from alpha 0.1 to opaque.
        Frames(2);
        Assert.Equal(1, Object("CircleBar").GetComponent<Image>().color.a);
    }

    [Fact]
    public void BackgroundsFollowThePlayerAndResumeActivatesTheApp()
    {
        LoadDive();
        Teleport("Player", 0, 40);
        Frames(1);
        // Sky height is half the Player's height plus 76.5, so 96.5 at y = 40, while the sea stays
        // at -15.
        Assert.Equal(y / 2 + 76.5f, Object("Sky").transform.position.y, 3);
        Assert.Equal(-15, Object("Sea").transform.position.y);
        Engine.Broadcast("OnApplicationPause", false);
        Assert.Equal(1, Count("FB ActivateApp"));
    }

    [Fact]
    public void CameraFollowsThePlayerInFront()
    {
        LoadDive();
        Frames(5);
        Vector3 camera = Object("Main Camera").transform.position;
        // The tuple checks height and depth in one assertion.
        Assert.Equal((y, -10f), (camera.y, camera.z));
    }

    [Fact]
    public void WaveTilesSpawnOneCopyEachSide()
    {
        LoadDive();
        Frames(60);
        // Find returns a single object, so the scene list is filtered to collect every Wave copy.
        Vector3[] waves = Engine.sceneObjects.Where(o => o.name == "Wave").Select(o => o.transform.position).ToArray();
        Assert.Equal(4, waves.Length);
        // The expected x values work out to -0.6 and -13.9, at depths -0.01 and 0.01.
        Assert.Contains(new Vector3(-4.5f + 3.9f, 5.9f, -0.01f), waves);
        Assert.Contains(new Vector3(5 - 18.9f, 5.9f, 0.01f), waves);
    }

    [Fact]
    public void DronesCoinsAndTheAirplaneDriftHitPayAndKill()
    {
        // Unlike LoadDive, Load(1) keeps the drones, coins and airplane active.
        Load(1);
        GameObject drone = Object("Drone");
        float x = drone.transform.position.x;
        Frames(60);
        Assert.InRange(x - drone.transform.position.x, 0.99f, 2.01f);
        Teleport("Drone", -21, 0);
        Frames(1);
        // After passing -21, a drone reappears near x = 20.
        Assert.Equal(20, drone.transform.position.x, 1);

        drone.transform.position = Object("Player").transform.position;
        Frames(1);
        Assert.Equal(1, Count("sound HitDrone"));
        Assert.Equal("Drone x1", Text("DroneText"));
        Assert.True(drone.GetComponentInChildren<ParticleSystem>().isPlaying);
        Frames(91);
        // Unity's == reports a destroyed object as null, so the drone is gone about 1.5 seconds
        // after the hit.
        Assert.True(drone == null);

        Object("Coin").transform.position = Object("Player").transform.position;
        Frames(1);
        Assert.Equal(10, Gold);
        Assert.Equal(1, Count("sound Coin"));

        Object("airplane").transform.position = Object("Player").transform.position;
        Frames(1);
        Assert.NotNull(Object("GameEndedScreen"));

        LoadSkippingTutorial();
        Teleport("Player", 0, 5);
        // GameObject.Find skips the airplane that LoadSkippingTutorial deactivated, so it is taken
        // from the scene list instead.
        GameObject airplane = Engine.sceneObjects.First(o => o.name == "airplane");
        airplane.SetActive(true);
        airplane.transform.position = Object("Player").transform.position;
        Frames(60);
        Assert.NotNull(Object("GameEndedScreen"));
        Assert.Equal(0, Count("FB event jumpOutOfWaterAgain")); // the dead Player swims no more
    }
}
