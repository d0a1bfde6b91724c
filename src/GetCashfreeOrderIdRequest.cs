using System;

/// <summary>
/// Body of the Cashfree order request with a coupon.
/// </summary>
[Serializable]
public class GetCashfreeOrderIdRequest
{
    public int amount;
    public string promoCode;

    public GetCashfreeOrderIdRequest(int amount, string promoCode)
    {
        this.amount = amount;
        this.promoCode = promoCode;
    }
}
