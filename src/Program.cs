/*
 * Runs Form1's message loop on a single-threaded apartment thread, where its COM theme calls,
 * registry writes and dialogs execute.
 */
using System;
using System.Windows.Forms;

namespace ChangeThemeTest
{
    static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new Form1());
        }
    }
}
