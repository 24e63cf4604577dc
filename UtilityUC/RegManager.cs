using Microsoft.Win32;
using System.Threading.Tasks;

namespace UtilityUC
{
    public static class RegManager
    {
        /// <summary>
        /// Значение из 64-битного представления реестра, default_value при отсутствии ключа или значения
        /// </summary>
        public static Task<string> Reg_Read64_Task(RegistryHive hive, string key, string name, string default_value)
        {
            using (RegistryKey baseKey = RegistryKey.OpenBaseKey(hive, RegistryView.Registry64))
            using (RegistryKey subKey = baseKey.OpenSubKey(key))
            {
                return Task.FromResult(subKey?.GetValue(name)?.ToString() ?? default_value);
            }
        }
    }
}
