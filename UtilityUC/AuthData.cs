using System.Diagnostics;
using System.Linq;

namespace UtilityUC
{
    /// <summary>
    /// Данные машины для шифрования настроек
    /// </summary>
    public static class AuthData
    {
        /// <summary>
        /// ProcessorId этого компьютера, ключ шифров настроек
        /// </summary>
        public static string WMIC = "";

        /// <summary>
        /// Читает ProcessorId через "wmic cpu get ProcessorId" и хранит его в WMIC
        /// </summary>
        public static string GetWMIC()
        {
            if (!string.IsNullOrEmpty(WMIC)) return WMIC;
            var startInfo = new ProcessStartInfo("wmic", "cpu get ProcessorId")
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
                CreateNoWindow = true
            };
            using (Process process = Process.Start(startInfo))
            {
                string output = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                // Первая строка - заголовок "ProcessorId", за ней значение
                WMIC = output.Split('\n').Select(l => l.Trim()).Where(l => l.Length > 0).Skip(1).FirstOrDefault() ?? "";
            }
            return WMIC;
        }
    }
}
