using System;

/// <summary>
/// Body of the coupon validation request.
/// </summary>
[Serializable]
public class RequestBodyData
{
    public string promoCode;
    public float amount;

    public RequestBodyData(string promoCode, float amount)
    {
        this.promoCode = promoCode;
        this.amount = amount;
    }
}
