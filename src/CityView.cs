/*
 * Runs the city screen: a grid of zone buttons taken from an instantiated layout prefab, and a
 * creation popup whose building buttons are split into house and school containers. Start fills
 * the popup from buildingsRef, instantiates the default layout and calls
 * BuyableService.ApplyEffect once a second. Clicking an empty zone stores it in currentButton and
 * opens the popup; choosing a building buys it there, rewires that zone to upgrade the same
 * building on later clicks, and closes the popup. Each frame Update either syncs the popup with
 * the selected zone or refreshes every zone from BuyableService's per-zone record.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class CityView : MonoBehaviour {
    [SerializeField]
    private Buyable[] buildingsRef;
    [SerializeField]
    public Button buttonBuildingPrefab;
    /// <summary>
    /// All Buttons under the current layout instance, each needing a BuildingButtonPrefab; replaced
    /// whenever a layout is instantiated.
    /// </summary>
    private Button[] buttonZone;
    [SerializeField]
    CityLayout[] cityLayouts;
    [SerializeField]
    CityLayout defaultCityLayout;
    private Transform parent;
    [SerializeField]
    public GameObject popupCreationZone;//main popup
    [SerializeField]
    public GameObject popupBuildHouseContainer;//container of popup
    [SerializeField]
    public GameObject popupBuildSchoolContainer;//container of popup

    [SerializeField]
    public Button buildingMenuPrefab;
    [SerializeField]
    private Transform firstSiblingOfCityView;

    /// <summary>
    /// Zone whose popup is open; set by CreateNewZone and nulled by CancelNewZone.
    /// </summary>
    private Button currentButton;
    private bool expandedCreationZone;
    /// <summary>
    /// Popup button per building, so Update can recheck each one against the selected zone.
    /// </summary>
    private Dictionary<IBuyable, Button> popupButtons;
    [SerializeField]
    private Fungus.Flowchart flowchart;
    [SerializeField]
    private Sprite defaultSprite;
    
    [SerializeField]
    private int numberToBuy = 1;

    /// <summary>
    /// Clones the layout prefab beside firstSiblingOfCityView, registers it with CityService as the
    /// standard view and resets each of its buttons to an empty zone.
    /// </summary>
    private void InstanciateNewLayout(MainPanelView layout) {
        GameObject newStandardCityView = Instantiate(layout.gameObject, firstSiblingOfCityView.parent, false);
        // The first sibling renders behind later siblings such as the popups.
        newStandardCityView.transform.SetAsFirstSibling();
        newStandardCityView.transform.right = new Vector3(0, 0, 0);
        CityService.Instance.SetStandardCityView(newStandardCityView.GetComponent<MainPanelView>());
        buttonZone = newStandardCityView.GetComponentsInChildren<Button>();
        parent = firstSiblingOfCityView.parent;
        foreach (Button item in buttonZone)
        {
            ReinitZoneButton(item);
        }
        expandedCreationZone = false;
    }

    // Use this for initialization
    void Start () {
        popupButtons = new Dictionary<IBuyable, Button>();
        expandedCreationZone = false;
        // Clears any pending repeat so the InvokeRepeating at the end of Start runs only once per
        // second.
        CancelInvoke("RefreshMoneyEffect");
        BuyableService.Instance.SetFlowchart(flowchart);
        int buildingHouseCount = popupBuildHouseContainer.transform.childCount;
        // Destroy takes effect at end of frame, so looping down from a fixed count removes every
        // existing child.
        for (int i = buildingHouseCount - 1; i >= 0; i--)
        {
            Destroy(popupBuildHouseContainer.transform.GetChild(i).gameObject);
        }
        int buildingSchoolCount = popupBuildSchoolContainer.transform.childCount;
        for (int i = buildingSchoolCount - 1; i >= 0; i--)
        {
            Destroy(popupBuildSchoolContainer.transform.GetChild(i).gameObject);
        }
        // Walks buildingsRef backwards, so the last building's button ends up first in its
        // container.
        for (int i = buildingsRef.Length - 1; i >= 0; i--)
        {
            // Declared inside the loop, so each click delegate buys its own building.
            IBuyable building = buildingsRef[i];
            Button buildingButton = Instantiate(buildingMenuPrefab);
            BuildingButtonPrefab BuildingButtonPrefabCast = buildingButton.GetComponent<BuildingButtonPrefab>();
            BuildingButtonPrefabCast.displayName.text = building.DisplayName;
            BuildingButtonPrefabCast.price.text = building.OriginalCost.ToString();
            BuildingButtonPrefabCast.image.sprite = building.Sprite;
            buildingButton.onClick.AddListener(delegate () { AddBuilding(building); });
            switch (building.Category)
            {
                case BuildingCategory.HOUSE:
                    buildingButton.transform.SetParent(popupBuildHouseContainer.transform);
                    break;
                case BuildingCategory.SCHOOL:
                    buildingButton.transform.SetParent(popupBuildSchoolContainer.transform);
                    break;
            }
            popupButtons.Add(building, buildingButton);
        }
        InstanciateNewLayout(defaultCityLayout.layoutPrefab);
        InvokeRepeating("RefreshMoneyEffect", 1f, 1f);
        
    }

    /// <summary>
    /// Returns a zone to the empty state; RemoveAllListeners drops the UpgradeBuilding listener
    /// that AddBuilding attached, leaving only CreateNewZone.
    /// </summary>
    private void ReinitZoneButton(Button item) {
        BuildingButtonPrefab BuildingButtonPrefabCast = item.GetComponent<BuildingButtonPrefab>();
        BuildingButtonPrefabCast.displayName.text = "New Zone";
        BuildingButtonPrefabCast.price.text = "..";
        BuildingButtonPrefabCast.number.text = "..";
        BuildingButtonPrefabCast.image.sprite = this.defaultSprite;
        item.interactable = true;
        item.onClick.RemoveAllListeners();
        item.onClick.AddListener(delegate () { CreateNewZone(item); });
    }

    // Update is called once per frame
    void Update()
    {
        if (expandedCreationZone)
        {
            BuildingButtonPrefab currentBuildingButtonPrefabCast = currentButton.GetComponent<BuildingButtonPrefab>();
            foreach (IBuyable building in popupButtons.Keys)
            {
                BuildingButtonPrefab popupBuildingButtonPrefabCast = popupButtons[building].GetComponent<BuildingButtonPrefab>();
                // Copies the selected zone's terrain onto each popup button and retints it, so the
                // popup matches the zone colour.
                popupBuildingButtonPrefabCast.layoutElement = currentBuildingButtonPrefabCast.layoutElement;
                popupBuildingButtonPrefabCast.ValidateLayout();
                // The lock overlay shows when IsBuyable rejects the building for this terrain;
                // interactable also depends on cost and zone through CanBuyNew.
                popupBuildingButtonPrefabCast.locked.gameObject.SetActive(!BuyableService.Instance.IsBuyable(building, currentBuildingButtonPrefabCast.layoutElement));
                popupButtons[building].interactable = BuyableService.Instance.CanBuyNew(building, numberToBuy, currentBuildingButtonPrefabCast.idZone, currentBuildingButtonPrefabCast.layoutElement);
            }
        }
        else
        {
            foreach (Button item in buttonZone)
            {
                BuildingButtonPrefab BuildingButtonPrefabCast = item.GetComponent<BuildingButtonPrefab>();
                BuyableOnGrid b = BuyableService.Instance.getBuyableFromIdZone(BuildingButtonPrefabCast.idZone);
                if (b != null)
                {
                    // Shadowy zones show placeholders and cannot be clicked.
                    if (b.shadowy)
                    {
                        BuildingButtonPrefabCast.displayName.text = "Shadow";
                        BuildingButtonPrefabCast.price.text = "..";
                        BuildingButtonPrefabCast.number.text = "..";
                        BuildingButtonPrefabCast.image.sprite = this.defaultSprite;
                        item.interactable = false;
                    }
                    else {
                        item.interactable = BuyableService.Instance.CanBuyNew(b.buyable, numberToBuy, BuildingButtonPrefabCast.idZone, BuildingButtonPrefabCast.layoutElement);
                    }
                }         
                else
                {
                    // Empty zones are reset on every frame, which reattaches their CreateNewZone
                    // listener each time.
                    ReinitZoneButton(item);
                }   
            }
        }
    }

    /// <summary>
    /// Buys the building in the selected zone, shows its name, sprite, count and next cost on that
    /// zone button, then switches the button's click to UpgradeBuilding.
    /// </summary>
    private void AddBuilding(IBuyable buyable) {
        BuildingButtonPrefab BuildingButtonPrefabCast = currentButton.GetComponent<BuildingButtonPrefab>();
        BuyableService.Instance.BuyNew(buyable, numberToBuy, BuildingButtonPrefabCast.idZone, BuildingButtonPrefabCast.layoutElement);
        BuildingButtonPrefabCast.displayName.text= buyable.DisplayName;
        BuildingButtonPrefabCast.image.sprite= buyable.Sprite;
        BuildingButtonPrefabCast.number.text = "" + BuyableService.Instance.GetActualNumber(buyable, BuildingButtonPrefabCast.idZone);
        BuildingButtonPrefabCast.price.text = "" + BuyableService.Instance.CalculateCost(buyable, numberToBuy, BuildingButtonPrefabCast.idZone);
        currentButton.onClick.RemoveAllListeners();
        // Copied because CancelNewZone nulls currentButton, and the lambda would otherwise read
        // the field when clicked later.
        Button delegateButton = currentButton;
        currentButton.onClick.AddListener(delegate () { UpgradeBuilding(buyable, delegateButton); });
        CancelNewZone();
    }

    /// <summary>
    /// The parameter hides the field, so this acts on the zone captured at placement, whatever zone
    /// is selected now.
    /// </summary>
    private void UpgradeBuilding(IBuyable building, Button currentButton) {
        BuildingButtonPrefab BuildingButtonPrefabCast = currentButton.GetComponent<BuildingButtonPrefab>();
        BuyableService.Instance.BuyNew(building, numberToBuy, BuildingButtonPrefabCast.idZone, BuildingButtonPrefabCast.layoutElement);
        BuildingButtonPrefabCast.number.text = "" + BuyableService.Instance.GetActualNumber(building, BuildingButtonPrefabCast.idZone);
        BuildingButtonPrefabCast.price.text = "" + BuyableService.Instance.CalculateCost(building, numberToBuy, BuildingButtonPrefabCast.idZone);

    }

    
    /// <summary>
    /// Sets popup interactability before the first Update pass, then hides the city view and shows
    /// the popup.
    /// </summary>
    private void CreateNewZone(Button button) {
        BuildingButtonPrefab BuildingButtonPrefabCast = button.GetComponent<BuildingButtonPrefab>();
        currentButton = button;
        foreach (IBuyable building in popupButtons.Keys)
        {
            popupButtons[building].interactable = BuyableService.Instance.CanBuyNew(building, numberToBuy, BuildingButtonPrefabCast.idZone, BuildingButtonPrefabCast.layoutElement);
        }
        CityService.Instance.GetStandardCityView().gameObject.SetActive(false);
        popupCreationZone.SetActive(true);
        expandedCreationZone = true;

    }
    
    /// <summary>
    /// Also closes the popup after a purchase in AddBuilding.
    /// </summary>
    public void CancelNewZone()
    {
        currentButton = null;
        CityService.Instance.GetStandardCityView().gameObject.SetActive(true);
        popupCreationZone.SetActive(false);
        expandedCreationZone = false;
    }


    /// <summary>
    /// Called by name through InvokeRepeating and CancelInvoke, so those strings must match this
    /// method name.
    /// </summary>
    void RefreshMoneyEffect()
    {
        BuyableService.Instance.ApplyEffect();
    }

    /// <summary>
    /// The layout is looked up first, so one that is not found leaves the old view in place.
    /// The old view is destroyed at the end of the frame, and the replacement is registered
    /// straight away.
    /// </summary>
    public void SetCityLayout(CityLayoutEnum cityLayout)
    {
        MainPanelView layout = CityService.Instance.FindStandardCityViewFromLayout(cityLayout, cityLayouts);
        GameObject old = CityService.Instance.GetStandardCityView().gameObject;
        Destroy(old, 0f);
        InstanciateNewLayout(layout);
    }
}
