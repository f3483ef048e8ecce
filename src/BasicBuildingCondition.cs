/// <summary>
/// Build condition allowing forest, mountain and plain tiles, and refusing water, volcano and any
/// other element. Buyable.CanBuildOnLayout delegates here when this component is the asset's
/// serialized condition.
/// </summary>
public class BasicBuildingCondition : IBuildingLayoutConditionBuild
{

    public override bool CanBuild(BuildingLayoutElement layoutElement)
    {
        switch (layoutElement)
        {
            case BuildingLayoutElement.FOREST:
                return true;
            case BuildingLayoutElement.WATER:
                return false;
            case BuildingLayoutElement.VOLCANO:
                return false;
            case BuildingLayoutElement.MOUNTAIN:
                return true;
            case BuildingLayoutElement.PLAIN:
                return true;
            default:
                return false;
        }
    }
}
