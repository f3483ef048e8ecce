/*
 * Shared holder of the standard city view and of the level reached per layout.
 * FindStandardCityViewFromLayout picks the city view prefab for a layout's next level from a set
 * of CityLayout assets.
 */
using System.Collections.Generic;
using UnityEngine;

public sealed class CityService
{

    private CityService() { }

    public static CityService Instance => Nested.instance;

    private Dictionary<CityLayoutEnum, int> levelsAchieved = new Dictionary<CityLayoutEnum, int>();

    private MainPanelView standardCityView;

    public MainPanelView GetStandardCityView()
    {
        return standardCityView;
    }

    public void SetStandardCityView(MainPanelView standardView)
    {
        this.standardCityView = standardView;
    }

    internal MainPanelView FindStandardCityViewFromLayout(CityLayoutEnum cityLayout, CityLayout[] cityLayouts)
    {
        // A missing layout counts as level 0, so for a reached level v the search wants v+1 and
        // falls back to v. With v=0 it returns the first level-1 prefab, else the last level-0
        // one, else it logs an error and throws KeyNotFoundException.
        levelsAchieved.TryGetValue(cityLayout, out int value);
        MainPanelView lastPrefab = null;
        foreach (CityLayout item in cityLayouts)
        {
            if(item.layoutName == cityLayout && item.level == value + 1)
            {
                return item.layoutPrefab;
            }
            if (item.layoutName == cityLayout && item.level == value)
            {
                lastPrefab = item.layoutPrefab;
            }
        }
        if (lastPrefab != null)
        {
            Debug.LogWarning("The Key " + cityLayout + " has not been found in the list of cityLayouts for the level " + (value + 1) + ". The previous one will be used.");
            return lastPrefab;
        } else
        {
            Debug.LogError("The Key " + cityLayout + " has not been found in the list of cityLayouts for the level " + (value + 1));
            throw new KeyNotFoundException();
        }
    }

    private class Nested
    {
        internal static readonly CityService instance = new CityService();
    }



}
