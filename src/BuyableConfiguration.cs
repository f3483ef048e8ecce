/*
 * Holds a building and its four neighbours. Equals treats this object as a pattern in which null
 * slots are wildcards, and compares filled slots by DisplayName.
 */
using System;
using UnityEngine;

[Serializable]
public class BuyableConfiguration
{
    [SerializeField]
    public Buyable center;
    [SerializeField]
    public Buyable north;
    [SerializeField]
    public Buyable south;
    [SerializeField]
    public Buyable east;
    [SerializeField]
    public Buyable west;

    public override bool Equals(object obj)
    {
        // A null center makes the whole pattern match. Otherwise the center names must agree, and
        // each filled direction needs a same-named neighbour in obj.
        BuyableConfiguration o = (BuyableConfiguration)obj;

        return (center == null ||
            center.DisplayName == o.center.DisplayName &&
            (north == null || (o.north != null && north.DisplayName == o.north.DisplayName)) &&
            (south == null || (o.south != null && south.DisplayName == o.south.DisplayName)) &&
            (east == null || (o.east != null && east.DisplayName == o.east.DisplayName)) &&
            (west == null || (o.west != null && west.DisplayName == o.west.DisplayName))
            );
    }
}
