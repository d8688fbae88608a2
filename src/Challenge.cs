/*
 * Holds one challenge's tiers: taskAmount and taskReward are parallel arrays indexed by the level
 * set from outside, and progress is compared against that level's target.
 */
using System;
using UnityEngine;


[Serializable]
public class Challenge {
    [SerializeField]
    private ChallengeType type;
    [SerializeField]
    private string description;
    [SerializeField]
    private int[] taskAmount;
    [SerializeField]
    private int[] taskReward;
    [HideInInspector]
    public bool cleared = false;

    private int currentAmount;
    private int level;

    public int order;
    

    public bool isCompleted() {
        return currentAmount >= taskAmount[level];
    }

    public void setCurrentAmount(int amount) {
        this.currentAmount = amount;
    }

    public string getDescription() {
        // Fills {0} with the current target, e.g. "Reach {0}m" with taskAmount [50, 100] at level
        // 1 gives "Reach 100m".
        return description.Replace("{0}", string.Empty + taskAmount[level]);
    }

    public int getCurrentAmount() {
        return currentAmount;
    }
    
    public int getTaskAmount() {
        return taskAmount[level];
    }

    public int getTaskReward() {
        return taskReward[level];
    }

    public int getTotalTasks() {
        return taskAmount.Length;
    }

    internal ChallengeType getChallengeType() {
        return type;
    }

    internal void setLevel(int level)
    {
        this.level = level;
    }

    /// <summary>
    /// These four types keep a running total in PlayerPrefs under the type name, which
    /// ChallengeSystem shows and resets.
    /// </summary>
    internal bool isAcomulativeTask() {
        return type == ChallengeType.TOTAL_ALTITUDE || type == ChallengeType.TOTAL_BACKFLIPS || type == ChallengeType.PERFECT_DIVE || type == ChallengeType.HIT_DRONES;
    }
}
