/// <summary>
/// Data of an incoming deep link. isGettingUserData is true while the main menu logs in with the
/// link's token, so the normal start-up does not run at the same time.
/// </summary>
public class DeepLinkCallData
{
    public static bool isGettingUserData;
    public bool isLogin;
    public string token;
}
