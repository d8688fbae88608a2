/*
 * Drives the active challenge and its banners. init picks the challenge saved in PlayerPrefs,
 * Update watches for completion and animates the banners, and onPopulateUI shows either the new
 * challenge or a reward to claim. Completion is stored in the REDEEEM_LAST_CHALLENGE key, so an
 * unclaimed completion persists and keeps the completion banner from replaying. Claiming the
 * reward advances the saved tier and order, resets the running totals and grants gold through
 * GoldSystem.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using UnityEngine.Events;
using MoreMountains.NiceVibrations;


public class ChallengeSystem : MonoBehaviour
{


    private Challenge currentChallenge;
    public GameObject newChallenge;
    public GameObject challangeComplete;
    public GameObject challangeCompleteSmall;

    public GameObject newChallengeUI;

    public GameObject challengeCompletedUI;

    public static ChallengeSystem instance;

    public Challenge[] challenges;

    private bool inited = false;

    private CanvasScaler canvasScaler;
 
    private void Awake()
    {
        // The first instance wins; later copies destroy their whole GameObject.
        if (instance == null)
        {
            instance = this;
        }
        else
        {
            Destroy(gameObject);
        }
    }

    // Update is called once per frame
    void Update()
    {
        // Nothing runs until init has chosen a challenge, since the code below reads
        // currentChallenge.
        if(!inited) {
            return;
        }
        Challenge activeChallenge = getCurrentChallenge();
        // Both the cleared flag and the saved redeem key stop this branch from running again on
        // later frames.
        if(activeChallenge != null && activeChallenge.isCompleted() && !activeChallenge.cleared && PlayerPrefs.GetInt("REDEEEM_LAST_CHALLENGE") == 0) {
            activeChallenge.cleared = true;
            PlayerPrefs.SetInt("REDEEEM_LAST_CHALLENGE", 1);
            PlayerPrefs.Save();

            // The banner slides off to the right, then the completion panel slides in from
            // off-screen to its layout position.
            newChallenge.transform.DOMoveX(Screen.width + 90 * ScreenScale.x, 1f).SetEase(Ease.InOutElastic).OnComplete(() => {
                newChallenge.SetActive(false);
                challangeComplete.SetActive(true);
                

                float finalPosX = challangeComplete.transform.position.x;
                challangeComplete.transform.position = new Vector3(Screen.width + 400 * ScreenScale.x, challangeComplete.transform.position.y, challangeComplete.transform.position.z);
                challangeComplete.transform.DOMoveX(finalPosX, 1f).SetEase(Ease.InOutElastic);
                challangeComplete.GetComponentInChildren<Text>().text = "CHALLENGE COMPLETED\n" + currentChallenge.getDescription();

                // The 3-second delay counts from this call, so the one-second entry slide finishes
                // first and the panel holds for about two seconds before the small panel replaces
                // it.
                challangeComplete.transform.DOMoveX(Screen.width + 400 * ScreenScale.x, 1f).SetEase(Ease.InOutElastic).SetDelay(3).OnComplete(() => {
                    challangeComplete.SetActive(false);
                    challangeCompleteSmall.SetActive(true);
                    challangeCompleteSmall.GetComponentInChildren<Text>().text = currentChallenge.getDescription();
                });
            });
        }

        // Text index 1 is the progress counter, and index 0 is the description; inactive ones are
        // included, since the banner is hidden once the challenge is completed or closed.
        newChallenge.GetComponentsInChildren<Text>(true)[1].text = currentChallenge.getCurrentAmount() + "/" + currentChallenge.getTaskAmount();
    }

    private void checkRedeem()
    {
        // While a completion waits to be claimed, only the small panel is shown instead of the
        // progress banner.
        bool needRedeem = PlayerPrefs.GetInt("REDEEEM_LAST_CHALLENGE", 0) == 1;
        if(needRedeem) {
            newChallenge.SetActive(false);
            challangeComplete.SetActive(false);
            challangeCompleteSmall.SetActive(true);
            challangeCompleteSmall.GetComponentInChildren<Text>().text = currentChallenge.getDescription();
        } 
    }

    public void init()
    {
        // Repeated calls do nothing; the challenge is built and shown only if none exists yet.
        if(inited) { return;}
        inited = true;
        if(currentChallenge == null) {
            createNewChallange();
            setupNewChallenge();
        }

    }

    private Challenge getNewChallenge() {
        // Expects a challenge whose order equals the saved value, which starts at 0.
        int savedChallengeOrder = PlayerPrefs.GetInt("Current_Challenge", 0);
        Challenge newChallenge = null;
        for (int i = 0; i < challenges.Length; i++)
        {
            Challenge cur = challenges[i];
            if(cur.order == savedChallengeOrder) {
                newChallenge = cur;
                break;
            }
        }
        // The level is the saved tier count for this type clamped to the last tier, so with 3
        // tiers and a saved count of 5 the level is 2 and the last tier repeats.
        newChallenge.setLevel(Mathf.Min(PlayerPrefs.GetInt("Challenge_"+newChallenge.getChallengeType() , 0), newChallenge.getTotalTasks()-1));
        return newChallenge;
    }

    public Challenge getCurrentChallenge() {
        return this.currentChallenge;
    }

    public void createNewChallange()
    {
        currentChallenge = getNewChallenge();
    }

    private void setupNewChallenge(){ 
        newChallenge.SetActive(true);
        float finalPosX = newChallenge.transform.position.x;
        // Starts off the right edge, with 90 reference units converted to pixels through
        // ScreenScale, then eases back to the layout position.
        newChallenge.transform.position = new Vector3(Screen.width + 90 * ScreenScale.x, newChallenge.transform.position.y, newChallenge.transform.position.z);
        newChallenge.transform.DOMoveX(finalPosX, 1f).SetEase(Ease.InOutElastic);
        Debug.Log(ScreenScale.x);

        newChallenge.GetComponentInChildren<Text>().text = currentChallenge.getDescription();
        checkRedeem();

    }

    /// <summary>
    /// Ratio of the real screen to the canvas reference resolution: with a 1080-pixel-wide screen
    /// and a 720 reference, x is 1.5, so 90 units become 135 pixels. Falls back to 1 when no
    /// CanvasScaler is found above the banner.
    /// </summary>
    private Vector2 ScreenScale{
        get{
            if(canvasScaler == null){
                canvasScaler = newChallenge.GetComponentInParent<CanvasScaler>();
            }
            
            if(canvasScaler){
                return new Vector2(Screen.width / canvasScaler.referenceResolution.x, Screen.height / canvasScaler.referenceResolution.y);
            }else{
                return Vector2.one;
            }
        }
    }

    internal void close()
    {
        newChallenge.SetActive(false);
        challangeCompleteSmall.SetActive(false);
    }

    internal void onPopulateUI()
    {
        Challenge currentChallenge = instance.getCurrentChallenge();
        bool needRedeem = PlayerPrefs.GetInt("REDEEEM_LAST_CHALLENGE", 0) == 1;
        if(needRedeem) {
            challengeCompletedUI.SetActive(true);
            challengeCompletedUI.GetComponentInChildren<Text>().text = "CHALLENGE COMPLETE\n" + instance.getCurrentChallenge().getDescription();
            // The reward label is reached by fixed child positions, so the panel's hierarchy must
            // keep that layout.
            challengeCompletedUI.transform.GetChild(2).GetChild(2).GetComponent<Text>().text = "+"+currentChallenge.getTaskReward();
            challengeCompletedUI.GetComponentInChildren<Button>().onClick.AddListener(() => {
                // The Challenge_ prefixed key counts finished tiers per type and feeds the level
                // in getNewChallenge, while the bare type names hold running totals.
                int amountOfTask = PlayerPrefs.GetInt("Challenge_"+ currentChallenge.getChallengeType());
                PlayerPrefs.SetInt("Challenge_"+ currentChallenge.getChallengeType(), amountOfTask + 1);
                int curChallengeOrderTask = PlayerPrefs.GetInt("Current_Challenge");
                curChallengeOrderTask += 1;
                // Order wraps to 0 after the last entry, e.g. with 4 challenges order 3 goes to 0,
                // so orders need to run from 0 to Length - 1.
                if(curChallengeOrderTask >= instance.challenges.Length) {
                    curChallengeOrderTask = 0;
                }

                PlayerPrefs.SetInt("Current_Challenge", curChallengeOrderTask);
                PlayerPrefs.SetInt("REDEEEM_LAST_CHALLENGE", 0);

                PlayerPrefs.SetInt("TOTAL_ALTITUDE", 0);
                PlayerPrefs.SetInt("TOTAL_BACKFLIPS", 0);
                PlayerPrefs.SetInt("PERFECT_DIVE", 0);
                PlayerPrefs.SetInt(ChallengeType.HIT_DRONES.ToString(), 0);

                PlayerPrefs.Save();
                GoldSystem.instance.changeGold(currentChallenge.getTaskReward());
                // This only reselects the challenge; the top banner is not re-animated here.
                instance.createNewChallange();

                challengeCompletedUI.SetActive(false);
                newChallengeUI.SetActive(true);
                newChallengeUI.GetComponentInChildren<Text>().text = "NEW CHALLENGE\n" + instance.getCurrentChallenge().getDescription();
                newChallengeUI.GetComponentsInChildren<Text>()[1].gameObject.SetActive(false);

                UpgradeSystem.instance.UpdateInterface();
            });
        } else {
            newChallengeUI.SetActive(true);
            newChallengeUI.GetComponentInChildren<Text>().text = "NEW CHALLENGE\n" + instance.getCurrentChallenge().getDescription();
            if(currentChallenge.isAcomulativeTask()) {
                newChallengeUI.GetComponentsInChildren<Text>()[1].gameObject.SetActive(true);
                int amountOfTask = PlayerPrefs.GetInt(currentChallenge.getChallengeType().ToString(), 0);

                newChallengeUI.GetComponentsInChildren<Text>()[1].text = amountOfTask + "/" + currentChallenge.getTaskAmount();
            } else {
                newChallengeUI.GetComponentsInChildren<Text>()[1].gameObject.SetActive(false);
            }
        }
    }
}
