/*
 * Tests the buying, earning, resurrection, achievement and layout rules by calling BuyableService,
 * Resurrection, CityService and TypePaymentUtility directly instead of typing commands. Before
 * each test the constructor makes a new scene and a Resurrection bound to the singleton service.
 * It then calls Init, gives the service a bare Flowchart and loads an empty achievement list. The
 * helpers build HOUSE-category buildings under BasicBuildingCondition and achievements named
 * "Combo" that pay workforce. Test parallelisation is turned off for the assembly because both
 * test classes use the same singletons and JobTests replaces Console.Out.
 */
using System.Collections.Generic;
using Fungus;
using UnityEngine;
using Xunit;
using static Scene;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// The rules the jobs rest on, through the service as the scene uses it: a fresh Resurrection
/// (30 WORKFORCE, 0 INSPIRATION) and a stand-in flowchart for each test.
/// </summary>
public class RuleTests
{
    /// <summary>
    /// The same singleton every test uses, so any state the constructor does not reset carries over
    /// between tests.
    /// </summary>
    private readonly BuyableService service = BuyableService.Instance;
    private readonly Resurrection resurrection;

    public RuleTests()
    {
        Engine.NewScene();
        resurrection = new Resurrection(service);
        resurrection.Init();
        service.SetFlowchart(new GameObject("Flowchart").AddComponent<Flowchart>());
        service.LoadAchievements(new Achievement[0]);
    }

    private static Buyable Building(string name, int cost, params BuyableEffect[] effects)
    {
        // Every test building shares the HOUSE category, the basic terrain rule, no payment levels
        // and no run output until a test assigns one.
        return Scene.Building(name, BuildingCategory.HOUSE, Condition<BasicBuildingCondition>(null), cost, null, new PaymentLevel[0], effects);
    }

    private static Achievement MakeAchievement(BuyableConfiguration[] patterns, BuyableLevel level, int gain)
    {
        return Scene.MakeAchievement("Combo", patterns, level, Pay(TypePayment.WORKFORCE, gain));
    }

    [Fact]
    public void BuyingPaysGrowingCostsAndAddsLevels()
    {
        Buyable house = Building("House", 10);

        // Each level costs the base times its number: levels 1 and 2 cost 10 + 20 = 30, leaving 0.
        // Three more on the same zone would cost 30 + 40 + 50 = 120, and a fresh zone starts again
        // at 10.
        service.BuyNew(house, 2, "L0C0", BuildingLayoutElement.PLAIN);

        Assert.Equal(0, resurrection.GetPlayerValue(TypePayment.WORKFORCE));
        Assert.Equal(2, service.GetActualNumber(house, "L0C0"));
        Assert.Equal(120, service.CalculateCost(house, 3, "L0C0").Currency[0].currencyValue);
        Assert.Equal(10, service.CalculateCost(house, 1, "L0C1").Currency[0].currencyValue);
    }

    [Fact]
    public void BuyingIsRefusedWithoutFundsOnShadowOnRefusedTerrainAndWithoutTheUpgrade()
    {
        Buyable house = Building("House", 10);
        // Neither refusal spends anything, so workforce stays at 30.
        Assert.Throws<CantPayException>(() => service.BuyNew(Building("Palace", 31), 1, "L0C0", BuildingLayoutElement.PLAIN));
        Assert.Throws<CantPayException>(() => service.BuyNew(house, 1, "L0C0", BuildingLayoutElement.WATER));
        Assert.Equal(30, resurrection.GetPlayerValue(TypePayment.WORKFORCE));

        service.BuyNew(house, 1, "L0C0", BuildingLayoutElement.PLAIN);
        service.ShadowInvasion();
        // Once the zone is taken by shadow, it can no longer be bought on.
        Assert.Throws<CantPayException>(() => service.BuyNew(house, 1, "L0C0", BuildingLayoutElement.PLAIN));

        // A zero-price, non-persistent upgrade; the School can be bought only after the upgrade
        // is.
        Upgrade roads = MakeUpgrade("Roads", "Roads", Pay(TypePayment.WORKFORCE, 0), false, null);
        Buyable school = Building("School", 10).Set("requiredUpgrade", roads);
        Assert.Throws<CantPayException>(() => service.BuyNew(school, 1, "L0C1", BuildingLayoutElement.PLAIN));
        service.BuyUpgrade(roads);
        service.BuyNew(school, 1, "L0C1", BuildingLayoutElement.PLAIN);
        Assert.Equal(1, service.GetActualNumber(school, "L0C1"));
    }

