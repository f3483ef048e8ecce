/*
 * Asset for a one-time purchase made through BuyableService.BuyUpgrade. It becomes available once
 * its required achievement is unlocked, and persistant decides whether it survives SoftReinit.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "UpgradeData", menuName = "ScriptableObjects/Upgrade", order = 2)]
public class Upgrade : ScriptableObject, IBuyable
{
    [SerializeField]
    Payment originalCost;

    [SerializeField]
    private BuyableEffect[] effect;
    [SerializeField]
    private string displayName;
    [SerializeField]
    private Achievement requiredAchievement;
    [SerializeField]
    private bool persistant;

    public Payment OriginalCost { get => originalCost; set => originalCost = value; }
    public string DisplayName { get => displayName; set => displayName = value; }
    public BuyableEffect[] Effect
    {
        get => effect;
        set => effect = value;
    }
    /// <summary>
    /// These grid-only IBuyable members throw NotSupportedException on any access. An upgrade must
    /// therefore never reach grid paths such as CanBuyNew, IsBuyable or the run output
    /// calculations.
    /// </summary>
    public PaymentLevel[] RunOutput { get => throw new System.NotSupportedException(); set => throw new System.NotSupportedException(); }
    public Sprite Sprite { get => throw new System.NotSupportedException(); set => throw new System.NotSupportedException(); }
    public BuildingCategory Category { get => throw new System.NotSupportedException(); set => throw new System.NotSupportedException(); }

    public bool IsUnlocked()
    {
        if(requiredAchievement == null)
        {
            return true;
        }
        return requiredAchievement.IsUnlocked();
    }

    public bool IsBought()
    {
        return BuyableService.Instance.IsUpgradeBought(this);
    }

    /// <summary>
    /// True only while the required achievement is unlocked and this upgrade is not yet recorded as
    /// bought. Cost is not checked here, unlike CanBuyUpgrade.
    /// </summary>
    public bool CanBeBought()
    {
        return IsUnlocked() && !IsBought();
    }

    public bool GetPersistant()
    {
        return persistant;
    }

    public bool CanBuildOnLayout(BuildingLayoutElement layoutElement)
    {
        throw new System.NotSupportedException();
    }
}
