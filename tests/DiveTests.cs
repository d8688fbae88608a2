/*
 * Drives the dive scene frame by frame and checks, against fixed numbers, the player's swim
 * velocity, leaps and spins, the score of each water entry, deaths and the end screen, tutorials,
 * the countdown, altitude records and logged events. Every test begins with one of Load, LoadDive,
 * LoadSkippingTutorial, Leap or SecondLeap, then advances with Frames or Until, some steps passing
 * a second true argument. Results are read back through player, body and angle, through objects
 * and texts looked up by name, and through Count on strings such as "sound Death" or "FB event
 * reached25".
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class DiveTests : GameTest
{
    [Fact]
    public void PlayerSwimsAlongItsFacingLeapsAndTurnsBackAfterDiving()
    {
        LoadDive();
        player.needShowTutorialAir = false;
        Frames(2);
        // The third argument of Assert.Equal rounds both values to that many decimals, so 20.5004
        // passes against 20.5 but 20.51 does not.
        Assert.Equal(20.5f, body.velocity.x, 3);
        Assert.Equal(5f, body.velocity.y, 3);
        Until(() => y > player.waterHeigth);
        Assert.Equal(1, body.gravityScale);
        Assert.Equal(1, Count("FB event jumpOutOfWaterAgain"));
        Assert.Equal(1, Count("sound OutOfWater"));
        Assert.Equal(1, Count("haptic LightImpact"));
        body.rotation = 280;
        Until(() => y < player.waterHeigth);
        float boosted = Speed();
        Frames(60);
        // Over 60 frames the speed gained on entry must drop by exactly 0.06.
        Assert.Equal(boosted - 0.06f, Speed(), 3);
        Frames(60 * 3 + 40);
        // 60 * 3 + 40 = 220 more frames, after which the angle must settle at 80 plus a fifth of
        // maxHeigth; with a maxHeigth of 50 that is 90.
        Assert.Equal(80 + player.maxHeigth / 5, angle, 1);
    }

    [Fact]
    public void TapLocksTheAutoSpinOopsWhenOffFasterWhenRight()
    {
        SecondLeap();
        float start = angle;
        Frames(10);
        // Ten frames add 25 degrees, 2.5 a frame; the same angle ten frames after the tap that
        // raises Oops shows the spin has stopped.
        Assert.Equal(start + 25, angle, 1);
        Frames(1, true);
        Assert.True(Object("Oops").activeSelf);
        Assert.Equal(Color.red, Object("GreatPlace").GetComponent<Image>().color);
        Frames(10);
        Assert.Equal(start + 25, angle, 1);

        SecondLeap();
        Until(() => Math.Abs(angle - (360 - player.outAngle - 15)) < 2); // 15° off: inside a low leap's wide window
        Frames(1, true);
        Assert.Null(Object("Oops"));
        // A tap 15 degrees short of the target gives no Oops and raises rotationSpeed to 3.
        Assert.Equal(3, player.rotationSpeed);
    }

    [Fact]
    public void WithoutAutoSpinHoldingSpinsInTheAirAndWithoutAutoWaterAnywhere()
    {
        LoadSkippingTutorial();
        Frames(10, true);
        Assert.Equal(0, angle);
        Leap(10);
        Assert.Equal(105, angle, 1);

        // With autoWater off, the same held frames turn the angle to 25 instead of leaving it at
        // 0.
        Scenes.autoWater = false;
        LoadSkippingTutorial();
        Frames(10, true);
        Assert.Equal(25, angle, 1);
    }

    [Fact]
    public void EachWholeSpinPaysOnceAndTheEntryBoostsAndClaps()
    {
        Leap(79);
        Assert.Equal(0, Gold);
        Assert.Null(Object("BackflipText"));

        Leap(226);
        // After both leaps the gold is 2 and the Backflip sound has played twice, the latest at
        // pitch 1.1.
        Assert.Equal(2, Gold);
        Assert.Equal(2, Count("sound Backflip"));
        Assert.Equal(1.1f, Sound("Backflip").source.pitch, 3);
        Assert.Equal("Backflip↺ x2", Text("BackflipText"));
        Assert.Equal(1, Count("sound SmallClaps"));
        // 20.5 + 2.2 + 1.5 = 24.2, the baseline plus two boosts for this entry.
        Assert.Equal(20.5f + 2.2f + 1.5f, Speed(), 1);
    }

    /// <summary>
    /// Subtracts 25, the square of the starting vertical velocity 5: with velocity (20.5, 5) it
    /// gives sqrt(420.25 + 25 - 25) = 20.5, the baseline the boost sums in these tests start from.
    /// </summary>
    static float Speed() => (float)Math.Sqrt(Math.Pow(body.velocity.x, 2) + Math.Pow(body.velocity.y, 2) - 25);

    [Fact]
    public void PerfectEntryBoostsAndTheDeathRangeKills()
    {
        Leap(82);
        Frames(1);
        Assert.Equal("Perfect Dive↓", Text("DiveText"));
        // 20.5 + 1.5 + 2 = 24 for a perfect entry, against 20.5 + 1.2 + 2 = 23.7 after Leap(88)
        // below.
        Assert.Equal(20.5f + 1.5f + 2f, Speed(), 1);
        Assert.Null(Object("GameEndedScreen"));

        // Leap(40) falls in the range that ends the run, so the end screen must appear.
        Leap(40);
        Assert.NotNull(Object("GameEndedScreen"));
    }

    [Fact]
    public void EntryBandsNarrowWithHeight()
    {
        Leap(88);
        Frames(1);
        Assert.Null(Object("DiveText"));
        Assert.Equal(20.5f + 1.2f + 2f, Speed(), 1);
        Leap(91);
        Assert.Equal("Bad Dive", Text("DiveText"));
        Assert.Null(Object("GameEndedScreen"));
        // Leap(91) only shows Bad Dive while Leap(94) ends the run, so the edge of the deadly
        // range lies between them.
        Leap(94);
        Assert.NotNull(Object("GameEndedScreen"));

        Leap(84);
        Assert.Equal("Perfect Dive↓", Text("DiveText"));
        LoadSkippingTutorial();
        body.rotation = 80;
        Until(() => y > player.waterHeigth);
        Frames(84, true);
        // With maxHeigth raised to 150 before entry, the leap built from 84 held frames must score
        // Bad Dive instead of Perfect.
        player.maxHeigth = 150;
        Until(() => y < player.waterHeigth);
        Assert.Equal("Bad Dive", Text("DiveText"));
    }

    [Fact]
    public void AltitudeAndANewRecordShownSavedAndCheered()
    {
        SecondLeap();
        Until(() => body.velocity.y < 0);
        // The checks run one frame after the body starts to fall.
        Frames(1);
        Assert.Equal(((int)y).ToString(), Text("Altitude"));
        Assert.Equal((int)player.maxHeigth + " ↑", Text("MaxAltitude"));
        Assert.Equal((int)player.maxHeigth + " ↑", Text("RecordAltitude"));
        // The record must be saved under the key maxHeigthRecord, and the RecordLine must be
        // placed at that height.
        Assert.Equal(player.maxHeigth, PlayerPrefs.GetFloat("maxHeigthRecord"));
        Assert.Equal(player.maxHeigth, Object("RecordLine").transform.position.y);
        Frames(30);
        Assert.Equal(1, Count("sound Highscore"));
        Assert.Equal(1, Count("haptic Success"));
    }

    [Fact]
    public void DeathShowsTheEndScreenAndRestartReloadsTheDive()
    {
        SecondLeap();
        Until(() => y < player.waterHeigth + 1 && body.velocity.y < 0);
        Assert.Equal(Object("Player").transform.position, Object("Character").transform.position);
        body.rotation = 180;
        GoldSystem.instance.changeGold(20);
        Until(() => Object("GameEndedScreen") != null);
        Frames(1);
        Assert.Equal(((int)player.maxHeigth).ToString(), Text("Score"));
        Assert.Equal(((int)player.maxHeigth).ToString(), Text("Record"));
        Assert.NotNull(Object("NewRecord"));
        Assert.NotNull(Object("Confetti"));
        // ToString("0.##") keeps at most two decimals, so a height of 123.456 is expected in the
        // event as Score 123.46.
        Assert.Equal(1, Count("FB event Score " + player.maxHeigth.ToString("0.##")));
        Assert.Equal(1, Count("FB event Best Score " + player.maxHeigth.ToString("0.##")));
        Assert.Equal(1, Count("sound Death"));
        Assert.Equal(1, Count("haptic Failure"));
        // After death the Character has no parent and its body is simulated.
        Assert.Null(Object("Character").transform.parent);
        Assert.True(Object("Character").GetComponent<Rigidbody2D>().simulated);
        Assert.NotNull(Object("ChallengeCompletedPanel"));
        Assert.NotNull(Object("Upgrades"));

        Player old = player;
        int presses = Count("sound ButtonPress");
        Click("RestartButton");
        Assert.Equal(presses + 2, Count("sound ButtonPress")); // the press, then the new dive's countdown
        // Restart must build a new Player rather than keep the old one.
        Assert.NotSame(old, player);
    }

    [Fact]
    public void TutorialsStopTimeUntilThePerfectAngleThenTheChallengeStarts()
    {
        Load(1);
        Frames(21);
        Assert.NotNull(Object("Tutorial"));
        Assert.Null(Object("AngleGuide"));
        // Time stops (timeScale 0) before the AngleGuide shows, and the tutorial event is logged
        // once time runs again.
        Until(() => Time.timeScale == 0);
        Assert.NotNull(Object("AngleGuide"));
        Until(() => Time.timeScale == 1, true);
        Assert.Equal(1, Count("FB event tutorialSpinToPerfectAngle"));
        Until(() => y < player.waterHeigth);
        Assert.NotNull(Object("NewChallengeBanner"));
        Assert.NotNull(Object("GameUI"));

        LoadSkippingTutorial();
        Assert.NotNull(Object("GameUI"));
    }

    [Fact]
    public void CountdownGoesThreeTwoOneGoThenHides()
    {
        Load(1);
        player.needShowTutorial = false;
        Assert.Equal("3", Text("CountDown"));
        Assert.Equal(2, Sound("ButtonPress").source.pitch);
        // Each step of the countdown lasts 24 frames; 3, 2 and 1 each play ButtonPress, three in
        // all by GO!, and 30 frames later the countdown is gone.
        Frames(24);
        Assert.Equal("2", Text("CountDown"));
        Frames(24);
        Assert.Equal("1", Text("CountDown"));
        Frames(24);
        Assert.Equal("GO!", Text("CountDown"));
        Assert.Equal(3, Count("sound ButtonPress"));
        Frames(30);
        Assert.Null(Object("CountDown"));
    }

    [Fact]
    public void HeightMilestonesAreLoggedOncePerRun()
    {
        LoadDive();
        // Teleporting above 25 and then above 50, with frames between, must log reached25 and
        // reached50 once each and nothing for 75.
        Teleport("Player", 0, 26);
        Frames(10);
        Teleport("Player", 0, 51);
        Frames(10);
        Assert.Equal(1, Count("FB event reached25"));
        Assert.Equal(1, Count("FB event reached50"));
        Assert.Equal(0, Count("FB event reached75"));
    }
}
