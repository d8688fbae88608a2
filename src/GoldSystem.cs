/*
 * Keeps the player's gold as a singleton, loading it from PlayerPrefs on Awake, then saving it and
 * redrawing the label on every change.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class GoldSystem : MonoBehaviour
{
    public static GoldSystem instance;

    public Text goldText;

    private int goldAmount;

    private void Awake()
    {
        if (instance == null)
        {
            instance = this;
        }
        else
        {
            Destroy(gameObject);
            return;
        }
        goldAmount = PlayerPrefs.GetInt("GoldAmount", 0);
        goldText.text = string.Empty + goldAmount;
    }

    public void changeGold(int amount) {
        // Negative amounts spend; the total clamps at 0, so 30 changed by -50 leaves 0.
        this.goldAmount = Mathf.Max(0, goldAmount + amount);
        saveData();
        goldText.text = string.Empty + goldAmount;

    }

    public int getGold(){
        return this.goldAmount;
    }

    private void saveData() {
        PlayerPrefs.SetInt("GoldAmount", goldAmount);
        PlayerPrefs.Save();
    }

}
