using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// The start: loads the title scene, then plays frames from the commands on the standard input
/// (wait S, hold S, click NAME, pause, resume, show) until it ends.
/// </summary>
public static class Program
{
    public static void Main(string[] args)
    {
        Scenes.autoSpin = !args.Contains("--no-auto-spin");
        Scenes.autoWater = !args.Contains("--no-auto-water");
        Scenes.Register();
        Engine.sceneLoaded += index => Console.WriteLine("scene " + index + " loaded");
        SceneManager.LoadScene(0);
        Engine.Frame();

        string line;
        while ((line = Console.ReadLine()) != null)
        {
            string[] words = line.Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0) continue;
            string argument = words.Length > 1 ? words[1].Trim() : "";
            switch (words[0])
            {
                case "wait":
                case "hold":
                    if (!float.TryParse(argument, NumberStyles.Float, CultureInfo.InvariantCulture, out float seconds))
                    {
                        Console.WriteLine("usage: " + words[0] + " SECONDS");
                        break;
                    }
                    Engine.fingerDown = words[0] == "hold";
                    for (int i = 0; i < Math.Round(seconds * 60); i++) Engine.Frame();
                    Engine.fingerDown = false;
                    break;
                case "click":
                    Button button = GameObject.Find(argument)?.GetComponent<Button>();
                    if (button == null)
                    {
                        Console.WriteLine("no active button named " + argument);
                        break;
                    }
                    if (button.interactable) button.onClick.Invoke();
                    Engine.Frame();
                    break;
                case "pause":
                case "resume":
                    Engine.Broadcast("OnApplicationPause", words[0] == "pause");
                    break;
                case "show":
                    Show();
                    break;
                default:
                    Console.WriteLine("unknown command: " + words[0] + " (wait S, hold S, click NAME, pause, resume, show)");
                    break;
            }
        }
        PlayerPrefs.Save();
    }

    /// <summary>Prints what each active object shows, and where the Player is.</summary>
    static void Show()
    {
        foreach (GameObject o in Engine.sceneObjects.Where(o => o.activeInHierarchy))
        {
            var parts = new List<string>();
            if (o.GetComponent<Text>() is Text text) parts.Add("text \"" + text.text.Replace("\n", " / ") + "\" " + text.color);
            if (o.GetComponent<TextMesh>() is TextMesh mesh) parts.Add("text \"" + mesh.text + "\" " + mesh.color);
            if (o.GetComponent<Image>() is Image image) parts.Add("image " + image.color + " fill " + image.fillAmount.ToString("0.00", CultureInfo.InvariantCulture));
            if (o.GetComponent<SpriteRenderer>() is SpriteRenderer sprite) parts.Add("sprite " + sprite.color);
            if (o.GetComponent<Button>() is Button button) parts.Add(button.interactable ? "button on" : "button off");
            foreach (Sound sound in o.GetComponent<SoundMananger>()?.sounds ?? new Sound[0])
            {
                if (sound.source.isPlaying && sound.source.loop) parts.Add(sound.name + " volume " + sound.source.volume.ToString("0.00", CultureInfo.InvariantCulture));
            }
            if (o.GetComponent<Player>() is Player player)
            {
                parts.Add("position " + o.transform.position + " rotation " + o.transform.localEulerAngles.z.ToString("0.0", CultureInfo.InvariantCulture)
                    + " velocity " + o.GetComponent<Rigidbody2D>().velocity);
            }
            if (parts.Count > 0) Console.WriteLine(o.name + ": " + string.Join("; ", parts));
        }
    }
}
