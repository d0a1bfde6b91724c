using System;

/// <summary>
/// Body of the sign-up request. Without an OTP (7 arguments) it asks for the sign-up OTP; with the
/// OTP and the registration type (9 arguments) it completes the sign-up. socialId is "0" for a
/// mobile sign-up.
/// </summary>
[Serializable]
public class RegistrationRequestFormat
{
    public string userMobileNo;
    public string promoCode;
    public string socialId;
    public string registrationType;
    public string captcha;
    public string otp;
    public string deviceType;
    public string deviceId;
    public string appVersion;

    public RegistrationRequestFormat(string userMobileNo, string promoCode, string socialId, string captcha, string deviceType, string deviceId, string appVersion)
    {
        this.userMobileNo = userMobileNo;
        this.promoCode = promoCode;
        this.socialId = socialId;
        this.captcha = captcha;
        this.deviceType = deviceType;
        this.deviceId = deviceId;
        this.appVersion = appVersion;
    }

    public RegistrationRequestFormat(string userMobileNo, string promoCode, string socialId, string registrationType, string captcha, string otp, string deviceType, string deviceId, string appVersion)
        : this(userMobileNo, promoCode, socialId, captcha, deviceType, deviceId, appVersion)
    {
        this.registrationType = registrationType;
        this.otp = otp;
    }
}
