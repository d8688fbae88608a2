using System;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// The host's part of the scenes: builds the title (0) and the dive (1) in code, with the objects
/// that the scripts find by name or are handed in their fields, and plain inspector values.
/// </summary>
public static class Scenes
{
    /// <summary>The Player's inspector flags.</summary>
    public static bool autoSpin = true, autoWater = true;

    public static void Register()
    {
        Engine.RegisterScene(0, Title);
        Engine.RegisterScene(1, Dive);
    }

    public static void Title()
    {
        GameObject canvas = Make("Canvas", null, typeof(RectTransform), typeof(CanvasScaler));
        canvas.GetComponent<CanvasScaler>().referenceResolution = new Vector2(1080, 1920);
        GameObject start = Make("StartButton", canvas, typeof(RectTransform), typeof(Image), typeof(Button), typeof(StartButton));
        start.GetComponent<StartButton>().startButton = start.GetComponent<Button>();
        Make("TitleScreen", null, typeof(TitleScreen)).GetComponent<TitleScreen>().startButton = start;
        Systems(canvas, canvas);
    }

    public static void Dive()
    {
        GameObject canvas = Make("Canvas", null, typeof(RectTransform), typeof(CanvasScaler));
        canvas.GetComponent<CanvasScaler>().referenceResolution = new Vector2(1080, 1920);

        GameObject player = Make("Player", null, typeof(Rigidbody2D), typeof(BoxCollider2D), typeof(Player));
        Make("Body", player, typeof(SpriteRenderer));
        Make("AirTrail", player, typeof(TrailRenderer));
        Make("WaterTrail", player, typeof(TrailRenderer));
        Make("Character", player, typeof(Rigidbody2D), typeof(SpriteRenderer)).GetComponent<Rigidbody2D>().simulated = false;
        player.transform.position = new Vector3(0, -10, 0);

        Player p = player.GetComponent<Player>();
        p.autoSpin = autoSpin;
        p.autoWater = autoWater;
        p.angleText = Make("AngleText", null, typeof(TextMesh)).GetComponent<TextMesh>();
        GameObject gameUI = p.gameUI = Make("GameUI", canvas, typeof(RectTransform));
        p.altitudeText = Label("Altitude", gameUI);
        p.maxAltitudeText = Label("MaxAltitude", gameUI);
        p.maxAltitudeRecordText = Label("RecordAltitude", gameUI);
        p.currentSpeedText = Label("Speed", gameUI, "1.0X");
        p.recordLine = Make("RecordLine", null, typeof(SpriteRenderer));
        p.currentLine = Make("CurrentLine", null, typeof(SpriteRenderer));
        p.countDown = Label("CountDown", canvas);
        p.oops = Label("Oops", canvas, "OOPS!");
        p.oops.SetActive(false);
        p.backflipText = Label("BackflipText", canvas);
        p.diveText = Label("DiveText", canvas);
        p.destructionText = Label("DroneText", canvas);
        p.plusText = Label("PlusText", canvas);
        foreach (GameObject text in new[] { p.backflipText, p.diveText, p.destructionText, p.plusText }) text.SetActive(false);
        p.greatPlace = Make("GreatPlace", canvas, typeof(RectTransform), typeof(Image));

        p.tutorial = Make("Tutorial", null);
        Make("Finger", p.tutorial, typeof(SpriteRenderer));
        Make("HoldText", p.tutorial, typeof(TextMesh)).GetComponent<TextMesh>().text = "HOLD TO SWIM";
        Make("SwimText", p.tutorial, typeof(TextMesh)).GetComponent<TextMesh>().text = "SWIM UP";
        Make("AngleGuide", p.tutorial, typeof(SpriteRenderer));
        Make("TurnText", p.tutorial, typeof(TextMesh)).GetComponent<TextMesh>().text = "HOLD TO TURN";
        p.tutorial.SetActive(false);

        GameObject end = p.gameEndedScreen = Make("GameEndedScreen", canvas, typeof(RectTransform));
        Make("Fade", end, typeof(RectTransform), typeof(Image)).GetComponent<Image>().color = new Color(0, 0, 0, 0);
        Label("Score", end);
        Label("Record", end);
        Label("NewRecord", end, "NEW RECORD!");
        GameObject restart = Make("RestartButton", end, typeof(RectTransform), typeof(Image), typeof(Button));
        Label("RestartLabel", restart, "RESTART");
        p.restartButton = restart.GetComponent<Button>();
        p.confetti = Make("Confetti", null, typeof(ParticleSystem));
        p.confetti.SetActive(false);
        GameObject goldUI = p.goldUI = Make("GoldUI", canvas, typeof(RectTransform));
        GameObject tooltip = Make("BackflipTooltip", null, typeof(TextMesh));
        tooltip.GetComponent<TextMesh>().text = "+1";
        Engine.Prefab(tooltip);
        p.backflipTooltip = tooltip;

        GameController controller = Make("GameController", null, typeof(GameController)).GetComponent<GameController>();
        controller.seaBG = Make("Sea", null, typeof(SpriteRenderer));
        controller.skyBG = Make("Sky", null, typeof(SpriteRenderer));
        controller.player = player;
        Make("Main Camera", null, typeof(CameraFollow)).GetComponent<CameraFollow>().player = player;
        Make("Arrow", null, typeof(SpriteRenderer), typeof(ArrowAngleLogic)).GetComponent<ArrowAngleLogic>().greatPlace = p.greatPlace;

        GameObject ring = Make("TimingRing", gameUI, typeof(RectTransform));
        TimmingBar bar = Make("TimingBar", ring, typeof(RectTransform), typeof(Image), typeof(TimmingBar)).GetComponent<TimmingBar>();
        bar.innerCircle = Make("InnerCircle", ring, typeof(RectTransform), typeof(Image));
        bar.parent = ring;
        bar.congratzText = Label("Congratz", ring);
        bar.colors = new Color[] { new Color(1, 0, 1), Color.green, new Color(0, 1, 1), Color.yellow, new Color(1, 0.5f, 0), Color.white };
        bar.particle = Make("Sparks", ring, typeof(ParticleSystem)).GetComponent<ParticleSystem>();
        Make("CircleBar", gameUI, typeof(RectTransform), typeof(Image), typeof(CircleBar));

        Waves(typeof(Warpable), -4.5f);
        Waves(typeof(WarpLeft), 5);
        for (int i = 0; i < 3; i++)
        {
            Spawnable("Drone", new Vector3(12 + 8 * i, 12 + 6 * i, 0), false).isDestructible = true;
            Spawnable("Coin", new Vector3(8 + 8 * i, 9 + 5 * i, 0), true).isColectible = true;
        }
        Spawnable("airplane", new Vector3(20, 70, 0), false);

        GameObject banners = Make("ChallengeCanvas", null, typeof(RectTransform), typeof(CanvasScaler));
        banners.GetComponent<CanvasScaler>().referenceResolution = new Vector2(1080, 1920);
        ChallengeSystem challenges = Systems(goldUI, end);
        challenges.newChallenge = Banner("NewChallengeBanner", banners, 2);
        challenges.challangeComplete = Banner("ChallengeCompleteBanner", banners, 1);
        challenges.challangeCompleteSmall = Banner("ChallengeCompleteSmall", banners, 1);
        end.SetActive(false);
    }

