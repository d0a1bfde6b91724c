using UnityEngine;

/// <summary>
/// Google sign-in. The id token and e-mail of a successful sign-in go to RegistrationManager, which
/// logs in to the server with them.
/// </summary>
public class GoogleSignInIntegration : MonoBehaviour
{
    public static GoogleSignInIntegration instance;

    void Awake()
    {
        instance = this;
    }

    public void Login()
    {
        GoogleSignInSdk.SignIn(OnSignInResponseFound, OnSignInFailed);
    }

    public void SignOut()
    {
        GoogleSignInSdk.SignOut();
    }

    /// <summary>
    /// The e-mail stands as the social id, since the sign-in gives no other account id.
    /// </summary>
    void OnSignInResponseFound(string idToken, string email, string name)
    {
        Debug.Log("Google sign-in success: " + name);
        if (RegistrationManager.instance != null)
        {
            RegistrationManager.instance.OnSocialLoginResponseFound(RegistrationType.google, idToken, email, email);
        }
    }

    void OnSignInFailed(string error)
    {
        Debug.Log("Google sign-in failed: " + error);
    }
}
