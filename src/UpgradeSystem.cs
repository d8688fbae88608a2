/*
 * Shows and handles four purchasable upgrades stored as levels in PlayerPrefs. Start collects the
 * speed, acceleration, gold and fuel cost tables in that order, and then builds the interface.
 * Child i of the upgrades object is paired with cost table i and ratios[i]. The panel stays hidden
 * until the player first has more than 10 gold, and after that it stays unlocked for good. Each
 * purchase spends gold, raises the stored level and rebuilds every entry.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class UpgradeSystem : MonoBehaviour
{
    public GameObject upgrades;

    public int[] speedCost;
    public int[] accCost;
    public int[] goldCost;
    public int[] fuelCost;
    /// <summary>
    /// Holds the int[] cost tables, which are cast back when read. It must be filled in Start
    /// before UpdateInterface runs.
    /// </summary>
    ArrayList upgradesCost = new ArrayList();
    public int[] ratios;
    public static UpgradeSystem instance;
    void Start()
    {
        upgradesCost.Add(speedCost);
        upgradesCost.Add(accCost);
        upgradesCost.Add(goldCost);
        upgradesCost.Add(fuelCost);

        UpdateInterface();
    }

    public void UpdateInterface()
    {
        int currentGold = GoldSystem.instance.getGold();

        bool canShow = PlayerPrefs.GetInt("CAN_SHOW_UPGRADE", 0) == 1;

        // Example: 11 gold unlocks the panel permanently, while exactly 10 does not.
        if (!canShow && currentGold > 10)
        {
            PlayerPrefs.SetInt("CAN_SHOW_UPGRADE", 1);
            PlayerPrefs.Save();
            canShow = true;
        }

        upgrades.SetActive(canShow);

        // The loop follows the child count, so there must be at most four children to match the
        // cost tables.
        for (int i = 0; i < upgrades.transform.childCount; i++)
        {
            int upgradeLevel = PlayerPrefs.GetInt("UPGRADE_LEVEL_" + i, 0);
            UpdateUpgrade(currentGold, i, upgradeLevel);
        }
    }

    void UpdateUpgrade(int currentGold, int i, int upgradeLevel)
    {
        // Cost stays 0 once the level reaches the table length. Example: a three-entry table at
        // level 3 shows cost 0 and disables the button.
        int cost = 0;

        if (upgradeLevel < ((int[])upgradesCost[i]).Length)
        {
            cost = getUpgradeCost(i, upgradeLevel);
        }

        Transform upgradeContainer = upgrades.transform.GetChild(i);
        Button button = upgradeContainer.GetComponentInChildren<Button>(true);
        // Clearing first stops repeated refreshes from stacking handlers that would charge more
        // than once.
        button.onClick.RemoveAllListeners();
        // The cost is captured when the entry is refreshed, and each purchase refreshes the entry
        // again.
        button.onClick.AddListener(delegate () { onButtonClicked(i, cost); });

        // The expected layout is child 0's first child for the cost, child 2 for the ratio and
        // child 3 for the level label.
        Transform textCost = upgradeContainer.GetChild(0).GetChild(0);
        Transform textRatio = upgradeContainer.GetChild(2);
        Transform textLevel = upgradeContainer.GetChild(3);

        button.interactable = (currentGold >= cost) && (cost > 0);

        textCost.GetComponent<Text>().text = string.Empty + cost;
        // Example: a ratio of 5 at level 3 shows "15%".
        textRatio.GetComponent<Text>().text = (ratios[i] * upgradeLevel).ToString() + "%";
        textLevel.GetComponent<Text>().text = "[lvl" + upgradeLevel.ToString() + "]";
    }

    void Awake()
    {
        // The first instance becomes the shared one, and later duplicates destroy their
        // GameObject.
        if (instance == null)
        {
            instance = this;
        }
        else
        {

            Destroy(gameObject);
            return;
        }
    }

    int getUpgradeCost(int upgradeType, int level)
    {
        return ((int[])upgradesCost[upgradeType])[level];
    }

    void onButtonClicked(int idx, int cost)
    {
        GoldSystem.instance.changeGold(-cost);
        // With no default given, a missing key reads as 0.
        var currentLevelUpgrade = PlayerPrefs.GetInt("UPGRADE_LEVEL_" + idx);

        PlayerPrefs.SetInt("UPGRADE_LEVEL_" + idx, currentLevelUpgrade + 1);
        PlayerPrefs.Save();

        Debug.Log(PlayerPrefs.GetInt("UPGRADE_LEVEL_" + idx));

        UpdateInterface();
    }

    public int[] getRatios()
    {
        // This returns the serialized array itself rather than a copy.
        return ratios;
    }

    void Update()
    {
    }
}
