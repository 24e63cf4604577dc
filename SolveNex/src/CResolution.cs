/*
 * Changes the display mode while being constructed: it runs QRes.exe hidden with /X: and /Y:
 * arguments and blocks until the program exits.
 */
using System.Diagnostics;

namespace SolveNex
{
    /// <summary>
    /// Устанавливает разрешение экрана, как SetMyResolution, через QRes.exe
    /// </summary>
    public class CResolution
    {
        public CResolution(int width, int height)
        {
            using (Process qres = Process.Start(new ProcessStartInfo("QRes.exe", "/X:" + width + " /Y:" + height) { UseShellExecute = false, CreateNoWindow = true }))
            {
                qres.WaitForExit();
            }
        }
    }
}
