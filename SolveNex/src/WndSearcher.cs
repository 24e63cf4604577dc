/*
 * Finds a top-level window by its title. EnumWindows walks all top-level windows, and the callback
 * reads each title with GetWindowText into a 512-character buffer, so longer titles are cut to 511
 * characters. Returning false stops the walk at the first match. The search runs synchronously,
 * and the Task is already complete when it is returned.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading.Tasks;

namespace SolveNex
{
    public static class WndSearcher
    {
        delegate bool EnumWindowsProc(IntPtr hWnd, IntPtr lParam);

        [DllImport("User32.dll")]
        static extern bool EnumWindows(EnumWindowsProc enumProc, IntPtr lParam);

        [DllImport("User32.dll", CharSet = CharSet.Unicode, EntryPoint = "GetWindowTextW")]
        static extern int GetWindowText(IntPtr hWnd, StringBuilder text, int maxCount);

        /// <summary>
        /// Окно верхнего уровня с заголовком title (часть заголовка при partTitle), иначе IntPtr.Zero
        /// </summary>
        public static Task<IntPtr> serch_window(string className, string title, bool partTitle)
        {
            IntPtr found = IntPtr.Zero;
            EnumWindows((hWnd, lParam) =>
            {
                StringBuilder text = new StringBuilder(512);
                GetWindowText(hWnd, text, text.Capacity);
                string windowTitle = text.ToString();
                // partTitle gives a case-sensitive substring match, otherwise an exact one; with
                // partTitle an empty title matches the first window enumerated.
                if (partTitle ? windowTitle.Contains(title) : windowTitle == title)
                {
                    found = hWnd;
                    return false;
                }
                return true;
            }, IntPtr.Zero);
            return Task.FromResult(found);
        }
    }
}
