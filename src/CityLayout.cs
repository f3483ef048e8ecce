/*
 * Asset tying a layout name and level to the city view prefab that CityService chooses.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "CityLayoutData", menuName = "ScriptableObjects/CityLayout", order = 4)]
public class CityLayout : ScriptableObject
{
    [SerializeField]
    public CityLayoutEnum layoutName;
    [SerializeField]
    public int level;
    [SerializeField]
    public MainPanelView layoutPrefab;
}
