/*
 * Asset describing a building that can be placed on the city grid: its base cost, per-level
 * effects, run output tiers and the layout elements it accepts. Its availability is gated by an
 * optional upgrade.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "BuyableData", menuName = "ScriptableObjects/Buyable", order = 1)]
public class Buyable : ScriptableObject, IBuyable
{
    [SerializeField]
    Payment originalCost;
    [SerializeField]
    private BuyableEffect[] effect;
    [SerializeField]
    private string displayName;
    [SerializeField]
    private Upgrade requiredUpgrade;
    [SerializeField]
    private PaymentLevel[] runOutput;
    [SerializeField]
    private Sprite sprite;
    [SerializeField]
    private IBuildingLayoutConditionBuild canBuildOnLayout;
    [SerializeField]
    private BuildingCategory category;

    public Payment OriginalCost { get => originalCost; set => originalCost = value; }
    public string DisplayName { get => displayName; set => displayName = value; }
    public BuyableEffect[] Effect
    {
        get => effect;
        set => effect = value;
    }
    /// <summary>
    /// Without a required upgrade the building is always available; otherwise it opens once
    /// BuyableService records that upgrade as bought.
    /// </summary>
    public bool IsUnlocked()
    {
        if (requiredUpgrade == null)
        {
            return true;
        }
        return requiredUpgrade.IsBought();
    }

    /// <summary>
    /// Delegates to the serialized condition component, which must be assigned for this to work.
    /// </summary>
    public bool CanBuildOnLayout(BuildingLayoutElement layoutElement)
    {
        return canBuildOnLayout.CanBuild(layoutElement);
    }

    //Preview stat
    public PaymentLevel[] RunOutput { get => runOutput; set => runOutput = value; }
    public Sprite Sprite { get => sprite; set => sprite = value; }
    public BuildingCategory Category { get => category; set => category = value; }
}
