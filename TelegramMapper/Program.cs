/*
 * Entry point that starts the Windows Forms message loop with the main form on a single-threaded
 * apartment thread.
 */
using System;
using System.Windows.Forms;

namespace TelegramMapper
{
    static class Program
    {

        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new Form1());
        }
    }
}
