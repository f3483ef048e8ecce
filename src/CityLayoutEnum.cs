/// <summary>
/// Keys that SetCityLayout hands to CityService to choose a layout prefab.
/// </summary>
public enum CityLayoutEnum{
    LOS_ATHSHE, LOS_HEIRANE,EARTH_SARRESON,EARTH_WAVES,DEFAULT,
}
