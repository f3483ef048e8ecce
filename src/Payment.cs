/*
 * Cost made of currency amounts; ToString appends " . " after each entry, so a single entry of 5
 * WORKFORCE prints "5 WF . ".
 */
using UnityEngine;
using System;
using System.Linq;

[Serializable]
public class Payment
{

    [SerializeField]
    PaymentBase[] currency;

    public Payment()
    {

    }

    public PaymentBase[] Currency
    {
        get
        {
            return currency;
        }
        set
        {
            currency = value;
        }
    }

    public override string ToString()
    {
        System.Text.StringBuilder ret = new System.Text.StringBuilder("");
        foreach (PaymentBase paymentBase in this.Currency) {
            ret.Append(paymentBase.ToString()+" . ");
        }        

        return ret.ToString();
    }
}
