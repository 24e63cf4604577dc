using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;

namespace UtilityUC
{
    public static class ProcManager
    {
        /// <summary>
        /// true, если запущен процесс с одним из имен
        /// </summary>
        public static Task<bool> ProcesSerch(List<string> names)
        {
            return Task.FromResult(names.Any(name => Process.GetProcessesByName(name).Length > 0));
        }
    }
}
