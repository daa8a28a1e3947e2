/// <summary>
/// The kind of balance change a Bank event reports.
/// </summary>
public enum BankNotification
{
    COINS_DEPOSITED,
    COINS_WITHDRAWN
}
