using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;
using EvolisPrinter;
using Xunit;

namespace BriroRia.Tests
{
    /// <summary>
    /// The unattended run the ERP starts: "BriroRia /LOAD" against the card printer stand-in, with the
    /// printer's card reader simulated through the PC/SC stand-in. Runs under Xvfb (DISPLAY set).
    /// </summary>
    public class LoadRunTests : IDisposable
    {
        private readonly string dir = Path.Combine(Path.GetTempPath(), "briroria-" + Guid.NewGuid().ToString("N"));
        private PrinterStandIn printer;
        private string iniFile;
        private string port;

        public LoadRunTests()
        {
            Directory.CreateDirectory(dir);
            iniFile = Path.Combine(dir, "rta.ini");
            string bin = AppDomain.CurrentDomain.BaseDirectory;
            foreach (string f in Directory.GetFiles(bin))
                if (f.EndsWith(".dll") || f.EndsWith("BriroRia.exe")) File.Copy(f, Path.Combine(dir, Path.GetFileName(f)));
            File.WriteAllLines(Path.Combine(dir, "readers.txt"), new[] {
                "HID Global OMNIKEY 5421 Smart Card Reader 0||T1", "HID Global OMNIKEY 5421 Smart Card Reader 1||T1" });
        }

        public void Dispose()
        {
            if (printer != null) printer.Stop();
            try { Directory.Delete(dir, true); } catch (IOException) { }
        }

        private Process Start(params string[] cards)
        {
            var p = printer = new PrinterStandIn(cards) { ReaderFile = Path.Combine(dir, "readers.txt") };
            p.Start(0);
            File.WriteAllText(Path.Combine(dir, "BriroRia.exe.config"),
                "<?xml version=\"1.0\" encoding=\"utf-8\"?><configuration><appSettings>" +
                "<add key=\"IPImpresora\" value=\"127.0.0.1\" /><add key=\"PuertoImpresora\" value=\"" + (port ?? p.Port.ToString()) + "\" />" +
                "<add key=\"TipoConexion\" value=\"TCP\" /><add key=\"ArchivoIni\" value=\"" + iniFile + "\" />" +
                "</appSettings></configuration>");
            var psi = new ProcessStartInfo("mono", "BriroRia.exe /LOAD") { WorkingDirectory = dir, UseShellExecute = false, RedirectStandardError = true };
            psi.EnvironmentVariables["PCSC_READERS"] = Path.Combine(dir, "readers.txt");
            return Process.Start(psi);
        }

        private string[] WaitForIni(Process run)
        {
            string ini = Path.Combine(dir, "rta.ini");
            for (int i = 0; i < 300 && !(File.Exists(ini) && File.ReadAllLines(ini).Length == 4); i++) Thread.Sleep(100);
            Assert.True(File.Exists(ini), "no response file: " + (run.HasExited ? run.StandardError.ReadToEnd() : "still running"));
            return File.ReadAllLines(ini);
        }

        [DllImport("libX11.so.6")] private static extern IntPtr XOpenDisplay(IntPtr name);
        [DllImport("libX11.so.6")] private static extern IntPtr XDefaultRootWindow(IntPtr display);
        [DllImport("libX11.so.6")] private static extern int XQueryTree(IntPtr display, IntPtr w, out IntPtr root, out IntPtr parent, out IntPtr children, out int count);
        [DllImport("libX11.so.6")] private static extern byte XKeysymToKeycode(IntPtr display, IntPtr keysym);
        [DllImport("libX11.so.6")] private static extern int XSendEvent(IntPtr display, IntPtr w, bool propagate, IntPtr mask, long[] xKeyEvent);
        [DllImport("libX11.so.6")] private static extern int XCloseDisplay(IntPtr display);

        /// <summary>
        /// Answers the program's message boxes with Enter (a key press and release sent to each top
        /// window of the display) until it ends, as the person at the ERP does.
        /// </summary>
        private static bool AnswerUntilEnd(Process run)
        {
            for (int i = 0; i < 15 && !run.WaitForExit(1000); i++)
            {
                IntPtr d = XOpenDisplay(IntPtr.Zero), root = XDefaultRootWindow(d), r, p, windows;
                int n;
                XQueryTree(d, root, out r, out p, out windows, out n);
                for (int w = 0; w < n; w++)
                {
                    IntPtr window = Marshal.ReadIntPtr(windows, w * IntPtr.Size);
                    foreach (long type in new long[] { 2, 3 })
                    {
                        // XKeyEvent (64-bit): type, serial, send_event, display, window, root, subwindow,
                        // time, x|y, x_root|y_root, state|keycode, same_screen; padded to an XEvent.
                        long[] key = new long[24];
                        key[0] = type; key[3] = (long)d; key[4] = (long)window; key[5] = (long)root;
                        key[10] = (long)XKeysymToKeycode(d, (IntPtr)0xff0d) << 32; key[11] = 1;
                        XSendEvent(d, window, false, IntPtr.Zero, key);
                    }
                }
                XCloseDisplay(d);
            }
            return run.HasExited;
        }

