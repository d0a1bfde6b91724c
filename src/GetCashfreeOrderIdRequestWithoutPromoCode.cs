using System;

/// <summary>
/// Body of the Cashfree order request without a coupon.
/// </summary>
[Serializable]
public class GetCashfreeOrderIdRequestWithoutPromoCode
{
    public int amount;

    public GetCashfreeOrderIdRequestWithoutPromoCode(int amount)
    {
        this.amount = amount;
    }
}
