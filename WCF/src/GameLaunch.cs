namespace WCF
{
    /// <summary>
    /// Запуск игры
    /// </summary>
    public class GameLaunch
    {
    }
}
