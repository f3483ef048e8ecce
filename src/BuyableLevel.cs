/*
 * Pairs a building with a level. Achieve passes when center is null, or when the names match and
 * newConfig's level is at least upgradeNumber, e.g. 5 against 3.
 */
using System;
using UnityEngine;

[Serializable]
public class BuyableLevel
{
    public Buyable center;
    public BuildingLayoutElement[] layoutElements;
    public long upgradeNumber = 0;

    public bool Achieve(BuyableLevel newConfig)
    {
        return center == null ||
            center.DisplayName == newConfig.center.DisplayName && 
            newConfig.upgradeNumber >= upgradeNumber;
    }
}
