// The scene and the game's assets that Unity would load, built in code by the host in the example:
// objects and components joined the way the scripts' serialized fields expect. Art is one blank
// placeholder sprite.
using System.Reflection;
using Fungus;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public static class Scene
{
    /// <summary>
    /// One sprite object serves as every building's art and as the city's default sprite. It
    /// belongs to no GameObject, so Instantiate never copies it, and copied components keep
    /// pointing at this same instance.
    /// </summary>
    private static readonly Sprite blank = new Sprite { name = "Blank" };

    /// <summary>
    /// Sets a serialized field, a private one too, as Unity's loader does.
    /// </summary>
    public static T Set<T>(this T target, string field, object value)
    {
        // GetField without FlattenHierarchy finds public fields of any class but private ones only
        // on the runtime type itself. A name that matches no field makes GetField return null, and
        // SetValue then throws a NullReferenceException. Returning the target lets calls chain,
        // one field after another.
        target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(target, value);
        return target;
    }

    public static Payment Pay(TypePayment type, int value)
    {
        // A Payment that holds a single currency entry, so Pay(WORKFORCE, 20) is a price of 20
        // workforce and nothing else.
        return new Payment { Currency = new[] { new PaymentBase(type, value) } };
    }

    public static BuyableEffect Effect(Operator op, TypePayment type, int value)
    {
        return new BuyableEffect { Op = op, Payment = new PaymentBase(type, value) };
    }

    public static PaymentLevel Output(int levelMin, TypePayment type, int value)
    {
        return new PaymentLevel { levelMin = levelMin, payment = Pay(type, value) };
    }

    private static T Asset<T>(string name) where T : ScriptableObject
    {
        // Activator with nonPublic set creates the asset even when its constructor is not public;
        // the name makes the asset readable in logs and on screen.
        T asset = ScriptableObject.CreateInstance<T>();
        asset.name = name;
        return asset;
    }

    public static T Condition<T>(Transform holder) where T : IBuildingLayoutConditionBuild
    {
        // Each condition is a component on its own object, named after its type and placed under
        // the holder. Build passes the inactive Prefabs holder, so the engine never wakes or
        // updates it.
        return Make(typeof(T).Name, holder).AddComponent<T>();
    }

    public static Buyable Building(string name, BuildingCategory category, IBuildingLayoutConditionBuild condition, int cost, Upgrade requiredUpgrade, PaymentLevel[] runOutput, params BuyableEffect[] effects)
    {
        // The price is always paid in workforce, and the cost becomes the building's originalCost.
        // Every other argument is stored unchanged, nulls included.
        return Asset<Buyable>(name).Set("displayName", name).Set("category", category).Set("canBuildOnLayout", condition)
            .Set("originalCost", Pay(TypePayment.WORKFORCE, cost)).Set("requiredUpgrade", requiredUpgrade)
            .Set("runOutput", runOutput).Set("effect", effects).Set("sprite", blank);
    }

    public static Upgrade MakeUpgrade(string name, string displayName, Payment cost, bool persistent, Achievement requiredAchievement)
    {
        // Upgrades get an empty effect array rather than null.
        return Asset<Upgrade>(name).Set("displayName", displayName).Set("originalCost", cost).Set("persistant", persistent)
            .Set("requiredAchievement", requiredAchievement).Set("effect", new BuyableEffect[0]);
    }

    public static Achievement MakeAchievement(string displayName, BuyableConfiguration[] patterns, BuyableLevel centerLevel, Payment unlockGains)
    {
        // The asset's name is its display name.
        return Asset<Achievement>(displayName).Set("displayName", displayName).Set("config", patterns)
            .Set("centerLevel", centerLevel).Set("unlockGains", unlockGains);
    }

    private static CityLayout Layout(CityLayoutEnum layoutName, int level, MainPanelView prefab)
    {
        // The empty string forces string concatenation. Enum plus int would be enum arithmetic, so
        // the name comes out as DEFAULT0 or EARTH_WAVES1.
        CityLayout layout = Asset<CityLayout>(layoutName + "" + level);
        layout.layoutName = layoutName;
        layout.level = level;
        layout.layoutPrefab = prefab;
        return layout;
    }

    private static GameObject Make(string name, Transform parent, bool active = true)
    {
        // The constructor already registers the object as a scene root. SetParent then moves it
        // under the parent, or, with a null parent, keeps it a root.
        GameObject gameObject = new GameObject(name);
        gameObject.transform.SetParent(parent);
        gameObject.SetActive(active);
        return gameObject;
    }

    private static Text MakeText(string name, Transform parent)
    {
        return Make(name, parent).AddComponent<Text>();
    }

    private static Button MakeButton(string name, Transform parent, UnityAction onClick = null)
    {
        GameObject gameObject = Make(name, parent);
        // An Image is a Graphic, so the button's tint is what the screen listing prints as its
        // colour.
        gameObject.AddComponent<Image>();
        Button button = gameObject.AddComponent<Button>();
        if (onClick != null)
        {
            button.onClick.AddListener(onClick);
        }
        return button;
    }

    /// <summary>
    /// A zone, or the popup's building button: a button tinted by its terrain, with its name,
    /// price and level texts, its image and its lock.
    /// </summary>
    private static Button MakeBuildingButton(string name, Transform parent, BuildingLayoutElement terrain)
    {
        Button button = MakeButton(name, parent);
        BuildingButtonPrefab zone = button.gameObject.AddComponent<BuildingButtonPrefab>();
        zone.displayName = MakeText("Name", button.transform);
        zone.price = MakeText("Price", button.transform);
        zone.number = MakeText("Number", button.transform);
        zone.image = Make("Image", button.transform).AddComponent<Image>();
        // The lock starts inactive, so it is hidden and skipped by the screen listing until
        // something shows it.
        zone.locked = Make("Locked", button.transform, false).AddComponent<Image>();
        zone.idZone = name;
        zone.layoutElement = terrain;
        // The editor calls OnValidate when the terrain is chosen, and the tint is saved with the prefab.
        typeof(BuildingButtonPrefab).GetMethod("OnValidate", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(zone, null);
        return button;
    }

    /// <summary>
    /// A city layout prefab: zones named L{row}C{column}, one row of terrains a row.
    /// </summary>
    private static MainPanelView MakeLayout(string name, Transform parent, params BuildingLayoutElement[][] rows)
    {
        MainPanelView layout = Make(name, parent).AddComponent<MainPanelView>();
        // Children are added row by row, and the screen lists them in that order. For City the
        // order is L0C0 plain, L0C1 forest, L0C2 water, then L1C0 mountain, L1C1 volcano and L1C2
        // plain.
        for (int row = 0; row < rows.Length; row++)
        {
            for (int column = 0; column < rows[row].Length; column++)
            {
                MakeBuildingButton("L" + row + "C" + column, layout.transform, rows[row][column]);
            }
        }
        return layout;
    }

    /// <summary>
    /// Makes a new scene with the canvas and its views; the prefabs and conditions sit under an
    /// inactive holder, so they neither update nor show.
    /// </summary>
    public static void Build()
    {
        // Must come first, since each GameObject joins the root list as soon as it is made.
        // Objects built before this call would be dropped from the scene.
        Engine.NewScene();
        // The holder is an inactive root, so nothing under it gets Awake, Start, Update or
        // invocations. FindObjectsOfType cannot see it either, so the host can neither click nor
        // print these prefabs.
        Transform prefabs = Make("Prefabs", null, false).transform;
        // One text prefab serves the resource list, the achievement list and the resurrection
        // lines.
        Text textPrefab = MakeText("Text", prefabs);

        // Architecture is made before Tower because Tower requires it.
        Upgrade architecture = MakeUpgrade("Architecture", "Architecture", Pay(TypePayment.WORKFORCE, 20), false, null);
        Buyable house = Building("House", BuildingCategory.HOUSE, Condition<BasicBuildingCondition>(prefabs), 10, null,
            new[] { Output(0, TypePayment.WORKFORCE, 100) }, Effect(Operator.ADD, TypePayment.WORKFORCE, 1));
        Buyable tower = Building("Tower", BuildingCategory.HOUSE, Condition<MountainOkBuildCondition>(prefabs), 20, architecture,
            new[] { Output(1, TypePayment.INSPIRATION, 50) }, Effect(Operator.MULTIPLY, TypePayment.WORKFORCE, 200));
        Buyable school = Building("School", BuildingCategory.SCHOOL, Condition<AllOkBuildCondition>(prefabs), 15, null,
            new[] { Output(0, TypePayment.INSPIRATION, 100) }, Effect(Operator.ADD, TypePayment.INSPIRATION, 1));
        Achievement neighbourhood = MakeAchievement("Neighbourhood", new[] { new BuyableConfiguration { center = house, north = school } },
            new BuyableLevel(), Pay(TypePayment.WORKFORCE, 10));
        Achievement skyline = MakeAchievement("Skyline", new BuyableConfiguration[0],
            new BuyableLevel { center = house, upgradeNumber = 3 }, Pay(TypePayment.INSPIRATION, 3));
        Upgrade protecting = MakeUpgrade("ProtectingMyCity", "Protecting my city", Pay(TypePayment.INSPIRATION, 5), true, null);
        // Festival requires the Neighbourhood achievement, which is made above.
        Upgrade festival = MakeUpgrade("Festival", "Festival", Pay(TypePayment.WORKFORCE, 10), false, neighbourhood);

        // The two layouts differ in level as well as in terrain: DEFAULT is level 0 with two rows
        // of three zones, and EARTH_WAVES is level 1 with a single row of two.
        CityLayout defaultLayout = Layout(CityLayoutEnum.DEFAULT, 0, MakeLayout("City", prefabs,
            new[] { BuildingLayoutElement.PLAIN, BuildingLayoutElement.FOREST, BuildingLayoutElement.WATER },
            new[] { BuildingLayoutElement.MOUNTAIN, BuildingLayoutElement.VOLCANO, BuildingLayoutElement.PLAIN }));
        CityLayout wavesLayout = Layout(CityLayoutEnum.EARTH_WAVES, 1, MakeLayout("Waves", prefabs,
            new[] { BuildingLayoutElement.WATER, BuildingLayoutElement.PLAIN }));

        // The canvas is the active root that holds the game. Program.Screen starts its listing
        // from the first GameBehaviour found, which is this one.
        GameObject canvas = Make("Canvas", null);
        // Components of one object are woken, started and updated in the order they are added.
        // Reordering these AddComponent calls changes the order of the behaviours' Awake, Start
        // and Update calls.
        GameBehaviour game = canvas.AddComponent<GameBehaviour>();
        Flowchart flowchart = canvas.AddComponent<Flowchart>();
        Transform resources = Make("Resources", canvas.transform).transform;
        canvas.AddComponent<ResourcesView>().Set("resourcePrefab", textPrefab).Set("parent", resources).Set("gameBehaviour", game);

        CityView city = canvas.AddComponent<CityView>();
        // The popup starts hidden, so its buttons neither show nor respond to clicks until it is
        // activated.
        GameObject popup = Make("Popup", canvas.transform, false);
        // The buildings are listed as house, tower, school. The popup's building button is a
        // plain-tinted zone kept under the inactive Prefabs holder.
        city.Set("buildingsRef", new[] { house, tower, school }).Set("cityLayouts", new[] { defaultLayout, wavesLayout })
            .Set("defaultCityLayout", defaultLayout).Set("popupCreationZone", popup)
            .Set("popupBuildHouseContainer", Make("Houses", popup.transform)).Set("popupBuildSchoolContainer", Make("Schools", popup.transform))
            .Set("buildingMenuPrefab", MakeBuildingButton("BuildingButton", prefabs, BuildingLayoutElement.PLAIN))
            .Set("firstSiblingOfCityView", resources).Set("flowchart", flowchart).Set("defaultSprite", blank);
        // The listener is a delegate bound to this CityView, so the view must exist before its
        // button is wired.
        MakeButton("Cancel", popup.transform, city.CancelNewZone);

        UpgradeView upgradeView = canvas.AddComponent<UpgradeView>();
        Button upgradeButtonPrefab = MakeButton("UpgradeButton", prefabs);
        UpgradeButton upgradeButton = upgradeButtonPrefab.gameObject.AddComponent<UpgradeButton>();
        upgradeButton.displayName = MakeText("Name", upgradeButtonPrefab.transform);
        upgradeButton.price = MakeText("Price", upgradeButtonPrefab.transform);
        upgradeButton.number = MakeText("Number", upgradeButtonPrefab.transform);
        upgradeView.Set("upgradeButton", MakeButton("Upgrades", canvas.transform, upgradeView.EnlargeUpgrade));
        // The panel starts inactive; EnlargeUpgrade and ShrinkUpgrade are wired to the Upgrades
        // and Close buttons.
        MainPanelView upgradePanel = Make("UpgradePanel", canvas.transform, false).AddComponent<MainPanelView>();
        upgradeView.Set("upgradePanel", upgradePanel).Set("upgrades", new[] { architecture, protecting, festival })
            .Set("prefabBuyable", upgradeButtonPrefab).Set("upgradeContainer", Make("UpgradeList", upgradePanel.transform).transform);
        // Three buttons are named Close. Find only sees active objects, so "click Close" reaches
        // the close button of whichever panel is shown, or the first in scene order if several are
        // shown.
        MakeButton("Close", upgradePanel.transform, upgradeView.ShrinkUpgrade);

        AchievementView achievementView = canvas.AddComponent<AchievementView>();
        achievementView.Set("achievementButton", MakeButton("Achievements", canvas.transform, achievementView.EnlargeAchievements));
        MainPanelView achievementPanel = Make("AchievementPanel", canvas.transform, false).AddComponent<MainPanelView>();
        achievementView.Set("achievementPanel", achievementPanel).Set("achievements", new[] { neighbourhood, skyline })
            .Set("prefabTextAchievement", textPrefab).Set("achievementContainer", Make("AchievementList", achievementPanel.transform).transform);
        // This is the achievement panel's close button.
        MakeButton("Close", achievementPanel.transform, achievementView.ShrinkAchievements);

        ResurrectionBehaviour resurrection = canvas.AddComponent<ResurrectionBehaviour>();
        // The Resurrection button sits on the canvas and is always visible, while its panel starts
        // hidden.
        MakeButton("Resurrection", canvas.transform, resurrection.EnlargeResurection);
        MainPanelView resurrectionPanel = Make("ResurrectionPanel", canvas.transform, false).AddComponent<MainPanelView>();
        resurrection.Set("resurrectionPanel", resurrectionPanel).Set("linePrefab", Make("Line", prefabs).transform).Set("textPrefab", textPrefab)
            .Set("buildingPanel", Make("RunBuildings", resurrectionPanel.transform).transform)
            .Set("upgradePanel", Make("RunUpgrades", resurrectionPanel.transform).transform)
            .Set("achievementPanel", Make("RunAchievements", resurrectionPanel.transform).transform);
        MakeButton("Close", resurrectionPanel.transform, resurrection.ShrinkResurection);
        Button proceed = MakeButton("Proceed", resurrectionPanel.transform, resurrection.Resurrect);
        // The resurrection behaviour is given the Proceed button's label text, not the button
        // itself.
        resurrection.Set("goToNextCityButton", MakeText("Label", proceed.transform));
    }
}
