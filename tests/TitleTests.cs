/*
 * Drives the title scene through analytics start-up, the start button, the pending challenge
 * reward, gold, the upgrade panel and the sound manager. Analytics calls, sounds and events are
 * counted as matching lines of printed output, which builds up over each test.
 */
using Facebook.Unity;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class TitleTests : GameTest
{
    [Fact]
    public void StartButtonFadesInAfterInitAndResumeActivatesAgain()
    {
        FB.IsInitialized = true;
        Load(0);
        Frames(70);
        // When the SDK is already initialized, the button is still fully transparent after 70
        // frames.
        Assert.Equal(0, Object("StartButton").GetComponent<Image>().color.a);

        FB.IsInitialized = false;
        Load(0);
        // When the SDK is uninitialized, it prints one init line and the button fades in over
        // about a second: partly visible at 30 frames, opaque at 61.
        Assert.Equal(1, Count("FB Init"));
        Frames(30);
        Assert.InRange(Object("StartButton").GetComponent<Image>().color.a, 0.1f, 0.9f);
        Frames(31);
        Assert.Equal(1, Object("StartButton").GetComponent<Image>().color.a);
        Engine.Broadcast("OnApplicationPause", false);
        // Output is not cleared between the loads, so this count spans both loads and the resume.
        Assert.Equal(3, Count("FB ActivateApp"));
    }

    [Fact]
    public void StartLogsTheFirstPressOnlyAndLoadsTheDive()
    {
        Scenes.autoSpin = false; // no countdown, whose ButtonPress would play in the dive's first frame
        Load(0);
        Click("StartButton");
        Assert.Equal(1, Count("sound ButtonPress"));
        Assert.NotNull(Object("Player"));
        Load(0);
        Click("StartButton");
        // Counted over both presses: only the first press logs the event.
        Assert.Equal(1, Count("FB event startPressed"));
        Assert.Equal(1, PlayerPrefs.GetInt("startPressed"));
    }

    [Fact]
    public void PendingRewardIsRedeemedFromThePanel()
    {
        PlayerPrefs.SetInt("startPressed", 1);
        PlayerPrefs.SetInt("Current_Challenge", 8);
        PlayerPrefs.SetInt("REDEEEM_LAST_CHALLENGE", 1);
        PlayerPrefs.SetInt("TOTAL_ALTITUDE", 70);
        Load(0);
        Assert.Equal("CHALLENGE COMPLETE\nSwim 100 m under water", Text("ChallengeCompletedText"));
        // Challenge 8 with the pending flag opens its completion panel with a reward of 15.
        Assert.Equal("+15", Text("Reward"));

        Click("RedeemButton");
        Assert.Equal(1, PlayerPrefs.GetInt("Challenge_LATERAL_MOVEMENT_UNDERWATER"));
        Assert.Equal(0, PlayerPrefs.GetInt("Current_Challenge"));
        Assert.Equal(0, PlayerPrefs.GetInt("REDEEEM_LAST_CHALLENGE"));
        // Redeeming marks the challenge done, returns to challenge 0, and clears both the flag and
        // the altitude total.
        Assert.Equal(0, PlayerPrefs.GetInt("TOTAL_ALTITUDE"));
        Assert.Equal(15, Gold);
        Assert.Null(Object("ChallengeCompletedPanel"));
        Assert.Equal("NEW CHALLENGE\nReach 25 m high", Text("NewChallengeText"));
        // With 15 gold, the upgrade panel shows.
        Assert.NotNull(Object("Upgrades"));
    }

    [Fact]
    public void GoldIsSavedAtOnceNeverBelowZeroAndShown()
    {
        Load(0);
        GoldSystem.instance.changeGold(5);
        Assert.Equal("5", Text("GoldText"));
        PlayerPrefs.path = PlayerPrefs.path;
        Assert.Equal(5, PlayerPrefs.GetInt("GoldAmount"));
        GoldSystem.instance.changeGold(-9);
        // Gold stops at 0: taking 9 from 5 does not reach -4.
        Assert.Equal(0, Gold);
        Assert.Equal("0", Text("GoldText"));
    }

    [Fact]
    public void UpgradePanelShowsOnceGoldPassesTenAndBuysLevels()
    {
        Load(0);
        Assert.Null(Object("Upgrades"));
        GoldSystem.instance.changeGold(30);
        // Called by hand so the panel reflects the new gold with no frame played.
        UpgradeSystem.instance.UpdateInterface();
        Assert.Equal("10", Text("SpeedCost"));
        Assert.Equal("[lvl0]", Text("SpeedLevel"));

        Click("SpeedButton");
        Assert.Equal(20, Gold);
        // Level 1 costs 10 of the 30 gold; the next level costs 25.
        Assert.Equal("25", Text("SpeedCost"));
        Assert.Equal("10%", Text("SpeedRatio"));
        Assert.Equal("[lvl1]", Text("SpeedLevel"));
        GoldSystem.instance.changeGold(-20);
        UpgradeSystem.instance.UpdateInterface();
        // Once shown, the panel stays up even at 0 gold.
        Assert.NotNull(Object("Upgrades"));

        foreach (bool autoSpin in new[] { true, false })
        {
            Scenes.autoSpin = autoSpin;
            Load(1);
            Frames(2);
            // Both start modes give the level-1 speed after two frames: 20.5 × 1.1 = 22.55.
            Assert.Equal(20.5f * 1.1f, body.velocity.x, 3);
        }
    }

    [Fact]
    public void SoundsHaveOneSourceEachAndPlayWithPitchOrLoop()
    {
        Load(0);
        Assert.Equal(SoundMananger.instance.sounds.Length, SoundMananger.instance.GetComponentsInChildren<AudioSource>().Length);
        SoundMananger.instance.Play("Coin", 1.5f);
        Assert.Equal(1.5f, Sound("Coin").source.pitch);
        Assert.Equal(1, Count("sound Coin"));
        // PlayLoop returns the Sound it started, with looping on; a plain Play turns looping off.
        Assert.True(SoundMananger.instance.PlayLoop("Death").source.loop);
        SoundMananger.instance.Play("Death");
        Assert.False(Sound("Death").source.loop);
    }
}
