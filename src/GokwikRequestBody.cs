using System;

/// <summary>
/// Body of a UPI payment request that carries a coupon.
/// </summary>
[Serializable]
public class GokwikRequestBody
{
    public int amount;
    public string requestSource;
    public string packageName;
    public string promoCode;

    public GokwikRequestBody(int amount, string requestSource, string packageName, string promoCode)
    {
        this.amount = amount;
        this.requestSource = requestSource;
        this.packageName = packageName;
        this.promoCode = promoCode;
    }
}
