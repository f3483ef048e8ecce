/*
 * Pairs an operator with a currency amount; BuyableService.ApplyEffect scales it by a building's
 * level.
 */
using System;
using UnityEngine;

[Serializable]
public class BuyableEffect
{
    [SerializeField]
    private Operator op;
    [SerializeField]
    private PaymentBase payment;

    public Operator Op { get => op; set => op = value; }
    public PaymentBase Payment { get => payment; set => payment = value; }
}
