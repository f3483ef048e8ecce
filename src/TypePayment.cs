/// <summary>
/// The two currencies of the game. TypePaymentUtility converts them to and from their names.
/// </summary>
public enum TypePayment {
    WORKFORCE,INSPIRATION
}
