/*
 * Defines an asset pairing neighbourhood patterns with a required building level. BuyableService
 * calls RunConfiguration with the layout around a zone, and on a match the achievement is recorded
 * and its unlockGains are paid through the service.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "BuyableData", menuName = "ScriptableObjects/Achievement", order = 3)]
public class Achievement : ScriptableObject
{
    [SerializeField]
    private string displayName;
    [SerializeField]
    private BuyableConfiguration[] config;
    [SerializeField]
    private BuyableLevel centerLevel;
    [SerializeField]
    private Payment unlockGains;

    public bool IsUnlocked()
    {
        return BuyableService.Instance.IsAchievementUnlocked(this);
    }

    /// <summary>
    /// An empty config array matches any layout. Otherwise at least one stored pattern must accept
    /// newConfig, acting as the pattern in its Equals. centerLevel then decides whether the placed
    /// building's level is enough.
    /// </summary>
    public void RunConfiguration(BuyableConfiguration newConfig, BuyableLevel newLevel)
    {
        bool matched = false;
        foreach (var item in config)
        {
            if(item.Equals(newConfig))
            {
                matched = true;
            }
        }
        if (config.Length == 0)
        {
            matched = true;
        }
        if(matched)
        {
            if(centerLevel.Achieve(newLevel))
            {
                Debug.Log("Achievement unlocked ! " + displayName);
                BuyableService.Instance.UnlockAchievement(this);
            }
        }
    }

    public string GetDisplayName()
    {
        return displayName;
    }

    public Payment GetUnlockGains()
    {
        return unlockGains;
    }
}
