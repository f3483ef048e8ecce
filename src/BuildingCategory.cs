/// <summary>
/// Decides whether CityView puts a building's popup button in the house or school container.
/// </summary>
public enum BuildingCategory{
    HOUSE,SCHOOL
}
