/*
 * Runs a radial timing meter that grades how well the player times a dive. While the game is
 * running, the frame the player starts falling with an angle inside the allowed tolerance starts
 * doStart, which drains the fill from 1 to 0 over 2.01 seconds and tints it green. When downward
 * velocity ends, stopTween freezes the fill and grades it, so less remaining fill earns a better
 * grade. The isGoingDown flag allows one start per descent, and it allows a stop only after a
 * start.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class TimmingBar : MonoBehaviour
{
    /// <summary>
    /// Grade thresholds on the remaining fill, checked from the tightest upward. Example: a fill of
    /// 0.12 misses insane (0.05) and perfect (0.1) but passes great (0.15), so it shows GREAT with
    /// color index 2.
    /// </summary>
    public float okPercent = 0.3f;
    public float goodPercent = 0.2f;
    public float greatPercent = 0.15f;
    public float perfectPercent = 0.1f;
    public float insanePercent = 0.05f;
    public float firstFloorExplosionTime = 3.9f;
    public float speedIncrementRatio = 0.01f;
    public float minSpeedLimit = 0.5f;

    private Color initColor;
    public GameObject innerCircle;

    private bool started = false;
    private float elapsedTime = 0;
    private int currentStage = 4;

    public GameObject parent;
    public GameObject congratzText;
    public Color[] colors;

    public int[] goldRewards;
    public ParticleSystem particle;

    public GameObject player;
    private bool isGoingDown = false;
    private bool canPlay = true;

    void Start()
    {
        initColor = GetComponent<Image>().color;
        // The inner circle's fill marks the size of the great zone on the meter.
        innerCircle.GetComponent<Image>().fillAmount = greatPercent;
        congratzText.SetActive(false);
        player = GameObject.Find("Player");
    }

    public void doStart()
    {
        innerCircle.GetComponent<Image>().fillAmount = greatPercent;

        GetComponent<Image>().fillAmount = 1;
        GetComponent<Image>().color = initColor;
        congratzText.SetActive(false);

        float totalTime = 2.01f;

        // A linear drain, so the fill falls by about 0.5 per second.
        GetComponent<Image>().DOFillAmount(0f, totalTime).SetEase(Ease.Linear);
        GetComponent<Image>().DOColor(Color.green, totalTime);
        innerCircle.SetActive(true);
    }

    void Update()
    {
        if (!player.GetComponent<Player>().gameStarted)
            return;

        // Once the fill passes into the great zone, the marker is hidden so it doesn't cover the
        // draining bar.
        if (getCurrentFill() < greatPercent)
        {
            innerCircle.SetActive(false);
        }

        if (player.GetComponent<Rigidbody2D>().velocity.y < 0)
        {
            Debug.Log(player.GetComponent<Rigidbody2D>().rotation);

            if (!isGoingDown)
            {
                var angle = player.GetComponent<Player>().getInAngle();

                // eulerAngles.z is in the 0 to 360 range, so outAngle is compared on that scale
                // without wrapping.
                var currentDiference = Mathf.Abs(angle.eulerAngles.z - player.GetComponent<Player>().outAngle);

                // Tolerance moves from the end value toward the init value as maxHeigth rises.
                // Example: init 10, end 30, threshold height 100, maxHeigth 40 gives 10 + 20 ×
                // 60/100 = 22 degrees. The Max keeps the factor at 1/100 or more for heights at or
                // above the threshold.
                var maxAngleDiference = player.GetComponent<Player>().perfectAngleDiferenceInit + (player.GetComponent<Player>().perfectAngleDiferenceEnd - player.GetComponent<Player>().perfectAngleDiferenceInit) * (Mathf.Max(player.GetComponent<Player>().maxAngleDiferenceHeigth - player.GetComponent<Player>().maxHeigth, 1) / player.GetComponent<Player>().maxAngleDiferenceHeigth);

                if (currentDiference <= maxAngleDiference)
                {
                    doStart();
                    isGoingDown = true;
                }
            }
        }
        else
        {
            // Vertical velocity at zero or above ends the descent, so the grade is taken at the
            // bottom of the dive.
            if (isGoingDown)
            {
                stopTween();
                isGoingDown = false;
            }
        }
    }

    public void setCurrentStage(int stage)
    {
        currentStage = stage;
    }

    public float getTotalTime()
    {
        // The subtracted term is zero, so this returns firstFloorExplosionTime floored at
        // minSpeedLimit, which is 3.9 with the defaults.
        return Mathf.Max(firstFloorExplosionTime - (0.0f * speedIncrementRatio), minSpeedLimit);
    }

    public void stopTween()
    {
        innerCircle.SetActive(true);

        // A near-instant fade hides the marker before the result shows.
        innerCircle.GetComponent<Image>().DOFade(0, 0.01f);

        // Killing the fill and color tweens freezes the fill at the value graded below.
        GetComponent<Image>().DOKill();

        var text = congratzText.GetComponent<Text>();
        congratzText.SetActive(true);

        // Index 5 is the MEH fallback, so colors needs at least six entries.
        int colorIdx = 5;

        if (isInsane())
        {
            text.GetComponentInChildren<Text>().text = "INSANE!";
            colorIdx = 0;
            particle.Emit(10);
        }
        else if (isPerfect())
        {
            colorIdx = 1;
            text.GetComponentInChildren<Text>().text = "PERFECT!";

        }
        else if (isGreat())
        {
            colorIdx = 2;
            text.GetComponentInChildren<Text>().text = "GREAT!";
        }
        else if (isGood())
        {
            colorIdx = 3;
            text.GetComponentInChildren<Text>().text = "GOOD!";
        }
        else if (isOk())
        {
            colorIdx = 4;
            text.GetComponentInChildren<Text>().text = "OK!";
        }
        else
        {
            text.GetComponentInChildren<Text>().text = "MEH!";
        }

        var preColor = colors[colorIdx];

        // Rebuilding the color drops the stored alpha, so the text and bar are fully opaque even
        // after an earlier fade.
        var color = new Color(preColor.r, preColor.g, preColor.b);

        text.color = color;
        GetComponent<Image>().color = color;

        // GOOD, OK and MEH (indices 3 to 5) only show the marker again and skip the celebration
        // effects.
        if (colorIdx >= 3)
        {
            innerCircle.GetComponent<Image>().DOFade(1, 0.01f);

            return;
        }

        // For the top three grades, the frozen fill moves to the inner circle while the outer bar
        // resets to full and fades out over one second.
        var fillAmount = GetComponent<Image>().fillAmount;

        innerCircle.GetComponent<Image>().fillAmount = fillAmount;
        GetComponent<Image>().fillAmount = 1;

        innerCircle.GetComponent<Image>().DOFade(1, 0.21f).SetDelay(0.21f);

        GetComponent<Image>().DOFade(0, 1f);
        // The parent's x scale is used for both axes. It grows to 1.4× and back in two yoyo loops,
        // about 0.42 seconds in all.
        parent.transform.DOScale(new Vector3(parent.transform.localScale.x * 1.4f, parent.transform.localScale.x * 1.4f, 1), 0.21f).SetLoops(2, LoopType.Yoyo);
    }

    public float getCurrentFill()
    {
        return GetComponent<Image>().fillAmount;
    }

    public bool isOk()
    {
        return getCurrentFill() <= okPercent;
    }

    public bool isGood()
    {
        return getCurrentFill() <= goodPercent;
    }

    public bool isGreat()
    {
        return getCurrentFill() <= greatPercent;
    }

    public bool isPerfect()
    {
        return getCurrentFill() <= perfectPercent;
    }

    public bool isInsane()
    {
        return getCurrentFill() <= insanePercent;
    }
}
