using System;

/// <summary>
/// Body of the OTP resend; otpType is "4" for sign-up and "5" for login (OtpScreenType).
/// </summary>
[Serializable]
public class ResendOTPRequestData
{
    public string userMobileNo;
    public string otpType;
    public string captcha;

    public ResendOTPRequestData(string userMobileNo, string otpType, string captcha)
    {
        this.userMobileNo = userMobileNo;
        this.otpType = otpType;
        this.captcha = captcha;
    }
}
