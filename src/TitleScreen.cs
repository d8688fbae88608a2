/*
 * Prepares the title screen. Awake makes the start button transparent and initializes the Facebook
 * SDK, and the button fades in from the first-time Init callback. Start creates a new challenge
 * for returning players, meaning the startPressed flag is set by StartButton. It then fills the
 * challenge UI whenever a current challenge exists. Resuming from pause runs the SDK setup again
 * so the app is activated again.
 */
using Facebook.Unity;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class TitleScreen : MonoBehaviour
{
    public GameObject startButton;

    private void Awake()
    {
        // Only alpha is zeroed, and the red, green and blue channels are kept for the later
        // fade-in.
        startButton.GetComponent<Image>().color = new Color(startButton.GetComponent<Image>().color.r, startButton.GetComponent<Image>().color.g, startButton.GetComponent<Image>().color.b, 0);

        initFB();
    }

	private void Start()
	{
        var startPressed = PlayerPrefs.GetInt("startPressed", 0);

        if(startPressed != 0)
        {
            // First-time players, who have never pressed start, skip challenge creation.
            ChallengeSystem.instance.createNewChallange();
        }

        if(ChallengeSystem.instance.getCurrentChallenge() != null)
        {
            ChallengeSystem.instance.onPopulateUI();
        }
    }

    void OnApplicationPause(bool pauseStatus)
    {
        // pauseStatus is false when the app returns to the foreground.
        if (!pauseStatus)
        {
            initFB();
        }
    }

    void initFB()
    {
        if (FB.IsInitialized)
        {
            FB.ActivateApp();
        }
        else
        {
            // Init runs asynchronously, and the callback activates the app and then reveals the
            // button.
            FB.Init(delegate () {
                FB.ActivateApp();
                startButton.GetComponent<Image>().DOFade(1, 1f);
            });
        }
    }
}
