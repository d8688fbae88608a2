/*
 * Colours and pulses an arrow sprite each frame from the player's velocity, rotation and height
 * and the tuning values on its Player component. Inside the death range the arrow is red;
 * otherwise it is green, yellow, orange or red by how far the entry angle is from the target
 * angle. An endless DOTween scale pulse runs while falling, guarded by canPulse so only one
 * starts, and is killed with the scale reset when the arrow is dimmed.
 */
using UnityEngine;
using DG.Tweening;
using System;
using MoreMountains.NiceVibrations;

public class ArrowAngleLogic : MonoBehaviour
{

    private GameObject player;
    private Player playerScript;

    public GameObject greatPlace;

    
    /// <summary>
    /// Set the first frame the player moves upward and not cleared here, so the tutorial pause can
    /// only fire after a rise.
    /// </summary>
    bool goingUp = false;
    /// <summary>
    /// Limits the green haptic to one buzz per entry into the green band; the yellow, orange and
    /// red bands clear it.
    /// </summary>
    bool enteredGreen = false;

    /// <summary>
    /// False while a pulse tween is running, so a second tween is not stacked on it.
    /// </summary>
    bool canPulse = true;
    bool onlyPulseRed = true;

    // Start is called before the first frame update
    void Start()
    {
        player = GameObject.Find("Player");
        playerScript = player.GetComponent<Player>();
    }

    // Update is called once per frame
    void Update()
    {
        if(playerScript.maxHeigth > 50) {
            // Any upward velocity satisfies this, so on runs above 50 the arrow stays dimmed and
            // still for the whole ascent.
            if(playerScript.maxHeigth < 70 && player.GetComponent<Rigidbody2D>().velocity.y > 0  || playerScript.maxHeigth > 70 && player.transform.position.y > playerScript.maxHeigth * playerScript.rightHeigthRatio || player.GetComponent<Rigidbody2D>().velocity.y > 0 ) {
                GetComponent<SpriteRenderer>().color = new Color(255, 255, 255, 0.4f);
                if(!canPulse) {
                    canPulse = true;
                    // The yoyo leaves the scale mid-swing, so after killing it the scale is set
                    // back to 1.
                    transform.DOKill();
                    transform.localScale = new Vector2(1, 1);
                }
                greatPlace.SetActive(false);
                return;
            }
        }

        Quaternion inAngle = playerScript.getInAngle();

        Color c;
        if(player.GetComponent<Rigidbody2D>().velocity.y > 0) {
            goingUp = true;
        }
        if(player.transform.localEulerAngles.z >= playerScript.deathRangeMin && player.transform.localEulerAngles.z <= playerScript.deathRangeMax){
            c = Color.red;
        } else {
            float angleDif = Math.Abs(inAngle.eulerAngles.z - playerScript.outAngle);
            // Scales the Init value by the part of maxAngleDiferenceHeigth still left above
            // maxHeigth (at least 1), and never drops below the End value.
            float perfectAngle = Mathf.Max(playerScript.perfectAngleDiferenceInit * (Math.Max(playerScript.maxAngleDiferenceHeigth - playerScript.maxHeigth, 1) / playerScript.maxAngleDiferenceHeigth),  playerScript.perfectAngleDiferenceEnd);

            float okAngle = Mathf.Max(playerScript.okAngleDiferenceInit * (Math.Max(playerScript.maxAngleDiferenceHeigth - playerScript.maxHeigth, 1) / playerScript.maxAngleDiferenceHeigth),  playerScript.okAngleDiferenceEnd);
            // Same as angleDif <= perfectAngle: with perfectAngle 10 and angleDif 8, 8 - 5 = 3 is
            // within 5, so the arrow turns green.
            if(angleDif - perfectAngle / 2 <= perfectAngle / 2) {
                c = Color.green;
                if(!enteredGreen)
                {
                    if(player.transform.position.y > playerScript.waterHeigth) {
                        Debug.Log("GREEN!");
                        MMVibrationManager.Haptic(HapticTypes.LightImpact);

                        enteredGreen = true;
                    }
                }
                if(playerScript.autoSpin && playerScript.needShowTutorial && !playerScript.firstDive && goingUp)
                {
                    Time.timeScale = 0f;
                    playerScript.tutorial.SetActive(true);
                }
            } else if (angleDif - okAngle / 2 <= okAngle / 2){
                c = Color.yellow;
                enteredGreen = false;
            } else if (angleDif - playerScript.badAngleDiference / 2 <= playerScript.badAngleDiference / 2){
                c = new Color32(253, 106, 2, 255);
                enteredGreen = false;
            } else {
                c = Color.red;
                enteredGreen = false;
            }
        }

        // Pulses only in the lower half of the jump, while falling and more than 2 units above the
        // water.
        if(player.transform.position.y - playerScript.waterHeigth <= playerScript.maxHeigth/2 && canPulse) {
            if(player.GetComponent<Rigidbody2D>().velocity.y < 0 ) {
                if(player.transform.position.y > playerScript.waterHeigth + 2 && !playerScript.autoSpinRightAngle) {
                    transform.DOScale(new Vector3(2.5f, 2.5f, 2.5f), 0.2f).SetLoops(-1, LoopType.Yoyo);
                    canPulse = false;
                    onlyPulseRed = false;
                }
            }
        }
        // Red also starts a pulse when none is running.
        if(player.transform.position.y <= 50 || player.GetComponent<Rigidbody2D>().velocity.y < 0) {
            if(c == Color.red && canPulse) {
                transform.DOScale(new Vector3(2.5f, 2.5f, 2.5f), 0.2f).SetLoops(-1, LoopType.Yoyo);
                canPulse = false;
                onlyPulseRed = true;
            }
        }

        // Every band colour is drawn fully opaque.
        c.a = 1f;
        if(player.transform.position.y < playerScript.waterHeigth) {
            c = new Color(255, 255, 255, 0.4f);
            if(!canPulse) {
                transform.DOKill();
                transform.localScale = new Vector2(1, 1);
                canPulse = true;
            }
        }

        GetComponent<SpriteRenderer>().color = c;
        if(playerScript.autoSpin) {
            greatPlace.SetActive(true);
        }

    }
}
