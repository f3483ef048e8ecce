/// <summary>
/// Build condition like the basic one but also allowing volcano: forest, volcano, mountain and
/// plain pass, while water and any other element are refused.
/// </summary>
public class MountainOkBuildCondition : IBuildingLayoutConditionBuild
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
                return true;
            case BuildingLayoutElement.MOUNTAIN:
                return true;
            case BuildingLayoutElement.PLAIN:
                return true;
            default:
                return false;
        }
    }
}
