public delegate void BankEventHandler(BankNotification notification, int amount);

/// <summary>
/// Holds the player's coin balance. BankEvent is raised after the balance has changed, with the
/// kind of change and its amount. Saving is left to DataManager.
/// </summary>
public class Bank
{
    private static Bank Instance;

    int coins;

    public event BankEventHandler BankEvent;

    public static Bank GetInstance()
    {
        if (Instance == null)
        {
            Instance = new Bank();
            // Makes sure the saved balance is loaded before anyone reads or changes it. While
            // DataManager is loading, GameAnalytics already exists, so this does not load twice.
            GameAnalytics.GetInstance();
        }
        return Instance;
    }

    public int GetCoinBalance()
    {
        return coins;
    }

    /// <summary>
    /// Used by DataManager when loading; raises no event.
    /// </summary>
    public void SetCoinBalance(int balance)
    {
        coins = balance;
    }

    public void DepositCoins(int amount)
    {
        coins += amount;
        if (BankEvent != null)
        {
            BankEvent(BankNotification.COINS_DEPOSITED, amount);
        }
    }

    /// <summary>
    /// Callers check the balance themselves before withdrawing.
    /// </summary>
    public void WithdrawCoins(int amount)
    {
        coins -= amount;
        if (BankEvent != null)
        {
            BankEvent(BankNotification.COINS_WITHDRAWN, amount);
        }
    }
}
