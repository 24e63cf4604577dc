/*
 * Sends window messages and packs two words into one message parameter.
 */
using System;
using System.Runtime.InteropServices;

namespace SolveNex
{
    /// <summary>
    /// Сообщения окну ползунка (WM_UPDATEUISTATE убирает рамку фокуса)
    /// </summary>
    public static class NoFocusTrackBar
    {
        [DllImport("User32.dll", EntryPoint = "SendMessageW")]
        public static extern IntPtr SendMessage(IntPtr hWnd, int msg, int wParam, int lParam);

        /// <summary>
        /// The low word is masked to 16 bits and the high word is shifted above it, so MakeParam(1,
        /// 2) gives 0x00020001.
        /// </summary>
        public static int MakeParam(int loWord, int hiWord)
        {
            return (hiWord << 16) | (loWord & 0xFFFF);
        }
    }
}
