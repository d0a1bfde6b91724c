/// <summary>
/// Holder for card animation callbacks; PlayerScript imports it with "using static".
/// </summary>
public static class CardAnimationCallback
{
}
