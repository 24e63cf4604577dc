/*
 * Starts the WinForms message loop with FormForTray as the main form.
 */
using System;
using System.Windows.Forms;

namespace SolveNex
{
    static class Program
    {
        [STAThread]
        static void Main()
        {
            Application.Run(new FormForTray());
        }
    }
}