    /// <summary>
    /// The systems that both scenes hold: gold (its text under goldParent), upgrades and the
    /// challenge panel (under panelParent), challenges and sounds.
    /// </summary>
    static ChallengeSystem Systems(GameObject goldParent, GameObject panelParent)
    {
        Make("GoldSystem", null, typeof(GoldSystem)).GetComponent<GoldSystem>().goldText = Label("GoldText", goldParent).GetComponent<Text>();

        UpgradeSystem upgrades = Make("UpgradeSystem", null, typeof(UpgradeSystem)).GetComponent<UpgradeSystem>();
        upgrades.upgrades = Make("Upgrades", panelParent, typeof(RectTransform));
        foreach (string upgrade in new[] { "Speed", "Acceleration", "Gold", "Fuel" })
        {
            GameObject container = Make(upgrade + "Upgrade", upgrades.upgrades, typeof(RectTransform));
            Label(upgrade + "Cost", Make(upgrade + "Button", container, typeof(RectTransform), typeof(Image), typeof(Button)));
            Label(upgrade + "Name", container, upgrade.ToUpper());
            Label(upgrade + "Ratio", container);
            Label(upgrade + "Level", container);
        }
        upgrades.speedCost = new[] { 10, 25, 50 };
        upgrades.accCost = new[] { 10, 25, 50 };
        upgrades.goldCost = new[] { 15, 30, 60 };
        upgrades.fuelCost = new[] { 20, 40 };
        upgrades.ratios = new[] { 10, 10, 20, 10 };

        ChallengeSystem system = Make("ChallengeSystem", null, typeof(ChallengeSystem)).GetComponent<ChallengeSystem>();
        system.challenges = new[]
        {
            Challenge(ChallengeType.REACH, "Reach {0} m high", new[] { 25, 50, 100 }, new[] { 10, 20, 40 }),
            Challenge(ChallengeType.BACKFLIPS, "Do {0} backflips in one jump", new[] { 1, 2, 3 }, new[] { 10, 20, 30 }),
            Challenge(ChallengeType.TOTAL_ALTITUDE, "Climb {0} m in total", new[] { 100, 300 }, new[] { 15, 30 }),
            Challenge(ChallengeType.SPEED, "Reach a speed of {0}X", new[] { 2, 3 }, new[] { 15, 30 }),
            Challenge(ChallengeType.TOTAL_BACKFLIPS, "Do {0} backflips in total", new[] { 5, 15 }, new[] { 15, 30 }),
            Challenge(ChallengeType.PERFECT_DIVE, "Make {0} perfect dives", new[] { 2, 5 }, new[] { 15, 30 }),
            Challenge(ChallengeType.HIT_DRONES, "Hit {0} drones", new[] { 1, 3 }, new[] { 20, 40 }),
            Challenge(ChallengeType.LATERAL_MOVEMENT, "Travel {0} m", new[] { 200, 500 }, new[] { 15, 30 }),
            Challenge(ChallengeType.LATERAL_MOVEMENT_UNDERWATER, "Swim {0} m under water", new[] { 100, 300 }, new[] { 15, 30 }),
        };
        for (int i = 0; i < system.challenges.Length; i++) system.challenges[i].order = i;

        system.newChallengeUI = Make("NewChallengePanel", panelParent, typeof(RectTransform));
        Label("NewChallengeText", system.newChallengeUI);
        Label("NewChallengeProgress", system.newChallengeUI);
        system.newChallengeUI.SetActive(false);
        system.challengeCompletedUI = Make("ChallengeCompletedPanel", panelParent, typeof(RectTransform));
        Label("ChallengeCompletedText", system.challengeCompletedUI);
        Make("Chest", system.challengeCompletedUI, typeof(RectTransform), typeof(Image));
        GameObject redeem = Make("RedeemButton", system.challengeCompletedUI, typeof(RectTransform), typeof(Image), typeof(Button));
        Make("CoinIcon", redeem, typeof(RectTransform), typeof(Image));
        Label("RedeemLabel", redeem, "REDEEM");
        Label("Reward", redeem);
        system.challengeCompletedUI.SetActive(false);

        SoundMananger sounds = Make("SoundMananger", null, typeof(SoundMananger)).GetComponent<SoundMananger>();
        sounds.sounds = Array.ConvertAll(new[] { "ButtonPress", "Music1", "Music2", "Music3", "OutOfWater", "EnterWater", "Backflip", "SmallClaps",
            "MediumClaps", "BigClaps", "Highscore", "Death", "Coin", "HitDrone" }, name => new Sound { name = name, clip = new AudioClip { name = name } });
        return system;
    }

