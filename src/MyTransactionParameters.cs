/// <summary>
/// Screen argument telling the transactions screen which main-menu screen opened it.
/// </summary>
public class MyTransactionParameters
{
    public GameConstants.ScreenName.MainMenu comingFromScreen;
}
