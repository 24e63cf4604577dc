namespace UtilityUC
{
    /// <summary>
    /// Параметры командной строки клиента (хранится в WCF.ConnectSettings)
    /// </summary>
    public class CommandLine
    {
    }
}
