/*
 * Component base deciding whether a building may stand on a layout element.
 */
using UnityEngine;

public abstract class IBuildingLayoutConditionBuild : MonoBehaviour
{
    public abstract bool CanBuild(BuildingLayoutElement layoutElement);
}
