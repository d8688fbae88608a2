/*
 * Checks single game rules by writing state straight into the scene or PlayerPrefs and asserting
 * what the next frame or call shows. Keys set before Load are the only saved data the game sees.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class RuleTests : GameTest
{
    [Fact]
    public void TimingRatingsFollowTheirThresholds()
    {
        LoadSkippingTutorial();
        TimmingBar bar = Object("TimingBar").GetComponent<TimmingBar>();
        Image ring = bar.GetComponent<Image>();
        string[] ratings = { "INSANE!", "PERFECT!", "GREAT!", "GOOD!", "OK!", "MEH!" };
        // Paired by index with ratings and with bar.colors; 0.3 still rates OK while 0.31 drops to
        // MEH.
        float[] fills = { 0.05f, 0.1f, 0.15f, 0.2f, 0.3f, 0.31f };
        for (int i = 0; i < ratings.Length; i++)
        {
            ring.fillAmount = fills[i];
            // No frame is played, so stopTween alone turns the current fillAmount into the rating
            // text and ring colour.
            bar.stopTween();
            Assert.Equal(ratings[i], Text("Congratz"));
            Assert.Equal(bar.colors[i], ring.color);
        }
    }

    [Fact]
    public void ArrowColourFollowsTheAngleBandsAndTheDeathRange()
    {
        LoadDive();
        player.needShowTutorialAir = false;
        Until(() => y > player.waterHeigth);
        body.velocity = new Vector2(0, 30);
        SpriteRenderer arrow = Object("Arrow").GetComponent<SpriteRenderer>();
        float[] angles = { 300, 309.5f, 320 };
        Color[] colours = { Color.yellow, new Color32(253, 106, 2, 255), Color.red };
        for (int i = 0; i < angles.Length; i++)
        {
            body.rotation = angles[i];
            Frames(1);
            Assert.Equal(colours[i], arrow.color);
        }
        // With outAngle also at 180, the rotation lies in the death range, which must show red.
        player.outAngle = 180;
        body.rotation = 180;
        Frames(1);
        Assert.Equal(Color.red, arrow.color);
    }

    [Fact]
    public void GreenArrowOnTheWayUpStopsTimeForTheTutorial()
    {
        LoadDive();
        player.needShowTutorialAir = false;
        // Adding one frame's rise (velocity.y / 60, at 60 frames a second) stops the loop on the
        // last frame below the water, so the rotation is set while the Player is still rising.
        Until(() => y + body.velocity.y / 60 > player.waterHeigth);
        body.rotation = 280;
        Frames(1);
        Assert.Equal(0, Time.timeScale);
        Assert.NotNull(Object("Tutorial"));
    }

    [Fact]
    public void ChallengeLevelStopsAtTheLastTaskAndTotalsCarryOver()
    {
        PlayerPrefs.SetInt("startPressed", 1);
        PlayerPrefs.SetInt("Current_Challenge", 2);
        PlayerPrefs.SetInt("Challenge_TOTAL_ALTITUDE", 5);
        PlayerPrefs.SetInt("TOTAL_ALTITUDE", 40);
        Load(0);
        Assert.Equal("NEW CHALLENGE\nClimb 300 m in total", Text("NewChallengeText"));
        // Progress reads TOTAL_ALTITUDE, 40, not the Challenge_ key holding 5.
        Assert.Equal("40/300", Text("NewChallengeProgress"));

        LoadSkippingTutorial();
        Teleport("Player", 0, 20);
        Frames(1);
        Assert.Equal(PlayerPrefs.GetInt("TOTAL_ALTITUDE") + "/300", Text("NewChallengeBannerText1"));
        // From 40, one frame at a height of 20 should lift the total into the 60 to 80 range.
        Assert.InRange(PlayerPrefs.GetInt("TOTAL_ALTITUDE"), 60, 80);

        // SecondLeap relies on the default autoSpin, which LoadSkippingTutorial turned off.
        Scenes.autoSpin = true;
        int saved = PlayerPrefs.GetInt("TOTAL_ALTITUDE");
        SecondLeap();
        Assert.True(PlayerPrefs.GetInt("TOTAL_ALTITUDE") > saved);

        PlayerPrefs.SetInt("Current_Challenge", 0);
        Load(0);
        Assert.Null(Object("NewChallengeProgress"));
    }

    [Fact]
    public void UpgradeButtonIsOffAtTheLastLevelOrBeyondTheGold()
    {
        PlayerPrefs.SetInt("UPGRADE_LEVEL_3", 2);
        PlayerPrefs.SetInt("GoldAmount", 12);
        Load(0);
        Assert.True(Object("SpeedButton").GetComponent<Button>().interactable);
        Assert.False(Object("GoldButton").GetComponent<Button>().interactable);
        Assert.False(Object("FuelButton").GetComponent<Button>().interactable);
        Assert.Equal("0", Text("FuelCost"));
        // Click invokes only interactable buttons, so the fuel level stays at 2.
        Click("FuelButton");
        Assert.Equal("[lvl2]", Text("FuelLevel"));
    }

    [Fact]
    public void MusicMixFollowsTheAltitude()
    {
        LoadDive();
        float[] heights = { -10.5f, 20.5f, 100.5f };
        float[,] mix = { { 0.5f, 0.05f, 0 }, { 0, 0.1f, 0 }, { 0, 0.05f, 0.5f } };
        for (int i = 0; i < heights.Length; i++)
        {
            Teleport("Player", 0, heights[i]);
            // Zeroed velocity holds the Player at each height for the frame; volumes must match to
            // three decimals.
            body.velocity = new Vector2(0, 0);
            Frames(1);
            for (int track = 0; track < 3; track++) Assert.Equal(mix[i, track], Sound("Music" + (track + 1)).source.volume, 3);
        }
    }
}
