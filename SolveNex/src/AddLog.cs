using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace SolveNex
{
    /// <summary>
    /// Лог программы: MyLog.AddLog под именами, которые вызывает FormForTray
    /// </summary>
    class AddLog : MyLog.AddLog
    {
        public static Task Add(string mesedg, [CallerMemberName] string memberName = "") => InsertAsync(mesedg, memberName);

        public static Task DeleteLogs() => DeleteLogs(Application.StartupPath, "*.log");
    }
}
