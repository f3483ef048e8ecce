/// <summary>
/// One placed building: its zone id, level and shadowed state.
/// </summary>
public class BuyableOnGrid
{
    public string idZone;
    public long upgradeNumber;
    public IBuyable buyable;
    internal bool shadowy;

    public BuyableOnGrid()
    {
        shadowy = false;
    }
}
