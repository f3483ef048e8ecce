/*
 * Single shared game state for one city run: the buildings placed per zone, the upgrades bought
 * and the achievements unlocked. Payments go through the IResurrection given to Init, and tutorial
 * dialogue is triggered through a Fungus Flowchart. Init, SetFlowchart and LoadAchievements must
 * all run before buying, because a purchase pays through resurrection, re-evaluates achievements
 * over the bought zone and its neighbours, and fires flowchart blocks. ApplyEffect and
 * ShadowInvasion then change player currency and disable buildings. SoftReinit clears the city for
 * a new run while keeping persistent upgrades and unlocked achievements.
 */
using Fungus;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public sealed class BuyableService
{
    private BuyableService()
    {
        // Base invasion delays; the getters below double them once the ProtectingMyCity upgrade is
        // bought.
        firstInvasionTime = 60F;
        repeatRateInvasionTime = 10F;
    }

    public static BuyableService Instance { get { return Nested.instance; } }

    /// <summary>
    /// Each placed building, in placement order. Lookups take the first entry matching a zone id,
    /// or a zone id plus a display name for purchases.
    /// </summary>
    List<BuyableOnGrid> buyableCityView = new List<BuyableOnGrid>();
    List<Upgrade> upgradeBought = new List<Upgrade>();
    List<Achievement> achievementsUnlocked = new List<Achievement>();
    /// <summary>
    /// One-shot flags so each tutorial flowchart block runs only once. Neither Init nor SoftReinit
    /// resets them.
    /// </summary>
    bool firstLevelUp = true;
    bool firstCombo = true;
    bool firstShadowInvasion = true;
    bool firstRessucitation = true;
    bool firstNewCity = true;

    public float firstInvasionTime;
    public float repeatRateInvasionTime;

    Flowchart flowchart;
    Achievement[] achievements;
    IResurrection resurrection;

    internal float GetRepeatRateInvasionTime()
    {
        // Searches only the bought upgrades by asset name, so a found upgrade is already bought
        // and the rate doubles, e.g. 10 becomes 20. When absent, Find yields null and the base
        // value is returned.
        var upgradeTime = GetAllUpgrades().Find(item => item.name == "ProtectingMyCity");
        if (IsUpgradeBought(upgradeTime))
        {
            return 2*repeatRateInvasionTime;
        }
        return repeatRateInvasionTime;
    }

    internal void SetFlowchart(Flowchart flowchart)
    {
        this.flowchart = flowchart;
    }

    internal float GetFirstInvasionTime()
    {
        // Same check as the repeat rate: 60 becomes 120 once ProtectingMyCity is bought.
        var upgradeTime = GetAllUpgrades().Find(item => item.name == "ProtectingMyCity");
        if (IsUpgradeBought(upgradeTime))
        {
            return 2 * firstInvasionTime;
        }
        return firstInvasionTime;
    }

    public void LoadAchievements(Achievement[] achievements)
    {
        this.achievements = achievements;
    }
    /// <summary>
    /// Snapshot of the grid as BuyableLevel values; the cast requires every placed item to be a
    /// Buyable asset.
    /// </summary>
    public List<BuyableLevel> GetAllBuildings()
    {
        List<BuyableLevel> result = new List<BuyableLevel>();
        foreach (var item in buyableCityView)
        {
            BuyableLevel build = new BuyableLevel();
            build.center = (Buyable)item.buyable;
            build.upgradeNumber = item.upgradeNumber;
            result.Add(build);
        }
        return result;
    }

    public bool CanBuyUpgrade(Upgrade item)
    {
        // All three must hold: the cost is affordable, the upgrade is not already bought, and its
        // required achievement is unlocked.
        return resurrection.HasPayment(item.OriginalCost) && !upgradeBought.Contains(item) && item.IsUnlocked();
    }

    /// <summary>
    /// Pays before recording the purchase. When any check fails nothing is paid, and
    /// CantPayException reports a quantity of 1.
    /// </summary>
    public void BuyUpgrade(Upgrade item)
    {
        if (CanBuyUpgrade(item)){
            resurrection.DoesPayment(item.OriginalCost);
            upgradeBought.Add(item);
        } else
        {
            throw new CantPayException(item.DisplayName, 1);
        }
        return;
    }

    internal List<Upgrade> GetAllUpgrades()
    {
        return upgradeBought;
    }
    
    internal List<Achievement> GetAllNewAchievements()
    {
        // Works on a copy so achievementsUnlocked is untouched, then drops any achievement that
        // resurrection already lists as earned before.
        var achievementTmp = new List<Achievement>(achievementsUnlocked);
        achievementTmp.RemoveAll(item => resurrection.getPreviousAchievement().Contains(item));
        return achievementTmp;
    }

    public Dictionary<TypePayment, long> CalculateRunOutput(BuyableLevel item)
    {
        Dictionary<TypePayment, long> result = new Dictionary<TypePayment, long>();
        // Only output tiers whose levelMin is strictly below the building's level count. Each
        // counted currency adds level × value / 100 in integer arithmetic: at level 3 a value of
        // 50 gives 150 / 100 = 1, and a tier with levelMin 3 is skipped. Tiers sharing a currency
        // add up.
        foreach (PaymentLevel aPayment in item.center.RunOutput)
        {
            if (aPayment.levelMin < item.upgradeNumber)
            {
                foreach (PaymentBase aCurrency in aPayment.payment.Currency)
                {
                    if (!result.TryGetValue(aCurrency.currencyType, out long value))
                    {
                        result.Add(aCurrency.currencyType, 0);
                    }
                    result[aCurrency.currencyType] += item.upgradeNumber * aCurrency.currencyValue / 100;
                }
            }
        }
        return result;
    }

    public void HardReinitAsk()
    {
        // Only hands over to the flowchart's EndOfGame block, so SetFlowchart must have run first.
        flowchart.ExecuteBlock("EndOfGame");
    }

    internal BuyableOnGrid getBuyableFromIdZone(string idZone)
    {
        // Returns the first entry for the zone whatever building it holds, or null when the zone
        // is empty.
        return buyableCityView.Find(item => item.idZone == idZone);
    }

    internal string CalculateRunOutputString(BuyableLevel item)
    {
        // The first call also starts the Ressucitation dialogue, once.
        if (firstRessucitation)
        {
            flowchart.ExecuteBlock("Ressucitation");
            firstRessucitation = false;
        }
        Dictionary<TypePayment, long> dico = CalculateRunOutput(item);

        StringBuilder result = new StringBuilder();
        // Each currency renders as value, space, abbreviation and a " . " separator. With no
        // counted tier the dictionary is empty, and the literal "0 I" is returned instead.
        foreach (var aElement in dico)
        {
            result.Append(aElement.Value);
            result.Append(" ");
            result.Append(TypePaymentUtility.ToStringAbr(aElement.Key));
            result.Append(" . ");
        }
        if (result.ToString() == "")
        {
            return "0 I";
        }
        return result.ToString();

    }

    internal bool IsBuyable(IBuyable item, BuildingLayoutElement layoutElement)
    {
        // Ignores cost and shadowing, unlike CanBuyNew.
        return item.IsUnlocked() && item.CanBuildOnLayout(layoutElement);
    }


    internal void ShadowInvasion()
    {
        Debug.Log("Shadow Attack !!!!");
        // Targets the first unshadowed building in placement order. Once shadowed, it earns
        // nothing in ApplyEffect, and CanBuyNew refuses its zone.
        var notshadowy = buyableCityView.Find(item => !item.shadowy);
        if (notshadowy == null)
        {
            Debug.Log("The player has no more building to support the Shadow Invasion");
        } else
        {
            notshadowy.shadowy = true;
            if (firstShadowInvasion)
            {
                flowchart.ExecuteBlock("ShadowInvasion");
                firstShadowInvasion = false;
            }
        }
    }

    public Dictionary<TypePayment, long> CalculateRunOutputTotal()
    {
        // Sums CalculateRunOutput over every placed building, shadowed ones included, merging the
        // results per currency.
        Dictionary<TypePayment, long> result = new Dictionary<TypePayment, long>();
        foreach (BuyableOnGrid aBuilding in buyableCityView)
        {
            BuyableLevel building = new BuyableLevel();
            building.center = (Buyable)aBuilding.buyable;
            building.upgradeNumber = aBuilding.upgradeNumber;
            Dictionary<TypePayment, long> payments = CalculateRunOutput(building);
            foreach (var aPayment in payments)
            {
                if (!result.ContainsKey(aPayment.Key))
                {
                    result.Add(aPayment.Key, 0);
                }
                result[aPayment.Key] += aPayment.Value;
            }
        }
        return result;
    }

    public string CalculateRunOutputTotalString()
    {
        Dictionary<TypePayment, long> dico = CalculateRunOutputTotal();

        StringBuilder result = new StringBuilder();
        foreach (var aElement in dico)
        {
            result.Append(aElement.Value);
            result.Append(" ");
            result.Append(TypePaymentUtility.ToStringAbr(aElement.Key));
            result.Append(" . ");
        }
        if (result.ToString() == "")
        {
            return "0 I";
        }
        return result.ToString();

    }

    internal IResurrection GetResurrection()
    {
        return resurrection;
    }

    /// <summary>
    /// Starts a new city. It clears all placed buildings, keeps only upgrades marked persistent,
    /// and leaves achievementsUnlocked and the one-shot flags as they are. It then plays
    /// FirstNewCity on the first call and NewCity afterwards.
    /// </summary>
    public void SoftReinit()
    {
        buyableCityView = new List<BuyableOnGrid>();

        List<Upgrade> upgradesPersistant = new List<Upgrade>();
        foreach (var aUpgrade in upgradeBought)
        {
            if(aUpgrade.GetPersistant())
            {
                upgradesPersistant.Add(aUpgrade);
            } else
            {
                Debug.Log("Upgrade is not persistent :"+aUpgrade.DisplayName);
            }
        }
        upgradeBought = upgradesPersistant;

        if (firstNewCity)
        {
            flowchart.ExecuteBlock("FirstNewCity");
            firstNewCity = false;
        }
        else
        {
            flowchart.ExecuteBlock("NewCity");
        }
    }

    /// <summary>
    /// Must run before any purchase or payment check, since those go through resurrection. It
    /// rejects null, and resets the city, upgrades and unlocked achievements, but not the
    /// flowchart, the achievement list or the one-shot flags.
    /// </summary>
    public void Init(IResurrection resurrection)
    {
        if(resurrection == null)
        {
            throw new MissingComponentException("In BuyableService.Init, miss component resurrection");
        }
        this.resurrection = resurrection;
        upgradeBought = new List<Upgrade>();
        buyableCityView = new List<BuyableOnGrid>();
        achievementsUnlocked = new List<Achievement>();
    }

    public long GetMaxNumber(Buyable center)
    {
        long max = 0;
        // Matches by DisplayName across all zones and keeps the highest level; returns 0 when none
        // is placed.
        buyableCityView.FindAll(items => items.buyable.DisplayName == center.DisplayName).ForEach(elem =>
        {
            if (elem.upgradeNumber > max)
            {
                max = elem.upgradeNumber;
            }
        });
        return max;

    }

    internal bool IsAchievementUnlocked(Achievement achievement)
    {
        // Counts achievements from this run and from resurrection's earlier list, so
        // CalculateConfig never re-tests either kind.
        return achievementsUnlocked.Contains(achievement) || resurrection.getPreviousAchievement().Contains(achievement);
    }

    public bool IsUpgradeBought(Upgrade upgrade)
    {
        return upgradeBought.Contains(upgrade);
    }

    internal void UnlockAchievement(Achievement achievement)
    {
        // There is no duplicate check here; CalculateConfig only runs achievements that are not
        // yet unlocked.
        achievementsUnlocked.Add(achievement);

        // The name is stored before AchievementUnlocked executes, so that block can read it.
        flowchart.SetStringVariable("AchievementName", achievement.GetDisplayName());

        flowchart.ExecuteBlock("AchievementUnlocked");
        if (firstCombo)
        {
            flowchart.ExecuteBlock("FirstCombo");
            firstCombo = false;
        }

        resurrection.AddPayment(achievement.GetUnlockGains());
    }

    public bool CanBuyNew(IBuyable buyable, long number, string idZone, BuildingLayoutElement layoutElement)
    {
        // The cost depends on the building's current level at the zone, as CalculateCost shows. A
        // zone holding a shadowed building refuses any purchase.
        return resurrection.HasPayment(CalculateCost(buyable, number, idZone)) && buyable.IsUnlocked() 
            && !ZoneIsShadowy(idZone) && buyable.CanBuildOnLayout(layoutElement);
    }

    private bool ZoneIsShadowy(string idZone)
    {
        BuyableOnGrid buy = getBuyableFromIdZone(idZone);
        if (buy == null)
        {
            return false;
        }
        return buy.shadowy;
    }

    public void BuyNew(IBuyable buyable, long number, string idZone, BuildingLayoutElement layoutElement)
    {
        if (CanBuyNew(buyable, number, idZone, layoutElement))
        {
            resurrection.DoesPayment(CalculateCost(buyable, number, idZone));
            // Entries are keyed by zone and display name. A missing entry is created at level 0
            // and added to the grid, then raised by number.
            BuyableOnGrid building = buyableCityView.Find(item => item.idZone == idZone && item.buyable.DisplayName == buyable.DisplayName);
            if (building == null)
            {
                building = new BuyableOnGrid();
                building.idZone = idZone;
                building.buyable = buyable;
                building.upgradeNumber = 0;
                buyableCityView.Add(building);
            }
            building.upgradeNumber += number;
            // Re-tests achievements after the level change, for this zone and its four neighbours.
            CalculateConfigAchievement(idZone);
            if (firstLevelUp) {
                flowchart.ExecuteBlock("LevelUpBuilding");
                firstLevelUp = false;
            }
        } else
        {
            // Nothing has been paid when this throws.
            throw new CantPayException(buyable.DisplayName, number);
        }

        return;
    }

    /// <summary>
    /// Returns the first entry at the zone, cast to Buyable, or null for an empty zone.
    /// </summary>
    private Buyable GetBuyableOnCityGridById(string id) {
        var item = buyableCityView.Find(element => element.idZone == id);
        if(item == null)
        {
            return null;
        }

        return (Buyable)item.buyable;
    }

    private BuyableConfiguration GetConfiguration(string idZone)
    {
        BuyableConfiguration config = new BuyableConfiguration();

        config.center = GetBuyableOnCityGridById(idZone);

        // Zone ids have the form L<x>C<y>, so dropping the first character and splitting on C
        // gives x and y. For L2C3 that is x=2 and y=3, with east L2C2, west L2C4, north L1C3 and
        // south L3C3. int.Parse throws FormatException for any other shape. Ids with no entry,
        // such as L-1C3, leave the slot null.
        string[] stringGrid = idZone.Substring(1).Split('C');
        int x = int.Parse(stringGrid[0]);
        int y = int.Parse(stringGrid[1]);
        config.east = GetBuyableOnCityGridById("L" + x + "C" + (y - 1));
        config.west = GetBuyableOnCityGridById("L" + x + "C" + (y + 1));
        config.north = GetBuyableOnCityGridById("L" + (x - 1) + "C" + y);
        config.south = GetBuyableOnCityGridById("L" + (x + 1) + "C" + y);

        return config;
    }

    private void CalculateConfig(string idZone)
    {
        BuyableConfiguration config = GetConfiguration(idZone);

        // An empty zone has nothing to evaluate; CalculateConfigAchievement relies on this for
        // empty neighbours.
        if (config.center == null) { return; }

        BuyableLevel center = new BuyableLevel();
        center.center = config.center;
        // Takes the level of the first entry at the zone, the same entry GetBuyableOnCityGridById
        // returned.
        center.upgradeNumber = buyableCityView.Find(item => item.idZone == idZone).upgradeNumber; 

        // achievements must have been set by LoadAchievements; a null array throws here.
        foreach (Achievement aAchievement in achievements)
        {
            if (!aAchievement.IsUnlocked())
            {
                aAchievement.RunConfiguration(config, center);
            }
        }
    }

    private void CalculateConfigAchievement(string idZone)
    {
        CalculateConfig(idZone);

        string[] stringGrid = idZone.Substring(1).Split('C');
        int x = int.Parse(stringGrid[0]);
        int y = int.Parse(stringGrid[1]);

        // A new or upgraded building also changes each neighbour's surroundings, so the four
        // neighbouring patterns are re-tested as well.
        string idEast = "L" + x + "C" + (y - 1);
        string idWest = "L" + x + "C" + (y + 1);
        string idNorth = "L" + (x - 1) + "C" + y;
        string idSouth = "L" + (x + 1) + "C" + y;

        CalculateConfig(idEast);
        CalculateConfig(idWest); 
        CalculateConfig(idNorth);
        CalculateConfig(idSouth);

    }

    public Payment CalculateCost(IBuyable buyable, long number, string idZone)
    {
        Payment aPayment = new Payment();
        // The result's currencies follow OriginalCost's order, each starting at zero.
        PaymentBase[] paymentBase = new PaymentBase[buyable.OriginalCost.Currency.Length];

        for(int i = 0; i < buyable.OriginalCost.Currency.Length; i++)
        {
            paymentBase[i] = new PaymentBase(buyable.OriginalCost.Currency[i].currencyType, 0);
        }

        // When the zone has no such entry, a level-0 entry is used for pricing only and is not
        // added to the grid.
        BuyableOnGrid building = buyableCityView.Find(item => item.idZone == idZone && item.buyable.DisplayName == buyable.DisplayName);
        if (building == null)
        {
            building = new BuyableOnGrid();
            building.idZone = idZone;
            building.buyable = buyable;
            building.upgradeNumber = 0;
        }

        // Each level bought costs base × its new level. With base 10 at current level 2, buying 3
        // costs 10×3 + 10×4 + 10×5 = 120.
        for( long i = building.upgradeNumber; i < number + building.upgradeNumber; i++)
        {
            for (int j = 0; j < buyable.OriginalCost.Currency.Length; j++)
            {
                paymentBase[j].currencyValue += buyable.OriginalCost.Currency[j].currencyValue * (i + 1);
            }
        }

        aPayment.Currency = paymentBase;

        return aPayment;
    }

    /// <summary>
    /// Returns 0 when the zone holds no entry for this building.
    /// </summary>
    public long GetActualNumber(IBuyable buyable, string idZone)
    {
        BuyableOnGrid building = buyableCityView.Find(item => item.idZone == idZone && item.buyable.DisplayName == buyable.DisplayName);
        if (building == null)
        {
            return 0;
        }

        return building.upgradeNumber;
    }

    public void ApplyEffect()
    {
        // Per currency, ADD effects sum value × level, and MULTIPLY effects chain value × level /
        // 100 into a factor starting at 1. The income added is add × factor, truncated to long.
        // For example, ADD 5 at level 2 gives 10, and MULTIPLY 150 at level 1 scales that by 1.5
        // to 15.
        long workforceAdd = 0;
        double workforceMul = 1;
        long inspirationAdd = 0;
        double inspirationMul = 1;
        
        foreach (BuyableOnGrid item in buyableCityView)
        {
            if(!item.shadowy)
            {
                foreach (BuyableEffect aEffect in item.buyable.Effect)
                {
                    // Only WORKFORCE and INSPIRATION effects are applied; other currencies and
                    // operators fall through.
                    switch(aEffect.Payment.currencyType)
                    {
                        case TypePayment.WORKFORCE:
                            switch (aEffect.Op)
                            {
                                case Operator.ADD:
                                    workforceAdd += aEffect.Payment.currencyValue * item.upgradeNumber;
                                    break;
                                case Operator.MULTIPLY:
                                    workforceMul *= aEffect.Payment.currencyValue * item.upgradeNumber / 100d; // Multiply the value by the number of upgrade. And devide it by 100 if the percentage is used. 
                                    break;
                            }
                            break;

                        case TypePayment.INSPIRATION:
                            switch (aEffect.Op)
                            {
                                case Operator.ADD:
                                    inspirationAdd += aEffect.Payment.currencyValue * item.upgradeNumber;
                                    break;
                                case Operator.MULTIPLY:
                                    inspirationMul *= aEffect.Payment.currencyValue * item.upgradeNumber / 100d; // Multiply the value by the number of upgrade. And devide it by 100 if the percentage is used. 
                                    break;
                            }
                            break;
                    }
                }
            } else
            {
                Debug.Log("Building shadowed do not earn anything");
            }
        }
        // The factor scales only the additions summed in this call, not the player's existing
        // amount.
        resurrection.SetPlayerValue(TypePayment.WORKFORCE, resurrection.GetPlayerValue(TypePayment.WORKFORCE) + (long)(workforceAdd * workforceMul));
        resurrection.SetPlayerValue(TypePayment.INSPIRATION, resurrection.GetPlayerValue(TypePayment.INSPIRATION) + (long)(inspirationAdd * inspirationMul));
    }

    /// <summary>
    /// The static readonly field gives one shared instance, created during the runtime's type
    /// initialization.
    /// </summary>
    private class Nested
    {
        internal static readonly BuyableService instance = new BuyableService();
    }
}
