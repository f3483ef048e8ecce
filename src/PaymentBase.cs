/*
 * One currency amount; ToString prints the value then the abbreviation, so 3 INSPIRATION prints "3
 * I". The constructor takes an int, stored as long.
 */
using System;
using UnityEngine;

[Serializable]
public class PaymentBase
{
    [SerializeField]
    public TypePayment currencyType;
    [SerializeField]
    public long currencyValue;

    public PaymentBase(TypePayment typePayment, int value)
    {
        this.currencyType = typePayment;
        this.currencyValue = value;
    }

    public override string ToString()
    {
        return "" + currencyValue + " " + TypePaymentUtility.ToStringAbr(currencyType);
    }
}
