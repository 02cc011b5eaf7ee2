/*
 * Runs the ConfigureUI window on a single-threaded apartment message loop until the window closes.
 */
using System;
using System.Windows.Forms;

namespace TMS.Configure.Utility
{
    static class Program
    {
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new ConfigureUI());
        }
    }
}