    [Fact]
    public void BuildConditionsAcceptTheirTerrains()
    {
        var basic = Condition<BasicBuildingCondition>(null);
        var mountain = Condition<MountainOkBuildCondition>(null);
        var all = Condition<AllOkBuildCondition>(null);
        foreach (BuildingLayoutElement terrain in System.Enum.GetValues(typeof(BuildingLayoutElement)))
        {
            // Basic refuses WATER and VOLCANO, the mountain rule refuses only WATER, and the all
            // rule accepts every terrain.
            Assert.Equal(terrain != BuildingLayoutElement.WATER && terrain != BuildingLayoutElement.VOLCANO, basic.CanBuild(terrain));
            Assert.Equal(terrain != BuildingLayoutElement.WATER, mountain.CanBuild(terrain));
            Assert.True(all.CanBuild(terrain));
        }
    }

    [Fact]
    public void EffectsAddPerLevelMultiplyAsPercentageAndShadowEarnsNothing()
    {
        resurrection.SetPlayerValue(TypePayment.WORKFORCE, 1000);
        Buyable farm = Building("Farm", 1, Effect(Operator.ADD, TypePayment.WORKFORCE, 2), Effect(Operator.ADD, TypePayment.INSPIRATION, 1));
        Buyable mill = Building("Mill", 1, Effect(Operator.MULTIPLY, TypePayment.WORKFORCE, 150));
        service.BuyNew(farm, 2, "L0C0", BuildingLayoutElement.PLAIN);
        service.BuyNew(mill, 2, "L2C2", BuildingLayoutElement.PLAIN);
        long workforce = resurrection.GetPlayerValue(TypePayment.WORKFORCE);

        service.ApplyEffect();
        // Farm at level 2 adds 2 per level, which is 4. Mill at level 2 adds 150 percent per
        // level, which is 300 percent, so 4 × 3 = 12. Inspiration gets 1 per level, which is 2,
        // with no multiplier.
        Assert.Equal(workforce + 2 * 2 * 3, resurrection.GetPlayerValue(TypePayment.WORKFORCE));
        Assert.Equal(2, resurrection.GetPlayerValue(TypePayment.INSPIRATION));

        service.ShadowInvasion();
        // After the invasion neither currency grows at all in this setup.
        service.ApplyEffect();
        Assert.Equal(workforce + 12, resurrection.GetPlayerValue(TypePayment.WORKFORCE));
        Assert.Equal(2, resurrection.GetPlayerValue(TypePayment.INSPIRATION));

        Buyable fair = Building("Fair", 1, Effect(Operator.ADD, TypePayment.INSPIRATION, 4), Effect(Operator.MULTIPLY, TypePayment.INSPIRATION, 50));
        service.BuyNew(fair, 1, "L4C4", BuildingLayoutElement.PLAIN);
        service.ApplyEffect();
        // Fair's own 4 inspiration at 50 percent gives 2, which is added to the 2 already held.
        Assert.Equal(2 + 4 / 2, resurrection.GetPlayerValue(TypePayment.INSPIRATION));
    }

    [Fact]
    public void RunOutputCountsTiersWhoseLevelMinIsBelowTheLevel()
    {
        Buyable library = Building("Library", 1);
        library.RunOutput = new[]
        {
            Output(0, TypePayment.INSPIRATION, 50),
            Output(2, TypePayment.WORKFORCE, 100),
        };

        // A tier counts only when its levelMin is below the level, so the levelMin 2 tier is left
        // out at level 2 and included at level 3. The expected values match value × level / 100
        // with the fraction dropped: 50×2=1, 50×3=1.5→1, 100×3=3.
        var atTwo = service.CalculateRunOutput(new BuyableLevel { center = library, upgradeNumber = 2 });
        var atThree = service.CalculateRunOutput(new BuyableLevel { center = library, upgradeNumber = 3 });

        Assert.Equal(new Dictionary<TypePayment, long> { { TypePayment.INSPIRATION, 1 } }, atTwo);
        Assert.Equal(new Dictionary<TypePayment, long> { { TypePayment.INSPIRATION, 1 }, { TypePayment.WORKFORCE, 3 } }, atThree);
    }

