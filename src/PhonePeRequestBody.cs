using System;

/// <summary>
/// Body of a UPI payment request without a coupon.
/// </summary>
[Serializable]
public class PhonePeRequestBody
{
    public int amount;
    public string requestSource;
    public string packageName;

    public PhonePeRequestBody(int amount, string requestSource, string packageName)
    {
        this.amount = amount;
        this.requestSource = requestSource;
        this.packageName = packageName;
    }
}
