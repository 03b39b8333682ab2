using System;
using System.Windows.Forms;

namespace BriroRia
{
    static class Program
    {
        /// <summary>
        /// Opens the test screen. The form reads the command line itself (/LOAD for the unattended run).
        /// </summary>
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new frmTest());
        }
    }
}
