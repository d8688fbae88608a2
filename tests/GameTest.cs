using System;
using System.IO;
using System.Linq;
using Facebook.Unity;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test starts as a fresh launch: its own cleared PlayerPrefs file, time running, the finger
/// up and the analytics SDK not yet initialized; what the game prints is kept in output, and its
/// logs and exceptions in errors.
/// </summary>
public abstract class GameTest : IDisposable
{
    protected readonly StringWriter output = new StringWriter();
    protected readonly StringWriter errors = new StringWriter();
    readonly TextWriter console = Console.Out, errorConsole = Console.Error;

    protected GameTest()
    {
        Engine.RegisterScene(-1, () => { });
        Load(-1);
        PlayerPrefs.path = Path.Combine(Path.GetTempPath(), "dive-test-prefs.txt");
        PlayerPrefs.DeleteAll();
        PlayerPrefs.Save();
        Time.timeScale = 1;
        Engine.fingerDown = false;
        FB.IsInitialized = false;
        Scenes.autoSpin = Scenes.autoWater = true;
        Scenes.Register();
        Console.SetOut(output);
        Console.SetError(errors);
    }

    public void Dispose()
    {
        Console.SetOut(console);
        Console.SetError(errorConsole);
    }

    protected static void Load(int scene)
    {
        SceneManager.LoadScene(scene);
        Engine.Frame();
    }

    protected static void Frames(int count, bool hold = false)
    {
        Engine.fingerDown = hold;
        for (int i = 0; i < count; i++) Engine.Frame();
        Engine.fingerDown = false;
    }

    /// <summary>Plays frames until the condition holds, at most 20 seconds.</summary>
    protected static void Until(Func<bool> condition, bool hold = false)
    {
        for (int i = 0; i < 1200 && !condition(); i++) Frames(1, hold);
        Assert.True(condition());
    }

    protected static void Click(string name)
    {
        Button button = Object(name).GetComponent<Button>();
        if (button.interactable) button.onClick.Invoke();
        Engine.Frame();
    }

    protected static GameObject Object(string name) => GameObject.Find(name);
    protected static string Text(string name) => Object(name).GetComponent<Text>().text;
    protected static Player player => Object("Player").GetComponent<Player>();
    protected static Rigidbody2D body => Object("Player").GetComponent<Rigidbody2D>();
    protected static float y => Object("Player").transform.position.y;
    protected static float angle => Object("Player").transform.localEulerAngles.z;
    protected static Sound Sound(string name) => Array.Find(SoundMananger.instance.sounds, s => s.name == name);

    protected static void Teleport(string name, float x, float y)
    {
        Object(name).transform.position = new Vector3(x, y, 0);
    }
    protected static int Gold => GoldSystem.instance.getGold();
    protected int Count(string line) => output.ToString().Split('\n').Count(l => l.Trim() == line);

    /// <summary>The dive, with its drones, coins and airplane put away.</summary>
    protected static void LoadDive()
    {
        Load(1);
        foreach (GameObject o in Engine.sceneObjects.Where(o => o.GetComponent<SpawnableObject>() != null).ToArray()) o.SetActive(false);
    }

    /// <summary>
    /// With the defaults and no air tutorial, the Player enters the water at the perfect angle
    /// after its first leap, turns back and leaves the water again.
    /// </summary>
    protected static void SecondLeap()
    {
        LoadDive();
        player.needShowTutorialAir = false;
        Until(() => y > player.waterHeigth);
        body.rotation = 280;
        Until(() => y < player.waterHeigth);
        Until(() => y > player.waterHeigth);
    }

    /// <summary>With autoSpin off and a record above 40, the dive skips its tutorial.</summary>
    protected static void LoadSkippingTutorial()
    {
        Scenes.autoSpin = false;
        PlayerPrefs.SetFloat("maxHeigthRecord", 41);
        LoadDive();
    }

    /// <summary>
    /// With autoSpin off and a record above 40 (no tutorial), the Player leaves the water at 80°,
    /// holds for spinFrames at the top of the leap, and enters the water again.
    /// </summary>
    protected static void Leap(int spinFrames)
    {
        LoadSkippingTutorial();
        body.rotation = 80;
        Until(() => y > player.waterHeigth);
        Frames(spinFrames, true);
        Until(() => y < player.waterHeigth);
    }
}
