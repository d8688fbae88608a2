/*
 * Starts a run when the assigned button is clicked. The first press ever records a persistent flag
 * and logs one Facebook app event, then every press plays the button sound and loads build scene
 * index 1. TitleScreen reads the same flag on later launches.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using Facebook.Unity;

public class StartButton : MonoBehaviour
{
    public Button startButton;

    // Start is called before the first frame update
    void Start()
    {
        startButton.onClick.AddListener(() =>
        {
            restart();
        });
    }

    public void restart()
    {
        var startPressed = PlayerPrefs.GetInt("startPressed", 0);

        // The flag stays set in PlayerPrefs, so the event is logged only once per install.
        if (startPressed == 0)
        {
            PlayerPrefs.SetInt("startPressed", 1);
            FB.LogAppEvent("startPressed");
        }

        SoundMananger.instance.Play("ButtonPress");
        SceneManager.LoadScene(1);
    }

	void Update()
	{
		
	}
}
