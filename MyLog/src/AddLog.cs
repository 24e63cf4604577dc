using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading.Tasks;

namespace MyLog
{
    /// <summary>
    /// Класс записи логов
    /// </summary>
    public class AddLog
    {
        /// <summary>
        /// Действие с логом
        /// </summary>
        public delegate Task ActionLog(string mes);
        /// <summary>
        /// Действие логировании в  событии записи лога
        /// </summary>
        public static ActionLog actionLog;
        /// <summary>
        /// Запись лога
        /// </summary>
        /// <param name="mesedg">Текст записи</param>
        /// <param name="memberName">Источник записи имя метода класса</param>
        public static void Insert(string mesedg, [CallerMemberName] string memberName = "")
        {
            // Every failure, including one thrown by the subscriber, is swallowed; callers never
            // learn that a line was lost.
            try
            {
                // One read of DateTime.Now gives the line's time and the file's name, as GetLogPath
                // builds it; month and day are unpadded, so 5 March gives "log-3-5.log".
                DateTime now = DateTime.Now;
                string currentDate = now.ToString();
                string sDay = now.Day.ToString();
                string sMonth = now.Month.ToString();
                // process name
                string name = Process.GetCurrentProcess().ProcessName;
                //message logging
                mesedg = currentDate + ": " + name + "->" + memberName + " " + mesedg + Environment.NewLine;
                // logs file
                string path_dir = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "logs");
                // check dtirectory 'logs'
                if (!Directory.Exists(path_dir)) Directory.CreateDirectory(path_dir);
                // The name carries no year, so the same file name comes round every year and later
                // lines are appended to it.
                string path = Path.Combine(path_dir, "log-" + sMonth + "-" + sDay + ".log");
                // AppendAllText creates the file when it is absent, so the first entry of a day
                // starts a new file.
                File.AppendAllText(path, mesedg, Encoding.UTF8);
                // Fire event "ActionLog"
                if (actionLog != null) actionLog?.Invoke(mesedg);
            }
            catch
            { }
        }
        /// <summary>
        /// Запись лога асинхронно
        /// </summary>
        /// <param name="mesedg">Текст записи</param>
        /// <param name="memberName">Источник записи имя метода класса</param>
        public static async Task InsertAsync(string mesedg, [CallerMemberName] string memberName = "")
        {
            // The subscriber's task is awaited inside the try, so its exceptions are swallowed
            // here too.
            try
            {
                DateTime now = DateTime.Now;
                string currentDate = now.ToString();
                string sDay = now.Day.ToString();
                string sMonth = now.Month.ToString();
                // process name
                string name = Process.GetCurrentProcess().ProcessName;
                //message logging
                mesedg = currentDate + ": " + name + "->" + memberName + " " + mesedg + Environment.NewLine;
                // logs file
                string path_dir = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "logs");
                // check dtirectory 'logs'
                if (!Directory.Exists(path_dir)) Directory.CreateDirectory(path_dir);
                string path = Path.Combine(path_dir, "log-" + sMonth + "-" + sDay + ".log");
                File.AppendAllText(path, mesedg, Encoding.UTF8);
                // Fire event "ActionLog"
                if (actionLog != null) await actionLog?.Invoke(mesedg);
            }
            catch { }
        }
        /// <summary>
        /// Удаление лог файлов асинхронно
        /// </summary>
        /// <param name="pach">Путь к лог файлам</param>
        /// <param name="name">шаблон для поиска лог файлов</param>
        public static async Task DeleteLogs(string pach, string name)
        {
            try
            {
                // The caller passes the parent folder; "logs" is appended here, matching the
                // folder Insert writes to.
                pach = Path.Combine(pach, "logs");
                // The name argument is a search pattern such as "*.log"; a missing folder throws
                // and ends up in the catch.
                string[] allfiles = Directory.GetFiles(pach, name);
                foreach (string logfile in allfiles)
                {
                    if (File.Exists(logfile))
                    {
                        // Log file deleted 1 day
                        if (File.GetLastWriteTime(logfile).Date != DateTime.Now.Date)
                            await Task.Run(() => File.Delete(logfile));
                    }
                }
            }
            catch (Exception ex)
            {
                // The error goes to today's log, tagged with this method's name.
                await InsertAsync(ex.Message);
            }
        }
        /// <summary>
        /// Получения пути к текущему лог файлу 
        /// </summary>
        public static string GetLogPath()
        {
            string sDay = DateTime.Now.Day.ToString();
            string sMonth = DateTime.Now.Month.ToString();
            string path_dir = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "logs");
            // This must build the same name as Insert, or the returned path points at a file
            // nothing writes.
            string path = Path.Combine(path_dir, "log-" + sMonth + "-" + sDay + ".log");
            return path;
        }
    }
}
