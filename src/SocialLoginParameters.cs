/*
 * Carries one social provider's login result into the server login request.
 */
using System;
using UnityEngine;

[Serializable]
public class SocialLoginParameters
{
    public RegistrationType registrationType;
    public string accessToken;
    public string socialId;
    public string emailId;
}   // End of CLASS
