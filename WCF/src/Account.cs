namespace WCF
{
    /// <summary>
    /// Аккаунт подключения
    /// </summary>
    public class Account
    {
    }
}
