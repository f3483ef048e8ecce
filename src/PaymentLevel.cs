/*
 * Output payment that CalculateRunOutput counts once a building's level exceeds levelMin.
 */
using System;
using UnityEngine;

[Serializable]
public class PaymentLevel
{
    public Payment payment;
    public int levelMin;
}
