using System;
using System.Diagnostics;
using System.IO;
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

        public LoadRunTests()
        {
            Directory.CreateDirectory(dir);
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
                "<add key=\"IPImpresora\" value=\"127.0.0.1\" /><add key=\"PuertoImpresora\" value=\"" + p.Port + "\" />" +
                "<add key=\"TipoConexion\" value=\"TCP\" /><add key=\"ArchivoIni\" value=\"" + Path.Combine(dir, "rta.ini") + "\" />" +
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
                    // The program then waits on its message box; the answer is already written.
                    string[] ini = WaitForIni(run);
                    Assert.Equal("Err_Code=ERRBVA", ini[1]);
                    Assert.Equal("Err_Descr=" + new CapaEntidades.ArchivoIni().descrErrorCmd_IMP_BandejaVacia, ini[2]);
                    Assert.Equal("Tag=AABBCCDD", ini[3]);
                }
                finally { if (!run.HasExited) run.Kill(); }
            }
        }
    }
}
