/// <summary>
/// Exception type that carries only a message for functional errors.
/// </summary>
public class FunctionalException : System.Exception
{
    public FunctionalException(string message) : base(message)
    {

    }
}
