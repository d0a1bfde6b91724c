using System;

/// <summary>
/// Body of the password login; userMobileNo holds the mobile number with "+91" or the e-mail,
/// and password is RSA-encrypted.
/// </summary>
[Serializable]
public class LoginWithPasswordRequestData
{
    public string userMobileNo;
    public string password;
    public string captcha;
    public string deviceType;
    public string deviceId;
    public string appVersion;

    public LoginWithPasswordRequestData(string userMobileNo, string password, string captcha, string deviceType, string deviceId, string appVersion)
    {
        this.userMobileNo = userMobileNo;
        this.password = password;
        this.captcha = captcha;
        this.deviceType = deviceType;
        this.deviceId = deviceId;
        this.appVersion = appVersion;
    }
}
