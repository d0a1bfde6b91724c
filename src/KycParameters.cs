/// <summary>
/// Holds which main-menu screen opened the KYC flow.
/// </summary>
public class KycParameters {
	public GameConstants.ScreenName.MainMenu comingFromScreen;
}
