/*
 * A social login screen component that declares only its inspector references: a navigation
 * controller, a banner image, logout objects for Google, Facebook and Apple, input fields for
 * mobile number, email and referral code, and an invitation code object.
 */
using UnityEngine.UI;
using UnityEngine;


public class SocialLoginUiManager : ClickListner
{
    [SerializeField]
    private NavigationController _navigationController;
    [SerializeField] private Image bannerImage;

    //--------------SOCIAL LOGIN UI------------
    public GameObject googleLogout;
    public GameObject facebookLogout;
    public GameObject appleLogout;
    public InputField mobileNo, email;
    public InputField referralCode;
    private SocialLoginParameters _loginParameters;

    private bool isShowInvitationCode = false;
    public GameObject invitationCode;
    private int fetchCount;
}   // End of CLASS
