/*
 * Holds the six login fields as public fields of a [Serializable] class, so a JSON or Unity
 * serializer can write them by name. The constructor only copies its arguments and checks none, so
 * a null argument leaves that field null.
 */
using System;

/// <summary>
/// Body of the login with the OTP the user received.
/// </summary>
[Serializable]
public class LoginWithPhoneRequestData
{
    public string userMobileNo;
    public string otp;
    public string captcha;
    public string deviceType;
    public string deviceId;
    public string appVersion;

    public LoginWithPhoneRequestData(string userMobileNo, string otp, string captcha, string deviceType, string deviceId, string appVersion)
    {
        this.userMobileNo = userMobileNo;
        this.otp = otp;
        this.captcha = captcha;
        this.deviceType = deviceType;
        this.deviceId = deviceId;
        this.appVersion = appVersion;
    }
}
