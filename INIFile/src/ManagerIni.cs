/*
 * Static helpers that open rentalgames.ini, or another file name, in a given folder for a single
 * read or write, creating a new INIManager on each call and logging instead of throwing on error.
 */
using System;

namespace INIFile
{
    public class ManagerIni
    {
        public static string Read_ini(string sekcia, string key, string default_msg, string folderPath, string file_name = "rentalgames.ini", bool write_def = false)
        {
            string rezult = default_msg;
            try
            {
                INIManager File_ini = new INIManager(System.IO.Path.Combine(folderPath, file_name));
                rezult = File_ini.IniReadValue(sekcia, key);
                // An empty read returns default_msg, which is written to the file only when
                // write_def is true.
                if (String.IsNullOrEmpty(rezult))
                {
                    if (write_def) File_ini.IniWriteValue(sekcia, key, default_msg);
                    rezult = default_msg;
                }
            }
            catch
            {
                MyLog.AddLog.Insert("Ошибка чтения Read_ini", "Read_ini");
            }
            return rezult;
        }

        public static bool Write_ini(string sekcia, string key, string msg, string folderPath, string file_name = "rentalgames.ini")
        {
            try
            {
                INIManager File_ini = new INIManager(System.IO.Path.Combine(folderPath, file_name));
                // An empty msg is not written yet still returns true; false means an exception was
                // caught and logged.
                if (!string.IsNullOrEmpty(msg))
                {
                    File_ini.IniWriteValue(sekcia, key, msg);
                }
            }
            catch
            {
                MyLog.AddLog.Insert("Ошибка чтения Read_ini", "Write_ini");
                return false;
            }
            return true;
        }
    }
}
