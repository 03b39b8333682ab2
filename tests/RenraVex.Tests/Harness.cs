using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using RenraVex;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace RenraVex.Tests
{
    /// <summary>
    /// Starts the SQL Server stand-in with a fresh RenraVex/db/RenraVex.sql and the authorisation
    /// service stand-in on the program's default address (127.0.0.1:8089: under the test host the
    /// program's settings come from their defaults, not from RenraVex.exe.config), prepares a run folder
    /// holding the CalveVanWSAA.exe stand-in, and runs the program once end to end from its command
    /// line. Before that run, three class A vouchers of point of sale 2 are authorised directly, so
    /// the service's last number (3) differs from the database's next number (1).
    /// </summary>
    public class RenraVexFixture : IDisposable
    {
        public const int SqlPort = 14381;
        public const int WsPort = 8089;
        public const long Cuit = 20123456786;
        public readonly string Root, RunDir, EmptyDir;
        public readonly Corrida Principal;
        Process ws;

        public RenraVexFixture()
        {
            string dir = Path.GetFullPath(AppDomain.CurrentDomain.BaseDirectory);
            while (!File.Exists(Path.Combine(dir, "Clarion.sln")))
                dir = Path.GetDirectoryName(dir);
            Root = dir;
            string cfg = AppDomain.CurrentDomain.BaseDirectory.Contains("Debug") ? "Debug" : "Release";
            Script("start.sh", "-p " + SqlPort + " RenraVex/db/RenraVex.sql");
            SqlConnection.ClearAllPools();
            try
            {
                ws = Process.Start(new ProcessStartInfo("mono", "\"" + Path.Combine(Root, "stubs/Wsfev1/bin", cfg, "net48/Wsfev1.exe") + "\" " + WsPort)
                    { UseShellExecute = false, RedirectStandardOutput = true });
                ws.StandardOutput.ReadLine();
                new Thread(() => { while (ws.StandardOutput.ReadLine() != null) { } }) { IsBackground = true }.Start();

                RunDir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "renravex-tests-" + Guid.NewGuid().ToString("N"))).FullName;
                EmptyDir = Directory.CreateDirectory(Path.Combine(RunDir, "sin-herramienta")).FullName;
                string tool = Path.Combine(Root, "stubs/CalveVanWSAA/bin", cfg, "net48/CalveVanWSAA.exe");
                File.Copy(tool, Path.Combine(RunDir, "CalveVanWSAA.exe"));
                File.WriteAllText(Path.Combine(RunDir, "CalveVanWSAA.exe.config"),
                    "<?xml version=\"1.0\"?><configuration><appSettings><add key=\"WSAA_URL\" value=\"http://127.0.0.1:" + WsPort + "/wsaa\" /></appSettings></configuration>");

                // A ticket, as the program would get it, then three earlier class A vouchers.
                var tool0 = Process.Start(new ProcessStartInfo("mono", "CalveVanWSAA.exe -s 127.0.0.1," + SqlPort + " -u sa -p sa -srv wsfe -d RenraVex -v off")
                    { UseShellExecute = false, WorkingDirectory = RunDir, RedirectStandardError = true });
                string toolErr = tool0.StandardError.ReadToEnd();
                tool0.WaitForExit();
                Assert.True(tool0.ExitCode == 0, "CalveVanWSAA: " + toolErr);
                var servicio = new wsfev1.Service();
                var auth = new wsfev1.FEAuthRequest { Token = (string)Leer("SELECT Valor_Memo FROM xParametros WHERE IdParametro = 'RECE_TOKEN'"), Sign = (string)Leer("SELECT Valor_Memo FROM xParametros WHERE IdParametro = 'RECE_SIGN'"), Cuit = Cuit };
                string hoy = DateTime.Today.ToString("yyyyMMdd");
                for (int n = 1; n <= 3; n++)
                {
                    var det = new wsfev1.FECAEDetRequest { Concepto = 1, DocTipo = 80, DocNro = 30500010912, CbteDesde = n, CbteHasta = n, CbteFch = hoy,
                        ImpTotal = 121, ImpNeto = 100, ImpIVA = 21, MonId = "PES", MonCotiz = 1, Iva = new[] { new wsfev1.AlicIva { Id = 5, BaseImp = 100, Importe = 21 } } };
                    var r = servicio.FECAESolicitar(auth, new wsfev1.FECAERequest { FeCabReq = new wsfev1.FECAECabRequest { CantReg = 1, PtoVta = 2, CbteTipo = 1 }, FeDetReq = new[] { det } });
                    Assert.Equal("A", r.FeCabResp.Resultado);
                }

                Principal = Ejecutar(RunDir, Argumentos(), f => Convert.ToInt32(Leer("SELECT COUNT(*) FROM Cbtes WHERE Id_Estado_Cbte IN (16, 17, 18)")) == 0, 90000);
            }
            catch
            {
                Dispose();
                throw;
            }
        }

        public void Dispose()
        {
            try { if (ws != null && !ws.HasExited) ws.Kill(); } catch (InvalidOperationException) { }
            Script("stop.sh", "-p " + SqlPort);
            try { if (RunDir != null) Directory.Delete(RunDir, true); } catch (IOException) { }
        }

        public static string[] Argumentos()
        {
            return new[] { "-s", "127.0.0.1," + SqlPort, "-u", "sa", "-p", "sa", "-d", "RenraVex", "-n", "Empresa de Prueba", "-cuit", Cuit.ToString(), "-v", "off", "-c", "on" };
        }

        void Script(string name, string args)
        {
            var psi = new ProcessStartInfo("bash", "stubs/SqlServer/" + name + " " + args)
                { WorkingDirectory = Root, UseShellExecute = false, RedirectStandardError = true };
            using (var p = Process.Start(psi))
            {
                string err = p.StandardError.ReadToEnd();
                p.WaitForExit();
                if (p.ExitCode != 0)
                    throw new Exception(name + " failed: " + err);
            }
        }

        public static object Leer(string sql)
        {
            var b = new SqlConnectionStringBuilder { DataSource = "127.0.0.1," + SqlPort, InitialCatalog = "RenraVex", UserID = "sa", Password = "sa" };
            using (var c = new SqlConnection(b.ConnectionString))
            {
                c.Open();
                return new SqlCommand(sql, c).ExecuteScalar();
            }
        }

        public class Corrida
        {
            public int Codigo;
            public List<string> Mensajes = new List<string>();
            public string Estado;
        }

        /// <summary>
        /// Runs the program's entry point with a command line in a folder, on its own STA thread.
        /// A timer on that thread closes message boxes (keeping their text) and closes the main
        /// window once <paramref name="listo"/> holds or the time is up. The single-instance mutex
        /// of an earlier run is released first unless <paramref name="liberarInstancia"/> is false.
        /// </summary>
        public static Corrida Ejecutar(string dir, string[] args, Func<Form1, bool> listo, int maxMs, bool liberarInstancia = true)
        {
            var res = new Corrida();
            Exception error = null;
            Assembly programa = typeof(Form1).Assembly;
            var hilo = new Thread(() =>
            {
                try
                {
                    FieldInfo mutex = programa.GetType("RenraVex.Program").GetField("_m", BindingFlags.NonPublic | BindingFlags.Static);
                    if (liberarInstancia && mutex.GetValue(null) != null)
                    {
                        ((Mutex)mutex.GetValue(null)).Dispose();
                        mutex.SetValue(null, null);
                        // A second instance's Mutex.OpenExisting handle is never disposed; until it is
                        // finalized the name stays open and the next run would exit as a second instance.
                        GC.Collect();
                        GC.WaitForPendingFinalizers();
                    }
                    Sql.Cerrar();
                    Form1.timerAplicacion = new System.Windows.Forms.Timer();
                    Form1.flagCargandoCbtesPendientes = Form1.flagNumerando = Form1.flagAprobandoCbtes = Form1.flagProcesandoCbtes = 0;

                    var reloj = Stopwatch.StartNew();
                    bool cerrando = false;
                    var timer = new System.Windows.Forms.Timer { Interval = 200 };
                    timer.Tick += (s, e) =>
                    {
                        foreach (Form f in Application.OpenForms.Cast<Form>().ToList())
                            if (f.GetType().Name == "MessageBoxForm")
                            {
                                FieldInfo texto = f.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance);
                                res.Mensajes.Add(texto != null ? (string)texto.GetValue(f) : f.Text);
                                f.Close();
                            }
                        Form1 principal = Application.OpenForms.OfType<Form1>().FirstOrDefault();
                        if (principal != null && !cerrando && principal.Visible && (listo(principal) || reloj.ElapsedMilliseconds > maxMs))
                        {
                            cerrando = true;
                            res.Estado = principal.Controls.Find("lblEstado", true)[0].Text;
                            // Closed outside this handler, so the timer keeps ticking for the closing messages.
                            principal.BeginInvoke(new Action(principal.Close));
                        }
                    };
                    timer.Start();
                    Environment.CurrentDirectory = dir;
                    res.Codigo = (int)programa.EntryPoint.Invoke(null, new object[] { args });
                    timer.Stop();
                    Form1.timerAplicacion.Stop();
                }
                catch (Exception ex)
                {
                    error = ex;
                }
            });
            hilo.IsBackground = true;
            hilo.SetApartmentState(ApartmentState.STA);
            hilo.Start();
            if (!hilo.Join(maxMs + 30000))
                throw new TimeoutException("RenraVex did not finish: " + string.Join(" | ", res.Mensajes));
            if (error != null)
                throw new Exception("RenraVex failed", error);
            return res;
        }
    }

    [CollectionDefinition("RenraVex")]
    public class RenraVexCollection : ICollectionFixture<RenraVexFixture> { }
}
