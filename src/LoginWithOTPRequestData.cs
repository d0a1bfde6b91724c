/*
 * Holds the OTP request values as public serializable fields; it has the same fields as the
 * password login body except password.
 */
using System;

/// <summary>
/// Body of the request for a login OTP.
/// </summary>
[Serializable]
public class LoginWithOTPRequestData
{
    public string userMobileNo;
    public string captcha;
    public string deviceType;
    public string deviceId;
    public string appVersion;

    /// <summary>
    /// Arguments are stored unchecked, so a null or empty value is kept as is.
    /// </summary>
    public LoginWithOTPRequestData(string userMobileNo, string captcha, string deviceType, string deviceId, string appVersion)
    {
        this.userMobileNo = userMobileNo;
        this.captcha = captcha;
        this.deviceType = deviceType;
        this.deviceId = deviceId;
        this.appVersion = appVersion;
    }
}