    [Fact]
    public void ResurrectResetsWorkforceAddsInspirationKeepsPersistentUpgradesAndAchievements()
    {
        Achievement first = MakeAchievement(new BuyableConfiguration[0], new BuyableLevel(), 0);
        service.LoadAchievements(new[] { first });
        resurrection.SetPlayerValue(TypePayment.WORKFORCE, 1000);
        resurrection.SetPlayerValue(TypePayment.INSPIRATION, 5);
        Buyable library = Building("Library", 1);
        // One tier from level 0 giving 100 of each currency; at level 2 that yields the 2 of each
        // expected after Resurrect.
        library.RunOutput = new[] { new PaymentLevel { levelMin = 0, payment = new Payment { Currency = new[] { new PaymentBase(TypePayment.WORKFORCE, 100), new PaymentBase(TypePayment.INSPIRATION, 100) } } } };
        service.BuyNew(library, 2, "L0C0", BuildingLayoutElement.PLAIN);
        Upgrade kept = MakeUpgrade("Walls", "Walls", Pay(TypePayment.WORKFORCE, 0), true, null);
        Upgrade dropped = MakeUpgrade("Roads", "Roads", Pay(TypePayment.WORKFORCE, 0), false, null);
        service.BuyUpgrade(kept);
        service.BuyUpgrade(dropped);

        resurrection.Resurrect();

        // Workforce goes back to 30 before the run gain of 2 is added, while inspiration keeps its
        // 5 and gains 2.
        Assert.Equal(30 + 2, resurrection.GetPlayerValue(TypePayment.WORKFORCE));
        Assert.Equal(5 + 2, resurrection.GetPlayerValue(TypePayment.INSPIRATION));
        Assert.Empty(service.GetAllBuildings());
        // Only the persistent upgrade survives; the non-persistent one is dropped along with every
        // building.
        Assert.Equal(new[] { kept }, service.GetAllUpgrades());
        Assert.Equal(new[] { first }, resurrection.getPreviousAchievement());
        Assert.True(first.IsUnlocked());
    }

    [Fact]
    public void AchievementsUnlockOnceByNeighbourPatternAndByLevel()
    {
        Buyable house = Building("House", 1);
        Buyable school = Building("School", 1);
        // The pattern needs a School directly north of a House; L0C1 is the zone north of L1C1.
        Achievement pattern = MakeAchievement(new[] { new BuyableConfiguration { center = house, north = school } }, new BuyableLevel(), 7);
        Achievement level = MakeAchievement(new BuyableConfiguration[0], new BuyableLevel { center = school, upgradeNumber = 3 }, 11);
        service.LoadAchievements(new[] { pattern, level });
        resurrection.SetPlayerValue(TypePayment.WORKFORCE, 1000);

        service.BuyNew(house, 1, "L1C1", BuildingLayoutElement.PLAIN);
        Assert.False(pattern.IsUnlocked());
        service.BuyNew(school, 1, "L0C1", BuildingLayoutElement.PLAIN);
        Assert.True(pattern.IsUnlocked());
        // First levels cost 1 each, and the pattern pays 7 once it is complete.
        Assert.Equal(1000 - 1 - 1 + 7, resurrection.GetPlayerValue(TypePayment.WORKFORCE));

        service.BuyNew(school, 1, "L0C1", BuildingLayoutElement.PLAIN);
        Assert.False(level.IsUnlocked());
        service.BuyNew(school, 1, "L0C1", BuildingLayoutElement.PLAIN);
        Assert.True(level.IsUnlocked());
        service.BuyNew(house, 1, "L1C1", BuildingLayoutElement.PLAIN);
        // School levels 2 and 3 cost 2 and 3 and unlock the level achievement (+11); House level 2
        // costs 2 and does not pay the pattern again.
        Assert.Equal(1000 - 2 - 2 - 3 - 2 + 7 + 11, resurrection.GetPlayerValue(TypePayment.WORKFORCE));
    }

    [Fact]
    public void CityServicePicksTheNextLevelElseTheCurrentOneElseThrows()
    {
        MainPanelView current = new GameObject("Current").AddComponent<MainPanelView>();
        MainPanelView next = new GameObject("Next").AddComponent<MainPanelView>();
        CityLayout[] layouts =
        {
            new CityLayout { layoutName = CityLayoutEnum.DEFAULT, level = 0, layoutPrefab = current },
            new CityLayout { layoutName = CityLayoutEnum.DEFAULT, level = 1, layoutPrefab = next },
            new CityLayout { layoutName = CityLayoutEnum.EARTH_WAVES, level = 0, layoutPrefab = current },
        };

        // DEFAULT has levels 0 and 1 and gives the level-1 view; EARTH_WAVES has only level 0 and
        // gives that one; LOS_ATHSHE has no entry and throws.
        Assert.Same(next, CityService.Instance.FindStandardCityViewFromLayout(CityLayoutEnum.DEFAULT, layouts));
        Assert.Same(current, CityService.Instance.FindStandardCityViewFromLayout(CityLayoutEnum.EARTH_WAVES, layouts));
        Assert.Throws<KeyNotFoundException>(() => CityService.Instance.FindStandardCityViewFromLayout(CityLayoutEnum.LOS_ATHSHE, layouts));
    }

    [Fact]
    public void TypePaymentParsesAnyCaseAndRefusesOtherNames()
    {
        // Parsing ignores case and round-trips with ToString, while a name outside the enum throws
        // MissingReferenceException.
        Assert.Equal(TypePayment.WORKFORCE, TypePaymentUtility.FromString("Workforce"));
        Assert.Equal(TypePayment.INSPIRATION, TypePaymentUtility.FromString(TypePaymentUtility.ToString(TypePayment.INSPIRATION)));
        Assert.Throws<MissingReferenceException>(() => TypePaymentUtility.FromString("gold"));
    }
}
