using UnityEngine;

/// <summary>
/// Anything that can be bought: its cost, its effects, its run output and the terrain it can use.
/// </summary>
public interface IBuyable {

    Payment OriginalCost
    {
        get; set;
    }
    
    string DisplayName
    {
        get; set;
    }
    
    BuyableEffect[] Effect
    {
        get; set;
    }
    
    PaymentLevel[] RunOutput
    {
        get; set;
    } 
    

    bool IsUnlocked();
    
    Sprite Sprite{ get; set; }
    /// <summary>
    /// BuyableService.IsBuyable and CanBuyNew call this to check the terrain of a zone.
    /// </summary>
    bool CanBuildOnLayout(BuildingLayoutElement layoutElement);

    BuildingCategory Category
    {
        get; set;
    }
}
