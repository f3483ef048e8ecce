/// <summary>
/// Functional error whose message ends with the name and the quantity in brackets, one by default.
/// </summary>
public class CantPayException : FunctionalException
{
    public CantPayException(string name, long number = 1) : base("CantPay Exception - " + name + "(" + number + ")")
    { }
}
