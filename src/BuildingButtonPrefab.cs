/*
 * Holds the texts and images of a building or zone button and tints the button's own Image by its
 * terrain type. OnValidate reapplies the tint whenever the component is edited in the inspector,
 * and CityView calls ValidateLayout at runtime after copying a zone's terrain onto popup buttons.
 */
using UnityEngine;
using UnityEngine.UI;

public class BuildingButtonPrefab : MonoBehaviour {

    private static Color FOREST_GREEN = new Color32(67, 178, 82, 255);
    private static Color WATER_BLUE = new Color32(78, 0,255, 255);
    private static Color VOLCANO_RED = new Color32(255, 141, 25, 255);
    private static Color PLAINS_GREEN = new Color32(20, 204, 44, 255);
    private static Color MOUNTAINS_BROWN=new Color32(153, 92, 30, 255);

    [SerializeField]
    public Text displayName;
    [SerializeField]
    public Text price;
    [SerializeField]
    public Text number;
    [SerializeField]
    public Image image;
    [SerializeField]
    public string idZone;
    [SerializeField]
    public BuildingLayoutElement layoutElement;

    [SerializeField]
    public Image locked;

    void OnValidate()
    {
        ValidateLayout();
    }

    internal void ValidateLayout()
    {
        // Needs an Image on this same GameObject; without one GetComponent returns null and
        // setting its colour throws.
        Image imageLocal = this.gameObject.GetComponent<Image>();
        switch (this.layoutElement)
        {
            case BuildingLayoutElement.FOREST: imageLocal.color = FOREST_GREEN; break;
            case BuildingLayoutElement.WATER: imageLocal.color = WATER_BLUE; break;
            case BuildingLayoutElement.MOUNTAIN: imageLocal.color = MOUNTAINS_BROWN; break;
            case BuildingLayoutElement.PLAIN: imageLocal.color = PLAINS_GREEN; break;
            case BuildingLayoutElement.VOLCANO: imageLocal.color = VOLCANO_RED; break;
            // Reached only by values outside the five named members.
            default: imageLocal.color = Color.white; break;
        }
    }

}