        [Fact]
        public void LoadsTheCardAndAnswersItsUid()
        {
            using (Process run = Start("04A1B2C3", "04D5E6F7"))
            {
                try
                {
                    Assert.True(run.WaitForExit(30000), "BriroRia /LOAD did not end");
                    Assert.Equal(new[] { "[Respuesta]", "Err_Code=0", "Err_Descr=0", "Tag=04A1B2C3" }, WaitForIni(run));
                    Assert.Equal("04A1B2C3", printer.CardInside);
                    Assert.Equal(1, printer.CardsInFeeder);
                }
                finally { if (!run.HasExited) run.Kill(); }
            }
        }

        [Fact]
        public void EmptyFeederAnswersItsErrorCodeAndText()
        {
            using (Process run = Start())
            {
                try
                {
                    // The answer is written before the message box; once it is answered the run ends there.
                    WaitForIni(run);
                    Assert.True(AnswerUntilEnd(run), "BriroRia /LOAD did not end");
                    string[] ini = WaitForIni(run);
                    Assert.Equal("Err_Code=ERRBVA", ini[1]);
                    Assert.Equal("Err_Descr=" + new CapaEntidades.ArchivoIni().descrErrorCmd_IMP_BandejaVacia, ini[2]);
                    Assert.Equal("Tag=AABBCCDD", ini[3]);
                }
                finally { if (!run.HasExited) run.Kill(); }
            }
        }

        [Fact]
        public void UnsupportedCardProtocolAnswersItsErrorCode()
        {
            File.WriteAllLines(Path.Combine(dir, "readers.txt"), new[] {
                "HID Global OMNIKEY 5421 Smart Card Reader 0||T1", "HID Global OMNIKEY 5421 Smart Card Reader 1||RAW" });
            using (Process run = Start("04A1B2C3"))
            {
                try
                {
                    WaitForIni(run);
                    // While the box waits, the printer is polled no more (busy polls would end as ERROCU).
                    int sent = printer.Received.Count;
                    Thread.Sleep(5000);
                    Assert.Equal(sent, printer.Received.Count);
                    Assert.True(AnswerUntilEnd(run), "BriroRia /LOAD did not end");
                    string[] ini = WaitForIni(run);
                    Assert.Equal("Err_Code=ERRPNS", ini[1]);
                    Assert.Equal("Tag=AABBCCDD", ini[3]);
                }
                finally { if (!run.HasExited) run.Kill(); }
            }
        }

        [Fact]
        public void AResponseFileThatCannotBeWrittenStopsThePollingWhileItsBoxWaits()
        {
            // The response file's folder is missing, so writing the card read throws and the run
            // ends in the exception's message box.
            iniFile = Path.Combine(dir, "missing", "rta.ini");
            using (Process run = Start("04A1B2C3"))
            {
                try
                {
                    for (int i = 0; i < 300 && printer.CardInside == null; i++) Thread.Sleep(100);
                    Assert.Equal("04A1B2C3", printer.CardInside);
                    Thread.Sleep(2000);
                    // While the box waits, the printer is polled no more (the poll would run the load again).
                    int sent = printer.Received.Count;
                    Thread.Sleep(5000);
                    Assert.Equal(sent, printer.Received.Count);
                    Assert.True(AnswerUntilEnd(run), "BriroRia /LOAD did not end");
                    Assert.False(File.Exists(iniFile));
                }
                finally { if (!run.HasExited) run.Kill(); }
            }
        }

        [Fact]
        public void ANonNumericPrinterPortIsShownOnceAndNotPolledAgain()
        {
            port = "abc";
            using (Process run = Start("04A1B2C3"))
            {
                try
                {
                    // The first poll's exception is shown in a box; while it waits no further poll
                    // runs (the next, unhandled, ended the program under the box).
                    Assert.False(run.WaitForExit(10000), "BriroRia /LOAD ended before its box was answered");
                    Assert.True(AnswerUntilEnd(run), "BriroRia /LOAD did not end");
                }
                finally { if (!run.HasExited) run.Kill(); }
            }
        }
    }
}
