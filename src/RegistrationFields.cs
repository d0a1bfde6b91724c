/*
 * Holds a phone number and promo code passed between registration screens.
 */
using UnityEngine;
using System;


[Serializable]
public class RegistrationFields
{
    public string phoneNumber;
    public string promoCode;
}
