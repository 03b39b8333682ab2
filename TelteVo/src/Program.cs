using System;
using System.Windows.Forms;

namespace TelteVo
{
    static class Program
    {
        /// <summary>
        /// TelteVo [M|U]   the tray program; the argument is the ACS reader type ("U": a reader that
        ///                 shows one name) and also starts it minimized to the tray.
        /// TelteVo /SERIE  the form that reads and writes a reader's serial number.
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            if (args.Length > 0 && args[0].ToUpper() == "/SERIE")
            {
                Application.Run(new frmGrabarNroSerie());
            }
            else
            {
                Application.Run(new frmPpal(args.Length > 0 ? args[0] : ""));
            }
        }
    }
}
