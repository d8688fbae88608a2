/*
 * Drives a 2D diving character that swims underwater, leaps above a water line and must re-enter
 * at a mirrored angle. Each frame, Update picks air or water physics by height, counts backflips
 * in the air and grades the dive when the body drops back below the line. Good dives and backflips
 * add to a shared acc value that raises underwater speed and slowly decays. Tutorial flags, the
 * game-started and game-ended flags and records kept in PlayerPrefs gate the input handling, the
 * UI and the challenge progress. Start and Awake must run first, because Update depends on the
 * Rigidbody and the upgrade fractions they set up.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using MoreMountains.NiceVibrations;
using Facebook.Unity;

public class Player : MonoBehaviour {

    /// <summary>
    /// Base underwater forward speed; getCurrentSpeed divides by it, so it must be nonzero.
    /// </summary>
    public float speed = 20.5f;
    public int goldForBackflip = 1;
    public float floatation = 5;
    private Rigidbody2D rb;
    public TextMesh angleText;
    /// <summary>
    /// The upgrade values are fractions: the stored level times the UpgradeSystem ratio, divided by
    /// 100.
    /// </summary>
    private float speedUpgrade;
    private float accUpgrade;
    private float goldUpgrade;
    private float fuelUpgrade;
    public GameObject countDown;

    /// <summary>
    /// Highest y reached this run; it only grows and drives the height-scaled angle windows.
    /// </summary>
    public float maxHeigth;
    private float totalHeigth;
    private float maxHeigthRecord;

    public GameObject oops;
    public GameObject altitudeText;
    public GameObject maxAltitudeText;
    public GameObject maxAltitudeRecordText;
    public GameObject recordLine;
    public GameObject currentLine;
    public GameObject backflipText;
    public GameObject diveText;
    public GameObject destructionText;
    public GameObject plusText;
    public GameObject tutorial;

    public float normalRotationSpeed = 2.5f;
    public float rotationSpeed = 2.5f;
    public float rotationIncrement = 0.5f;
    public float rotationMax = 11;
    /// <summary>
    /// Height at which the dive angle windows stop shrinking; above it the scaling ratio bottoms
    /// out at 1/200.
    /// </summary>
    public float maxAngleDiferenceHeigth = 200f;

	public float perfectAngleDiferenceInit = 15;
    public float perfectAngleDiferenceEnd = 2;
	public float perfectAngleSpeedBoost = 1.5f;

	public float okAngleDiferenceInit = 30;
    public float okAngleDiferenceEnd = 5f;
	public float okAngleSpeedBoost = 1.2f;

	public float badAngleDiference = 30;
	public float backflipSpeedBoost = 2;
	public float destructionBonus = 1;
    public float rightHeigthRatio = 0.7f;
    /// <summary>
    /// Any local z angle from deathRangeMin to deathRangeMax on water entry kills outright, before
    /// the angle is graded.
    /// </summary>
    public float deathRangeMin = 90;
    public float deathRangeMax = 220;
    public float waterDesaceleration = 0.001f;
    public float waterHeigth = 5.9f;

    // Debug values
    public bool resetHighscore;
    [HideInInspector]
    public bool gameStarted;
    private bool gameEnded;
    private float lastRotation;
    private float rotatedAmount;
    private float diveAnimDelay = 1.1f;
    public bool autoWater = true;

    public bool autoSpin = true;
    [HideInInspector]
    public bool autoSpinRightAngle = true;
    /// <summary>
    /// The autoSpin entry rotation adds maxHeigth / altitudeAngleRatio degrees, capped at
    /// maxAngleBonus.
    /// </summary>
    public float altitudeAngleRatio = 5;
    public float maxAngleBonus = 10f;
    public float deepnessToStartRotation = 4;
    public float startAngle = 80;
    public float rotationTime = 0.5f;
    public float airGravity = 1;

    /// <summary>
    /// The n-th backflip in one jump is worth backflipSpeedBoost times this ratio to the power n−1.
    /// </summary>
    public float multipleSpinsDecreaseRatio = 0.1f;

    public GameObject currentSpeedText;

    public GameObject greatPlace;
    public Button restartButton;
    public GameObject gameEndedScreen;
    public GameObject confetti;
    private GameObject character;
    public float lastJumpMaxHeigth;

    public GameObject gameUI;
    public GameObject goldUI;

    public GameObject backflipTooltip;

    [HideInInspector]
    public bool firstDive = true;

    [HideInInspector]
    public bool needShowTutorial = true;

    public bool needShowTutorialAir = true;

    /// <summary>
    /// Counted in frames, not seconds: Update decrements it once per frame.
    /// </summary>
    private int timeToTuto = 20;
    bool canAnimSpeedText = true;

    private float lateralMovement;
    private float lateralMovementUnderwater;
    private int dronesHit;
    private int totalPerfectDives;

    private void Start()
    {
        // The record defaults to 20 when none is stored, and it is written back from
        // updateDebugData.
        maxHeigthRecord = PlayerPrefs.GetFloat("maxHeigthRecord", 20);

        if (resetHighscore)
        {
            // This wipes every PlayerPrefs key, including totals and upgrade levels, not only the
            // highscore.
            PlayerPrefs.DeleteAll();
            maxHeigthRecord = 20;
        }

        restartButton.onClick.AddListener(() =>
        {
            SoundMananger.instance.Play("ButtonPress");
            SceneManager.LoadScene(1);
        });

        gameUI.SetActive(false);
        goldUI.SetActive(false);
        currentLine.SetActive(false);
        recordLine.SetActive(false);

        if (autoSpin)
        {
            // gameStarted is set at once by startGame, so play begins while the countdown is still
            // showing; the GO step sets it again.
            StartCoroutine(CountDown(3));

            startGame();
        }
        else
        {
            countDown.SetActive(false);
            greatPlace.SetActive(false);
            Time.timeScale = 1;
            gameStarted = true;
            

            // A record above 40 means the player has already jumped high before, so the air
            // tutorial is skipped and the gameplay UI is shown at once.
            if(maxHeigthRecord > 40)
            {
                canPlay = true;
                needShowTutorialAir = false;
                onTutorialEnd();
            }
        }

        totalHeigth = PlayerPrefs.GetInt("TOTAL_ALTITUDE", 0);
        totalSpins = PlayerPrefs.GetInt("TOTAL_BACKFLIPS", 0);
        totalPerfectDives = PlayerPrefs.GetInt("PERFECT_DIVE", 0);
        dronesHit = PlayerPrefs.GetInt(ChallengeType.HIT_DRONES.ToString(), 0);

        // Example: upgrade level 3 with a ratio of 10 gives 3 * 10 / 100 = 0.3, a 30% bonus.
        speedUpgrade = PlayerPrefs.GetInt("UPGRADE_LEVEL_" + 0, 0) * UpgradeSystem.instance.ratios[0] / 100f;
        accUpgrade = PlayerPrefs.GetInt("UPGRADE_LEVEL_" + 1, 0) * UpgradeSystem.instance.ratios[1] / 100f;
        goldUpgrade = PlayerPrefs.GetInt("UPGRADE_LEVEL_" + 2, 0) * UpgradeSystem.instance.ratios[2] / 100f;
    }

    private void startGame() {
        gameStarted = true;

        if (autoWater)
        {
            // Freezing X and rotation leaves the body free only to move vertically under physics;
            // rotation is then changed through rb.rotation and tweens.
            rb.constraints = RigidbodyConstraints2D.FreezeRotation | RigidbodyConstraints2D.FreezePositionX;
        }
    }

    void Awake() {
        rb = GetComponent<Rigidbody2D>();
        rb.gravityScale = 0;
        rb.rotation = 0;

        // The character visual is child 3; die detaches it and lets it fall as its own body.
        character = transform.GetChild(3).gameObject;
    }

    private bool canPlay;
    private bool jumpOutOfWaterAgain;

    // Update is called once per frame
    void Update()
    {
        // After 20 frames of play the tutorial is shown, and holding the mouse enables input
        // through canPlay.
        if (needShowTutorial && gameStarted)
        {
            timeToTuto--;

            if (timeToTuto < 0)
            {
                tutorial.SetActive(true);
                countDown.SetActive(false);
                diveText.SetActive(false);
                tutorial.transform.GetChild(3).gameObject.SetActive(false);
                tutorial.transform.GetChild(4).gameObject.SetActive(false);

                if (Input.GetMouseButton(0))
                {
                    canPlay = true;
                }
            }
        }

        if (needShowTutorialAir && outOfWater)
        {
            if (needShowTutorial)
            {
                FB.LogAppEvent("tutorialJumpOutOfWater");
            }

            needShowTutorial = false;
            tutorial.SetActive(false);
            canPlay = false;

            // Once falling, time is frozen and the player holds to turn the body in 10-degree
            // steps; SetUpdate(true) lets that tween run while timeScale is 0.
            if (rb.velocity.y < 0)
            {
                Time.timeScale = 0;
                tutorial.SetActive(true);
                tutorial.transform.GetChild(3).gameObject.SetActive(true);
                tutorial.transform.GetChild(4).gameObject.SetActive(true);
                tutorial.transform.GetChild(1).gameObject.SetActive(false);
                tutorial.transform.GetChild(2).gameObject.SetActive(false);
                tutorial.transform.GetChild(2).GetComponent<TextMesh>().color = Color.black;

                if (Input.GetMouseButton(0))
                {
                    // The angle is checked both before and after the step, so the tutorial can end
                    // when either position is within the perfect window.
                    checkTutorialAngle();
                    transform.DORotate(new Vector3(0, 0, 10), 0.15f).SetEase(Ease.Linear).SetRelative().SetUpdate(true).OnComplete(() =>
                    {
                        checkTutorialAngle();
                    });
                }
            }
        }

        if(!needShowTutorialAir && outOfWater)
        {
            needShowTutorial = false;
            tutorial.SetActive(false);
        }

        updateDebugData();

        altitudeText.GetComponent<Text>().text = string.Empty + (int) transform.position.y;
        maxAltitudeText.GetComponent<Text>().text = string.Empty + (int) (maxHeigth) + " ↑" ;
        maxAltitudeRecordText.GetComponent<Text>().text = string.Empty + (int) maxHeigthRecord + " ↑";
        recordLine.transform.position = new Vector3(transform.position.x, maxHeigthRecord, 0);
        currentLine.transform.position = new Vector3(transform.position.x, maxHeigth, 0);

        if (maxHeigthRecord <= maxHeigth) currentLine.SetActive(false);

        // The highscore sound and haptic wait for the fall after a new record, and
        // playedHighscoreSound keeps them to one play per run.
        if (madeNewHighscore)
        {
            if (rb.velocity.y < 0)
            {
                if (!playedHighscoreSound)
                {
                    SoundMananger.instance.Play("Highscore");
                    MMVibrationManager.Haptic(HapticTypes.Success);
                }

                madeNewHighscore = false;
                playedHighscoreSound = true;
            }
        }

        // Trail child 1 draws only in the air and child 2 only underwater.
        transform.GetChild(1).gameObject.GetComponent<TrailRenderer>().emitting = outOfWater;
        transform.GetChild(2).gameObject.GetComponent<TrailRenderer>().emitting = !outOfWater;

        if (transform.position.y > waterHeigth) 
        {
            rb.gravityScale = airGravity;
            rb.drag = 0;
            
            // This branch runs only on the first frame above the water line and records the exit
            // angle that the dive is later graded against.
            if (!outOfWater)
            {
                if (firstDive)
                {
                    // The first jump has no real exit angle, so a fixed 80 is used.
                    outAngle = 80;
                }
                else
                {
                    outAngle = transform.localEulerAngles.z;
                }

                firstDive = false;
    
                lastRotation = rb.rotation;
                // Seeding with twice the exit angle counts the turn needed to mirror the exit as
                // already done. Example: exit 80 starts at 160, so 200 more degrees make the first
                // backflip.
                rotatedAmount = outAngle * 2;

                FB.LogAppEvent("jumpOutOfWaterAgain");
                SoundMananger.instance.Play("OutOfWater");
                MMVibrationManager.Haptic(HapticTypes.LightImpact);

                jumpOutOfWaterAgain = true;
            }

            // Absolute values are compared, so turning either way adds to the total.
            rotatedAmount += Math.Abs(Math.Abs(rb.rotation) - lastRotation);
            lastRotation = Math.Abs(rb.rotation);

            int spins = (int)(rotatedAmount / 360f);
            if (spins > 0)
            {
                // Only a newly completed spin pays. Example: goldForBackflip 1 and goldUpgrade 0.5
                // give 1 + (int)0.125 = 1 gold.
                if(spins > lastSpins) 
                {
                    Instantiate(backflipTooltip, new Vector3(transform.position.x - 0.9f, transform.position.y + 1.3f, 0), new Quaternion());
                    SoundMananger.instance.Play("Backflip", 0.9f + 0.1f * spins);
                    
                    GoldSystem.instance.changeGold(goldForBackflip + (int) (goldForBackflip * goldUpgrade / 4));
                    lastSpins = spins;
                }

            }

            outOfWater = true;
        }
        else 
        {
            
            // The first frame back underwater after a jump: the dive is graded, then spins and
            // input state are reset.
            if (outOfWater)
            { 
                autoSpinRightAngle = false;

                if (gameStarted)
                {
                    if (checkAngle())
                    {
                        // A fatal entry leaves Update early, so the rotation bonus, the spin
                        // totals and the underwater velocity are skipped on that frame.
                        return;
                    }

                    if (jumpOutOfWaterAgain)
                    {
                        jumpOutOfWaterAgain = false;
                        FB.LogAppEvent("diveWithoutDyingAgain");
                    }

                    checkRotation();

                    if(!needShowTutorialAir)
                    {
                        onTutorialEnd();
                    }

                    SoundMananger.instance.Play("EnterWater");
                    MMVibrationManager.Haptic(HapticTypes.LightImpact);

                    totalSpins += lastSpins;
                    lastSpins = 0;
                }


                if (gameStarted && autoSpin)
                {
                    float continuousAngle = Mathf.Min(maxHeigth / altitudeAngleRatio, maxAngleBonus);
                    float rotationToAdd = (360 - transform.localEulerAngles.z);
                    // The relative turn of (360 − z) brings the body back to 0, so it ends at
                    // startAngle + continuousAngle. Example: maxHeigth 30 gives 6, so it ends at
                    // 86 degrees, after a delay of deepnessToStartRotation seconds.
                    transform.DORotate(new Vector3(0, 0, rotationToAdd + startAngle + continuousAngle), rotationTime, RotateMode.FastBeyond360).SetEase(Ease.Linear).SetRelative().SetDelay(deepnessToStartRotation);
                }

                lastJumpMaxHeigth = 0;
            }

            outOfWater = false;
            rb.gravityScale = 0f;
            rb.drag = 1;

            lateralMovementUnderwater += Math.Abs(transform.position.x - lastPosX);

            // Example: speed 20.5, speedUpgrade 0.3 and acc 2 give 20.5 + 6.15 + 2 = 28.65.
            float finalSpeed = speed + speed * speedUpgrade + acc;
            if (!gameStarted)
            {
                finalSpeed = 10;
            }

            // Underwater the velocity is set every frame from the facing direction, so physics
            // forces do not build up while swimming; after death it keeps what die() gave it.
            if (!gameEnded) rb.velocity = transform.up * floatation + transform.right * finalSpeed;
            // acc drops by waterDesaceleration each frame underwater and never goes below 0.
            acc = Mathf.Max(0, acc - waterDesaceleration);
        }

        if (!gameStarted || gameEnded) {
            return;
        }

        lateralMovement += Mathf.Abs(transform.position.x - lastPosX);
        if (transform.position.y > 0)
        {
            // Only upward motion above y 0 adds to the lifetime altitude, so falling never
            // subtracts.
            totalHeigth += Math.Max(transform.position.y - lastPosY, 0);
        }

        lastPosX = transform.position.x;
        lastPosY = transform.position.y;

        // Control section
        if (autoWater)
        {
            // Sprint to make the decision
            if (outOfWater)
            {
                if (autoSpin)
                {
					if (Input.GetMouseButton(0) && !autoSpinRightAngle)
					{
                        if (needShowTutorial == false || tutorial.activeSelf)
                        {
                            // The angle locks only when the body is below rightHeigthRatio of this
                            // jump's peak, on low runs under 50, or when falling on runs under 70;
                            // early presses on higher jumps are ignored.
                            if (transform.position.y < lastJumpMaxHeigth * rightHeigthRatio || maxHeigth < 50 || (maxHeigth < 70 && rb.velocity.y < 0))
                            {
                                autoSpinRightAngle = true;
                                Quaternion inAngle = getInAngle();
                                // getInAngle mirrors the current angle, so a dive that mirrors the
                                // exit gives a difference near 0.
                                float angle = Math.Abs(inAngle.eulerAngles.z - outAngle);

                                // Same height scaling as checkAngle, but here the ok window
                                // interpolates from End toward Init by the ratio, so it is Init
                                // at height 0 and narrows to End. Example: maxHeigth 100 gives
                                // 5 + (30 - 5) * 0.5 = 17.5 degrees.
                                float dinamicOkDiferenceCorrection = Mathf.Max(maxAngleDiferenceHeigth - maxHeigth, 1);
                                float dinamicOkDiferenceRatio = dinamicOkDiferenceCorrection / maxAngleDiferenceHeigth;

                                float dinamicOkDiference = okAngleDiferenceEnd + (okAngleDiferenceInit - okAngleDiferenceEnd) * dinamicOkDiferenceRatio;

                                if (angle >= dinamicOkDiference)
                                {
                                    
                                        greatPlace.GetComponent<Image>().color = Color.red;
                                    oops.SetActive(true);
                                }
                                else
                                {
                                    // An accepted lock makes the next spin faster, up to
                                    // rotationMax per frame.
                                    rotationSpeed = Mathf.Min(rotationSpeed + rotationIncrement, rotationMax);
                                    if (needShowTutorial)
                                    {
                                        Time.timeScale = 1;
                                        tutorial.SetActive(false);
                                        // Ending the tutorial snaps the body to 269 degrees,
                                        // pointing it down for the dive.
                                        rb.rotation = 269;
                                    }
                                    needShowTutorial = false;
                                }
                            }
                        }
					}

					// Until the angle is locked, the body keeps spinning by rotationSpeed every
					// frame without input.
					if (!autoSpinRightAngle)
					{
						rb.rotation += rotationSpeed;
					}
                }
                else
                {
                    if (Input.GetMouseButton(0))
                    {
                        rb.rotation += rotationSpeed;
                    }
                }
            }
        }
        else
        {
            if (Input.GetMouseButton(0) && canPlay)
            {
                rb.rotation += normalRotationSpeed;
            }
        }

        // Each milestone is logged once per Player instance, because reachedLevel is kept across
        // frames.
        int[] levels = { 25, 50, 75, 100, 200 };
        if(reachedLevel == null)
        {
            reachedLevel = new bool[levels.Length];
        }
        
        for(int i = 0; i < reachedLevel.Length; i++)
        {
            if(maxHeigth > levels[i] && !reachedLevel[i])
            {
                reachedLevel[i] = true;
                FB.LogAppEvent("reached" + levels[i]);
            }
        }
        
        checkChallenges();
    }

    /// <summary>
    /// Starts the challenges, shows the gameplay UI and height lines, and enables input.
    /// </summary>
    void onTutorialEnd()
    {
        ChallengeSystem.instance.init();
        gameUI.SetActive(true);
        goldUI.SetActive(true);

        canPlay = true;
        currentLine.SetActive(true);
        recordLine.SetActive(true);

    }

    private bool[] reachedLevel;

    /// <summary>
    /// Feeds the active challenge its current value. The cumulative counters are also saved to
    /// PlayerPrefs each frame, so they carry over into the next run.
    /// </summary>
    private void checkChallenges()
    {
        Challenge challenge = ChallengeSystem.instance.getCurrentChallenge();

        if (challenge == null) return;

        switch (challenge.getChallengeType())
        {
            case ChallengeType.REACH:
                challenge.setCurrentAmount((int)maxHeigth);
                break;
            case ChallengeType.SPEED:
                challenge.setCurrentAmount((int)getCurrentSpeed());
                break;
            case ChallengeType.BACKFLIPS:
                challenge.setCurrentAmount(lastSpins);
                break;
            case ChallengeType.TOTAL_ALTITUDE:
                int totalAltitude = (int)totalHeigth;
                challenge.setCurrentAmount(totalAltitude);
                
                PlayerPrefs.SetInt("TOTAL_ALTITUDE", totalAltitude);
                break;
            case ChallengeType.TOTAL_BACKFLIPS:
                challenge.setCurrentAmount(totalSpins);
                
                PlayerPrefs.SetInt("TOTAL_BACKFLIPS", totalSpins);
                break;
            case ChallengeType.LATERAL_MOVEMENT:
                challenge.setCurrentAmount((int)lateralMovement);
                break;
            case ChallengeType.LATERAL_MOVEMENT_UNDERWATER:
                challenge.setCurrentAmount((int)lateralMovementUnderwater);
                break;
            case ChallengeType.HIT_DRONES:
                challenge.setCurrentAmount(dronesHit);

                PlayerPrefs.SetInt(ChallengeType.HIT_DRONES.ToString(), dronesHit);
                break;
            case ChallengeType.PERFECT_DIVE:
                challenge.setCurrentAmount(totalPerfectDives);

                PlayerPrefs.SetInt("PERFECT_DIVE", totalPerfectDives);
                break;
            case ChallengeType.REACH_MILESTONE:
                break;
        }
    }

    /// <summary>
    /// The tutorial passes only inside the tightest window, perfectAngleDiferenceEnd, whatever the
    /// height.
    /// </summary>
    private void checkTutorialAngle()
    {
        Quaternion inAngle = getInAngle();
        float angle = Math.Abs(inAngle.eulerAngles.z - outAngle);
        float perfectRange = perfectAngleDiferenceEnd;
        if(angle <= perfectRange)
        {
            FB.LogAppEvent("tutorialSpinToPerfectAngle");
            needShowTutorialAir = false;
            Time.timeScale = 1;
            tutorial.SetActive(false);
        }
    }

// Timer UI
    IEnumerator CountDown(int count)
    {
        if (count > 0)
        {
            SoundMananger.instance.Play("ButtonPress", 2);
            countDown.GetComponent<Text>().text = string.Empty + count;
            countDown.transform.DOScale(new Vector3(4,4,4), 0.2f).SetLoops(2, LoopType.Yoyo);
            yield return new WaitForSeconds(0.4f);
            StartCoroutine(CountDown(count - 1));
        }
        else
        {
            countDown.GetComponent<Text>().text = "GO!";
            countDown.transform.DOScale(new Vector3(4, 4, 4), 0.25f).SetLoops(2, LoopType.Yoyo).
            OnStart(() => 
            {
                gameStarted = true;
            }).
            OnComplete(() =>
            {
                countDown.SetActive(false);
            });
        }
    }

    //Auto spin animation
    IEnumerator RotateJetUp()
    {
        if (gameStarted)
            yield return new WaitForSeconds(0);
        else
        {
            yield return new WaitForSeconds(0.1f);
            if (transform.position.y < 4)
            {
                transform.DORotate(new Vector3(0, 0, 80), 0.5f).OnComplete(() =>
                {
                    if (!gameStarted)
                    {
                        StartCoroutine(RotateJetDown());
                    }
                });
                
            }
            else
            {
                StartCoroutine(RotateJetUp());
            }


        }

            
    }

    /// <summary>
    /// The matching half of the idle loop: once y is above 8, it swings through 150 to 280 degrees
    /// in two 0.25-second steps and then hands back to RotateJetUp.
    /// </summary>
    IEnumerator RotateJetDown()
    {
        if (gameStarted)
            yield return new WaitForSeconds(0);
        else
        {
            yield return new WaitForSeconds(0.1f);
            if (!gameStarted)
            {
                if (transform.position.y > 8)
                {
                    transform.DORotate(new Vector3(0, 0, 150), 0.25f).SetEase(Ease.Linear);
                    transform.DORotate(new Vector3(0, 0, 280), 0.25f).SetDelay(0.251f).SetEase(Ease.Linear)
                    .OnComplete(() =>
                    {
                        StartCoroutine(RotateJetUp());
                    });
                }
                else
                {
                    StartCoroutine(RotateJetDown());
                }
            }
        }
    }

    /// <summary>
    /// Turns the spins from the last jump into speed with diminishing returns.
    /// </summary>
    void checkRotation()
    {
        int spins = (int)(rotatedAmount / 360f);

        if (spins > 0)
        {
            float backFlipAcc = 0;
            for (int i = 0; i < spins; i++)
            {
                // Example: 3 spins with a boost of 2 and a ratio of 0.1 give 2 + 0.2 + 0.02 = 2.22
                // before the upgrade is applied.
                backFlipAcc += backflipSpeedBoost * (float)Math.Pow(multipleSpinsDecreaseRatio, i);
            }

            backFlipAcc += backFlipAcc * accUpgrade;
            acc += backFlipAcc;

            showTrickFeedback("Backflip↺ x" + spins, backflipText, Color.green);
        }

        //sound
	    if(spins >= 8){
	    	SoundMananger.instance.Play("BigClaps");
	    }
	    else if(spins >= 5){
			SoundMananger.instance.Play("MediumClaps");
	    }
	    else if(spins >= 2){
			SoundMananger.instance.Play("SmallClaps");
	    }
    }

    /// <summary>
    /// Fades the text in over 0.4 seconds, holds it for 1 second, then moves it onto the speed
    /// label while shrinking it. When done, it hides the text, pulses the label and restores the
    /// original position and scale for reuse.
    /// </summary>
    void showTrickFeedback(string text, GameObject textfield, Color color) {
        Vector3 initPos = textfield.transform.position;
        textfield.SetActive(true);
        textfield.GetComponent<Text>().color = color;
        textfield.GetComponent<Text>().DOFade(0, 0);
        textfield.GetComponent<Text>().text = text;
        textfield.GetComponent<Text>().DOFade(1, 0.4f).OnComplete(() =>
        {
            textfield.GetComponent<RectTransform>().DOMove(new Vector2(currentSpeedText.transform.position.x, currentSpeedText.transform.position.y), 0.5f).SetDelay(1);
            textfield.GetComponent<RectTransform>().DOScale(new Vector3(), 0.6f).SetDelay(1).OnComplete(() =>
            {
                textfield.SetActive(false);

                // canAnimSpeedText and the scale check stop overlapping pulses when several
                // feedback texts finish together.
                if (currentSpeedText.transform.localScale.x == 1 && canAnimSpeedText)
                {
                    
                    canAnimSpeedText = false;
                    currentSpeedText.GetComponent<Text>().text = getCurrentSpeed().ToString("0.0") + "X";
                    currentSpeedText.transform.DOScale(1.2f, 0.3f).SetEase(Ease.InOutElastic).SetLoops(2, LoopType.Yoyo);
                    currentSpeedText.GetComponent<Text>().DOColor(color, 0.5f).SetEase(Ease.InOutElastic).SetLoops(2, LoopType.Yoyo).OnComplete(() => 
                    {
                        canAnimSpeedText = true;
                    });
                    
                }

                textfield.transform.position = initPos;
                textfield.transform.localScale = new Vector2(1, 1);
            });
        });

        // Shows a "+" when backflip and dive feedback are both visible. The inner call sees
        // plusText already active, so it does not recurse again.
        if (backflipText.gameObject.activeInHierarchy && diveText.gameObject.activeInHierarchy && !plusText.gameObject.activeInHierarchy)
        {
            showTrickFeedback("+", plusText, color);
        }
    }

    /// <summary>
    /// A multiplier over base speed that ignores speedUpgrade. Example: speed 20.5 with acc 10.25
    /// shows 1.5X.
    /// </summary>
    private float getCurrentSpeed()
    {
        return (speed + acc) / speed;
    }

    bool madeNewHighscore;

    /// <summary>
    /// Apart from the angle label, this tracks the run maximum, the saved record and the peak of
    /// the current jump, which the lock timing reads.
    /// </summary>
    void updateDebugData()
    {
        angleText.text = string.Empty + transform.localEulerAngles.z.ToString("F");

        //record heigth logic
        if (transform.position.y > maxHeigth)
        {
            maxHeigth = transform.position.y;
            if(maxHeigth > maxHeigthRecord)
            {
                maxHeigthRecord = maxHeigth;
                PlayerPrefs.SetFloat("maxHeigthRecord", maxHeigthRecord);
                PlayerPrefs.Save();
                madeNewHighscore = true;
            }
        }

        if (transform.position.y > lastJumpMaxHeigth)
        {
            // Reset to 0 on each water entry, so this holds the peak of the current jump only.
            lastJumpMaxHeigth = transform.position.y;
        }
    }

    [HideInInspector]
    public float outAngle;

    private int lastSpins;
    private int totalSpins;

    /// <summary>
    /// Grades the water entry and returns true if it killed the player.
    /// </summary>
    bool checkAngle() {
        Quaternion inAngle = getInAngle();

        if (transform.localEulerAngles.z >= deathRangeMin && transform.localEulerAngles.z <= deathRangeMax)
        {
            die();
            return true;
        }

        float angle = Math.Abs(inAngle.eulerAngles.z - outAngle);

        float dinamicDiferenceCorrection = Mathf.Max(maxAngleDiferenceHeigth - maxHeigth, 1);
        float dinamicDiferenceRatio = dinamicDiferenceCorrection / maxAngleDiferenceHeigth;
        // ratio = max(200 − maxHeigth, 1) / 200, so the windows shrink as the run gets higher,
        // down to their End values.
        float dinamicPerfectDiference = Mathf.Max(perfectAngleDiferenceInit * dinamicDiferenceRatio, perfectAngleDiferenceEnd);
        float dinamicOkDiference = Mathf.Max(okAngleDiferenceInit * dinamicDiferenceRatio, okAngleDiferenceEnd);

        // This reduces to angle <= window. Example: at maxHeigth 100 the perfect window is 7.5 and
        // the ok window is 15, so an angle of 10 counts as ok.
        if (angle - dinamicPerfectDiference / 2 <= dinamicPerfectDiference / 2)
        {
            showTrickFeedback("Perfect Dive↓", diveText, Color.green);
            acc += perfectAngleSpeedBoost + perfectAngleSpeedBoost * accUpgrade;
            totalPerfectDives++;
        }
        else if (angle - dinamicOkDiference / 2 <= dinamicOkDiference / 2)
        {
            acc += okAngleSpeedBoost;
        }else if (angle - badAngleDiference / 2 <= badAngleDiference / 2)
        {
            showTrickFeedback("Bad Dive", diveText, Color.red);
            // A bad dive loses all of the built-up speed, and anything beyond the bad window is
            // fatal.
            acc = 0;
        }
        else
        {
            die();
            return true;
        }

        return false;
    }

    bool playedHighscoreSound;

    /// <summary>
    /// The run-ending part runs only once, but later calls still reset gravity and can add water
    /// drag to the detached character.
    /// </summary>
    void die() {
        if (!gameEnded) {
            ChallengeSystem.instance.close();
            UpgradeSystem.instance.UpdateInterface();

            MMVibrationManager.Haptic(HapticTypes.Failure);
            SoundMananger.instance.Play("Death");

            FB.LogAppEvent("Score", maxHeigth);

            if (playedHighscoreSound)
            {
                FB.LogAppEvent("Best Score", maxHeigthRecord);
            }

            gameEndedScreen.SetActive(true);
            gameEndedScreen.transform.GetChild(0).GetComponent<Image>().DOFade(0.8f, 0.5f);
            
            ChallengeSystem.instance.onPopulateUI();

            Text[] texts = gameEndedScreen.GetComponentsInChildren<Text>();
            // The result texts are taken in hierarchy order: score, record, then the new-record
            // banner.
            texts[0].text = string.Empty + (int) maxHeigth;
            texts[1].text = string.Empty + (int) maxHeigthRecord;
			
			var record = maxHeigth >= maxHeigthRecord;
			texts[2].gameObject.SetActive( record );
			confetti.SetActive( record );
            gameEnded = true;

            // The character is detached and simulated on its own, while the body drifts forward at
            // 4 units per second.
            character.transform.parent = null;
            character.GetComponent<Rigidbody2D>().simulated = true;
            rb.velocity = transform.right * 4;

        }

        if (transform.position.y <= waterHeigth)
        {
            character.GetComponent<Rigidbody2D>().drag = 10;
        }

        rb.gravityScale = 0;
    }

    public Quaternion getInAngle()
    {
        // For a rotation about z alone, negating z turns the angle into its mirror, 360 − z.
        return new Quaternion(transform.localRotation.x, -transform.localRotation.y, -transform.localRotation.z, transform.localRotation.w);
    }

    bool outOfWater;

    private float lastPosX;
    private float lastPosY;

    private float acc;

    /// <summary>
    /// Collectibles pay the full goldUpgrade bonus, where backflips pay only a quarter of it.
    /// </summary>
    void OnTriggerEnter2D(Collider2D col) {

        SpawnableObject spawnable = col.GetComponent<SpawnableObject>();
        if(spawnable != null && spawnable.isColectible)
        {
            Destroy(col.gameObject);
            GoldSystem.instance.changeGold(spawnable.goldReward + (int)(spawnable.goldReward * goldUpgrade));
            SoundMananger.instance.Play("Coin");
            return;
        }
    }



    void OnCollisionEnter2D(Collision2D col) {
        // Touching an object named airplane kills at once, before any other check.
        if(col.collider.name == "airplane") {
            die();
            return;
        }

        SpawnableObject spawnable = col.collider.GetComponent<SpawnableObject>();

        // Destructible objects add destructionBonus to acc and count toward the drone total.
        if (spawnable != null && spawnable.isDestructible)
        {
            acc += destructionBonus;
            SoundMananger.instance.Play("HitDrone");
            dronesHit++;

            showTrickFeedback("Drone x1", destructionText, Color.green);
            return;
        }

    }
}
