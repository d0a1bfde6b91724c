using UnityEngine;

/// <summary>
/// Sign in with Apple. The id token and e-mail of a successful sign-in go to RegistrationManager,
/// which logs in to the server with them.
/// </summary>
public class SocialAuth : MonoBehaviour
{
    public static SocialAuth instance;

    void Awake()
    {
        instance = this;
    }

    public void Login()
    {
        AppleSignInSdk.SignIn(OnSignInResponseFound, OnSignInFailed);
    }

    /// <summary>
    /// The e-mail stands as the social id, since the sign-in gives no other account id.
    /// </summary>
    void OnSignInResponseFound(string idToken, string email, string name)
    {
        Debug.Log("Apple sign-in success: " + name);
        if (RegistrationManager.instance != null)
        {
            RegistrationManager.instance.OnSocialLoginResponseFound(RegistrationType.apple, idToken, email, email);
        }
    }

    void OnSignInFailed(string error)
    {
        Debug.Log("Apple sign-in failed: " + error);
    }
}
