using System.Collections.Generic;

/// <summary>
/// The player's currencies and the achievements carried over from earlier runs.
/// </summary>
public interface IResurrection {

    void Init();

    bool HasPayment(Payment payment);

    void DoesPayment(Payment payment);

    void AddPayment(Payment payment);

    long GetPlayerValue(TypePayment item);

    void SetPlayerValue(TypePayment typePayment, long newValue);

    List<Achievement> getPreviousAchievement();

    void Resurrect();
}
