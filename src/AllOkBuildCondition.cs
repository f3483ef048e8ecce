/// <summary>
/// Build condition that accepts every layout element without inspecting it.
/// </summary>
public class AllOkBuildCondition : IBuildingLayoutConditionBuild
{

    public override bool CanBuild(BuildingLayoutElement layoutElement)
    {
        return true;
    }
}
