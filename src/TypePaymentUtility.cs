/*
 * Converts TypePayment to and from text. FromString lowercases its input, so "Workforce" and
 * "WORKFORCE" both give WORKFORCE, and throws MissingReferenceException for anything else.
 * ToString and ToStringAbr return the full name or the short form ("WF", "I") and throw for a
 * value without a case.
 */
using UnityEngine;

public class TypePaymentUtility
{
    public static TypePayment FromString(string typeString)
    {
        switch (typeString.ToLower())
        {
            case "workforce": return TypePayment.WORKFORCE; 
            case "inspiration": return TypePayment.INSPIRATION;
        }
        throw new MissingReferenceException("TypePayment.FromString => " + typeString.ToLower());
    }

    public static string ToString(TypePayment typePayment)
    {
        switch (typePayment)
        {
            case TypePayment.INSPIRATION: return "INSPIRATION";
            case TypePayment.WORKFORCE: return "WORKFORCE";
        }
        throw new MissingReferenceException("TypePayment.toString => " + typePayment.ToString());
    }

    public static string ToStringAbr(TypePayment typePayment)
    {
        switch (typePayment)
        {
            case TypePayment.INSPIRATION: return "I";
            case TypePayment.WORKFORCE: return "WF";
        }
        throw new MissingReferenceException("TypePayment.toString => " + typePayment.ToString());
    }
}
