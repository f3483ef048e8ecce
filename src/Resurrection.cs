/*
 * Holds the player's workforce and inspiration balances and applies payments to them. It also
 * performs a resurrection, which turns the current run's output into new balances. Init passes
 * this object to the buyable service, and Resurrect later reads achievements and run output from
 * that same service before asking it to soft-reinitialise. DoesPayment subtracts without testing
 * balances, and HasPayment is the separate test.
 */
using System.Collections.Generic;

public class Resurrection : IResurrection
{
    private BuyableService buyableService;
    /// <summary>
    /// Workforce every balance starts from, on creation and after each resurrection.
    /// </summary>
    public const int baseWorkforce = 30;
    /// <summary>
    /// Accumulates achievements across resurrections, since each Resurrect appends and nothing here
    /// clears it.
    /// </summary>
    private List<Achievement> achievementLastRun = new List<Achievement>();
    /// <summary>
    /// Only these two currency types are keys, so any other type makes the indexers below throw
    /// KeyNotFoundException.
    /// </summary>
    private Dictionary<TypePayment, PaymentBase> playerCurrency = new Dictionary<TypePayment, PaymentBase>
    {
        { TypePayment.WORKFORCE, new PaymentBase(TypePayment.WORKFORCE, baseWorkforce) },
        { TypePayment.INSPIRATION, new PaymentBase(TypePayment.INSPIRATION, 0) }
    };
    public Resurrection(BuyableService buyableService)
    {
        this.buyableService = buyableService;
    }

    public void Init()
    {
        this.buyableService.Init(this);
    }

    public void DoesPayment(Payment payment)
    {
        foreach (PaymentBase paymentBase in payment.Currency)
        {
            this.playerCurrency[paymentBase.currencyType].currencyValue -= paymentBase.currencyValue;
        }
    }

    public bool HasPayment(Payment payment)
    {
        foreach (PaymentBase paymentBase in payment.Currency)
        {
            long playerCurrencyValue = this.playerCurrency[paymentBase.currencyType].currencyValue;
            // Each currency is tested alone against the full balance, and an exact match passes: a
            // balance of 30 against a cost of 30 leaves 0.
            if (playerCurrencyValue - paymentBase.currencyValue < 0) {
                return false;
            }
        }
        return true;
    }

    public long GetPlayerValue(TypePayment item)
    {
        return playerCurrency[item].currencyValue;
    }

    public void SetPlayerValue(TypePayment typePayment, long newValue)
    {
        this.playerCurrency[typePayment].currencyValue = newValue;
    }

    /// <summary>
    /// Returns the live list rather than a copy, so changes made by callers show up here.
    /// </summary>
    public List<Achievement> getPreviousAchievement()
    {
        return this.achievementLastRun;
    }

    public void Resurrect()
    {
        // Achievements are read before SoftReinit so this run's achievements are kept.
        this.achievementLastRun.AddRange(this.buyableService.GetAllNewAchievements());
        Dictionary<TypePayment, long> output = this.buyableService.CalculateRunOutputTotal();
        // A type missing from the output counts as zero, so the indexer reads below cannot throw.
        if (!output.ContainsKey(TypePayment.WORKFORCE))
        {
            output.Add(TypePayment.WORKFORCE, 0);
        }
        if (!output.ContainsKey(TypePayment.INSPIRATION))
        {
            output.Add(TypePayment.INSPIRATION, 0);
        }
        // Workforce is replaced rather than added to, so an output of 12 gives 12 + 30 = 42
        // whatever the old balance was, while inspiration accumulates.
        this.playerCurrency[TypePayment.WORKFORCE].currencyValue = output[TypePayment.WORKFORCE] + baseWorkforce;
        this.playerCurrency[TypePayment.INSPIRATION].currencyValue += output[TypePayment.INSPIRATION];
        this.buyableService.SoftReinit();
    }

    public void AddPayment(Payment payment)
    {
        foreach (PaymentBase paymentBase in payment.Currency)
        {
            this.playerCurrency[paymentBase.currencyType].currencyValue += paymentBase.currencyValue;
        }
    }
}
