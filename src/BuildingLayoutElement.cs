/// <summary>
/// Terrain kind of a zone; it picks the button tint and is passed to CanBuildOnLayout checks.
/// </summary>
[System.Serializable]
public enum BuildingLayoutElement {
    FOREST,WATER,VOLCANO,MOUNTAIN,PLAIN
}