    /// <summary>Fills a challenge's serialized fields, as the engine's serializer does from the scene.</summary>
    static Challenge Challenge(ChallengeType type, string description, int[] taskAmount, int[] taskReward)
    {
        var challenge = new Challenge();
        foreach (var (field, value) in new (string, object)[] { ("type", type), ("description", description), ("taskAmount", taskAmount), ("taskReward", taskReward) })
        {
            typeof(Challenge).GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(challenge, value);
        }
        return challenge;
    }

    static GameObject Banner(string name, GameObject parent, int texts)
    {
        GameObject banner = Make(name, parent, typeof(RectTransform), typeof(Image));
        banner.transform.position = new Vector3(540, 1700, 0);
        for (int i = 0; i < texts; i++) Label(name + "Text" + i, banner);
        banner.SetActive(false);
        return banner;
    }

    static void Waves(Type warp, float x)
    {
        GameObject prefab = Make("Wave", null, typeof(SpriteRenderer), warp);
        Engine.Prefab(prefab);
        foreach (GameObject wave in new[] { prefab, Make("Wave", null, typeof(SpriteRenderer), warp) })
        {
            wave.transform.position = new Vector3(x, 5.9f, 0);
            warp.GetField("warpPrefab").SetValue(wave.GetComponent<MonoBehaviour>(), prefab);
        }
    }

    static SpawnableObject Spawnable(string name, Vector3 position, bool trigger)
    {
        GameObject o = Make(name, null, typeof(SpriteRenderer), typeof(BoxCollider2D), typeof(SpawnableObject));
        o.transform.position = position;
        o.GetComponent<BoxCollider2D>().isTrigger = trigger;
        if (name == "Drone") Make("Explosion", o, typeof(ParticleSystem));
        return o.GetComponent<SpawnableObject>();
    }

    static GameObject Label(string name, GameObject parent, string text = "")
    {
        GameObject o = Make(name, parent, typeof(RectTransform), typeof(Text));
        o.GetComponent<Text>().text = text;
        return o;
    }

    static GameObject Make(string name, GameObject parent, params Type[] components)
    {
        var o = new GameObject(name, components);
        if (parent != null) o.transform.parent = parent.transform;
        return o;
    }
}
