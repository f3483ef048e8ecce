/*
 * Component that only holds a reference to one build condition.
 */
using UnityEngine;

public class IBuildingLayoutConditionContainer : MonoBehaviour
{
    [SerializeField]
    public IBuildingLayoutConditionBuild conditionBuild;
}
