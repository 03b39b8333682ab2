using System;
using System.Data.SqlClient;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Threading;
using Xunit;

// Mono on this machine can crash when test classes load assemblies on several threads at once.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace CapaLogica_COTWs.Tests
{
    /// <summary>
    /// Starts the SQL Server stand-in with FentaTro's databases (CapaDatos_COTWs/db) on its own
    /// port and the transport-code web service stand-in (stubs/CotWS); the COT files go to a
    /// temporary folder.
    /// </summary>
    public class CotFixture : IDisposable
    {
        public const int SqlPort = 14351;
        public const int CotPort = 18090;
        public readonly string Root;
        public readonly string Carpeta;
        Process cotWs;

        public CotFixture()
        {
            string dir = Path.GetFullPath(AppDomain.CurrentDomain.BaseDirectory);
            // Walks up from the test binaries' folder to the one holding Clarion.sln, which is
            // where the scripts' relative paths and the CotWS search below start from.
            while (!File.Exists(Path.Combine(dir, "Clarion.sln")))
                dir = Path.GetDirectoryName(dir);
            Root = dir;
            // Script throws if start.sh exits non-zero, so the fixture fails instead of letting
            // the tests run with no database.
            Script("start.sh", "-p " + SqlPort + " CapaDatos_COTWs/db/FentaTro.sql CapaDatos_COTWs/db/FentaTroMaster.sql");

            // Without MONO_IOMAP the data layer's backslash paths are plain names: all of them
            // stay inside this folder's parent.
            Carpeta = Path.Combine(Path.GetTempPath(), "cot-tests-" + Guid.NewGuid().ToString("N"), "remitos");
            // Points the layer's output-folder parameter at the temporary folder, so the COT files
            // and saved answers land there.
            Ejecutar("UPDATE xParametros SET Valor_Memo = @v WHERE IdParametro = 'REMITO_UBICA_PDF'", Carpeta);

            // Takes the most recently written CotWS.exe from any build configuration under bin;
            // First throws if none has been built.
            string exe = Directory.GetFiles(Path.Combine(Root, "stubs/CotWS/bin"), "CotWS.exe", SearchOption.AllDirectories)
                .OrderByDescending(File.GetLastWriteTimeUtc).First();
            cotWs = Process.Start(new ProcessStartInfo("mono", "\"" + exe + "\" " + CotPort) { UseShellExecute = false, RedirectStandardOutput = true });
            // Reading the first output line blocks until the service reports it is listening, so
            // no test sends before the port is open.
            cotWs.StandardOutput.ReadLine(); // "listening"
        }

        public string Url { get { return "http://127.0.0.1:" + CotPort + "/presentarRemitos.do"; } }

        public void Dispose()
        {
            // Errors from Kill are swallowed so that stop.sh and the cleanup still run. The folder
            // removed is Carpeta's parent, the unique cot-tests folder, so everything the tests
            // wrote goes with it.
            try { cotWs.Kill(); } catch { }
            Script("stop.sh", "-p " + SqlPort);
            try { Directory.Delete(Path.GetDirectoryName(Carpeta), true); } catch { }
        }

        void Script(string name, string args)
        {
            var psi = new ProcessStartInfo("bash", "stubs/SqlServer/" + name + " " + args)
            {
                WorkingDirectory = Root,
                UseShellExecute = false,
                RedirectStandardError = true,
            };
            using (var p = Process.Start(psi))
            {
                // Standard error is read to the end before WaitForExit, so a script that writes a
                // lot to it cannot stall on a full pipe.
                string err = p.StandardError.ReadToEnd();
                p.WaitForExit();
                if (p.ExitCode != 0)
                    throw new Exception(name + " failed: " + err);
            }
        }

        public static string Conexion
        {
            get { return System.Configuration.ConfigurationManager.ConnectionStrings["strSQL"].ConnectionString; }
        }

        public static object Leer(string sql, int id)
        {
            using (var c = new SqlConnection(Conexion))
            {
                c.Open();
                var cmd = new SqlCommand(sql, c);
                cmd.Parameters.AddWithValue("@id", id);
                return cmd.ExecuteScalar();
            }
        }

        public static void Ejecutar(string sql, object v)
        {
            using (var c = new SqlConnection(Conexion))
            {
                c.Open();
                var cmd = new SqlCommand(sql, c);
                cmd.Parameters.AddWithValue("@v", v);
                cmd.ExecuteNonQuery();
            }
        }
    }

    public class CotTests : IClassFixture<CotFixture>
    {
        readonly CotFixture fx;

        public CotTests(CotFixture fixture)
        {
            fx = fixture;
        }

        /// <summary>
        /// Only the keys and the date are set here. The customer, items and record-02 date in the
        /// file come from the database, as the expected lines show.
        /// </summary>
        static CapaEntidades_COTWs.Cbtes Remito101()
        {
            return new CapaEntidades_COTWs.Cbtes { Id_Trans = 101, Fecha = new DateTime(2026, 3, 5), Sucursal_Nro = 1, Comprobante_Nro = 12 };
        }

        CapaEntidades_COTWs.WebServiceCOT Arba(string usuario)
        {
            return new CapaEntidades_COTWs.WebServiceCOT { URL = fx.Url, TipoValidacion = "ARBA", User = usuario, Password = "clave" };
        }

        [Fact]
        public void Archivo_COT_de_un_remito_con_dos_items()
        {
            var empresa = new CapaLogica_COTWs.Empresas().ObtenerDatosEmpresa(1);

            string ruta = new CapaLogica_COTWs.ArchivoCOT().generarArchivoCOT(Remito101(), empresa);

            // The file name carries today's date, while record 02 carries the note's date as
            // stored in Cbtes, so both values are computed rather than fixed.
            string hoy = DateTime.Today.ToString("yyyyMMdd", CultureInfo.InvariantCulture);
            // Under Mono the backslashes are plain characters, so this is one file name inside
            // Carpeta. Its parts are Fecha's year-month, branch 1 as 00001, TB_, the company CUIT,
            // Id_Trans 101 as 00101, today, and Comprobante_Nro 12 as 000012.
            Assert.Equal(fx.Carpeta + "\\2026-03\\00001\\TB_30712345671_00101_" + hoy + "_000012.txt", ruta);
            string fecha = ((DateTime)CotFixture.Leer("SELECT Fecha FROM Cbtes WHERE Id_Trans = @id", 101)).ToString("yyyyMMdd", CultureInfo.InvariantCulture);
            // Record 02 carries branch 1 and number 12 as 0001 and 00000012 inside the note's
            // unique number. Each 03 line is one item: its sequence, code, description, unit and a
            // quantity with two decimals.
            Assert.Equal(new[]
            {
                "01|30712345671",
                "02|" + fecha + "|91R000100000012|30712345671|FERRETERIA INDUSTRIAL DEMO SA|AV. RIVADAVIA 1234|1406|30500010912|DISTRIBUIDORA DEL SUR SA|RUTA 8 KM 50, PILAR|MARIA GOMEZ",
                "03|1|P-100|CAJA DE TORNILLOS 1/4|UN|10.00",
                "03|2|P-200|ROLLO DE ALAMBRE 50M|KG|2.50",
                "04|0000000001",
            }, File.ReadAllLines(ruta));
        }

        [Fact]
        public void Envio_aprobado_da_el_COT_y_deja_la_respuesta_junto_al_archivo()
        {
            var empresa = new CapaLogica_COTWs.Empresas().ObtenerDatosEmpresa(1);
            string ruta = new CapaLogica_COTWs.ArchivoCOT().generarArchivoCOT(Remito101(), empresa);

            var r = new CapaLogica_COTWs.WebServiceCOT().EnviarRemitoAAprobar(Arba("30712345671"), ruta);

            Assert.True(r.Flag_AprobacionExitosa);
            Assert.Equal(30712345671L, r.CuitEmpresa);
            // Both paths have their backslashes turned into slashes and are cut to their last
            // part, so only the file names are compared.
            Assert.Equal(Path.GetFileName(ruta.Replace('\\', '/')), r.NombreArchivo.Replace('\\', '/').Split('/').Last());
            Assert.Equal("91R000100000012", r.Remito_NumeroUnico);
            Assert.Equal("SI", r.Remito_Procesado);
            Assert.Matches("^[0-9]{16}$", r.Remito_COT);
            // The service's answer is saved beside the text file, with .xml in place of .txt, and
            // must contain the returned COT.
            Assert.Contains("<cot>" + r.Remito_COT + "</cot>", File.ReadAllText(ruta.Replace(".txt", ".xml")));
        }

        [Fact]
        public void Envio_rechazado_TBError_y_remito_mal_cargado()
        {
            var empresa = new CapaLogica_COTWs.Empresas().ObtenerDatosEmpresa(1);
            var ws = new CapaLogica_COTWs.WebServiceCOT();
            string ruta = new CapaLogica_COTWs.ArchivoCOT().generarArchivoCOT(Remito101(), empresa);

            // The whole submission refused: TBError.
            var r = ws.EnviarRemitoAAprobar(Arba("20123456786"), ruta);
            Assert.False(r.Flag_AprobacionExitosa);
            Assert.Equal("ERROR_AUTENTICACION", r.Error_TipoError);
            // A TBError answer is expected to fill the error type, its numeric code (20 here) and
            // a message naming the refused user.
            Assert.Equal(20, r.Error_CodigoError);
            Assert.Contains("20123456786", r.Error_MensajeError);

            // The note refused: its errors joined in one message.
            string ruta102 = new CapaLogica_COTWs.ArchivoCOT().generarArchivoCOT(
                new CapaEntidades_COTWs.Cbtes { Id_Trans = 102, Fecha = new DateTime(2026, 3, 5), Sucursal_Nro = 5, Comprobante_Nro = 13 }, empresa);
            r = ws.EnviarRemitoAAprobar(Arba("30712345671"), ruta102);
            Assert.False(r.Flag_AprobacionExitosa);
            Assert.Equal("REMITO_MAL_CARGADO", r.Error_TipoError);
            // The refusal is expected under code 666, with the service's own code 113 inside the
            // message. Each error is written as 'CODIGO ERROR: n. Descrip: text. ', which ends in
            // '.. ' here because the description already ends in a period.
            Assert.Equal(666, r.Error_CodigoError);
            Assert.Equal("CODIGO ERROR: 113. Descrip: Item 1: la cantidad debe ser mayor que cero (0.00).. ", r.Error_MensajeError);
            // A refused note gets no COT.
            Assert.Null(r.Remito_COT);
        }

        [Fact]
        public void Estados_del_remito_en_la_base()
        {
            var bl = new CapaLogica_COTWs.Cbtes();

            // Pending delivery notes only (not the invoice 103), each moved to "in process".
            var pendientes = bl.TraerTodosRemitosPendientesAprobacion();
            Assert.Equal(new[] { 101, 102 }, pendientes.Select(c => c.Id_Trans));
            Assert.Equal("REMITO R 0001-00000012", pendientes[0].Cbte_Descrip);
            Assert.Equal(5, pendientes[1].Sucursal_Nro);
            // Reading moves each returned note from state 20 to 21, so the second call below finds
            // none; invoice 103 keeps 20.
            Assert.Equal(21, CotFixture.Leer("SELECT Id_Estado_Cbte FROM Cbtes WHERE Id_Trans = @id", 101));
            Assert.Equal(20, CotFixture.Leer("SELECT Id_Estado_Cbte FROM Cbtes WHERE Id_Trans = @id", 103));
            Assert.Empty(bl.TraerTodosRemitosPendientesAprobacion());

            // Approval stores the COT in Nro_Auto_Trib and sets state 1, and Agregar adds a
            // pending 'P' row of type 'I'. Annulment sets state 3 and saves the observation.
            pendientes[0].Nro_Auto_Trib = "1234567890123456";
            bl.ActualizarRemitoAprobado(pendientes[0]);
            new CapaLogica_COTWs.Cbtes_Procesos().Agregar(pendientes[0]);
            pendientes[1].Observacion = "ANULADO POR ARBA. Cod. Tipo de Error: X";
            bl.ActualizarRemitoAnulado(pendientes[1]);

            Assert.Equal(1, CotFixture.Leer("SELECT Id_Estado_Cbte FROM Cbtes WHERE Id_Trans = @id", 101));
            Assert.Equal("1234567890123456", CotFixture.Leer("SELECT Nro_Auto_Trib FROM Cbtes WHERE Id_Trans = @id", 101));
            Assert.Equal("P", CotFixture.Leer("SELECT Estado FROM Cbtes_Procesos WHERE Id_Trans = @id AND Tipo = 'I'", 101));
            Assert.Equal(3, CotFixture.Leer("SELECT Id_Estado_Cbte FROM Cbtes WHERE Id_Trans = @id", 102));
            Assert.Equal("ANULADO POR ARBA. Cod. Tipo de Error: X", CotFixture.Leer("SELECT Observacion FROM Cbtes WHERE Id_Trans = @id", 102));
        }

        [Fact]
        public void Remito_que_no_se_puede_leer_no_saca_de_pendiente_a_los_anteriores()
        {
            // 104 reads fine; 105 is at a branch without a number, so reading it fails.
            CotFixture.Ejecutar("INSERT INTO Empresas_Suc VALUES (3, @v)", DBNull.Value);
            CotFixture.Ejecutar("INSERT INTO Cbtes VALUES (104, GETDATE(), 'REM', 1, 14, 1, @v, NULL, 'VTA', NULL, NULL, 20)", "RUTA 8");
            CotFixture.Ejecutar("INSERT INTO Cbtes VALUES (105, GETDATE(), 'REM', 3, 15, 1, @v, NULL, 'VTA', NULL, NULL, 20)", "RUTA 8");
            try
            {
                // Reading all pending notes must fail as a whole. Note 104, which reads fine, is
                // then checked to confirm the failure left it pending at 20.
                Assert.ThrowsAny<Exception>(() => new CapaLogica_COTWs.Cbtes().TraerTodosRemitosPendientesAprobacion());
                Assert.Equal(20, CotFixture.Leer("SELECT Id_Estado_Cbte FROM Cbtes WHERE Id_Trans = @id", 104));
            }
            finally
            {
                // Each delete also matches the values inserted above, so it removes only this
                // test's rows. '@v = 1' is there because Ejecutar always binds @v.
                CotFixture.Ejecutar("DELETE FROM Cbtes WHERE Id_Trans IN (104, 105) AND Dir_Entrega = @v", "RUTA 8");
                CotFixture.Ejecutar("DELETE FROM Empresas_Suc WHERE Id_Sucursal = 3 AND Sucursal_Nro IS NULL AND @v = 1", 1);
            }
        }

        [Fact]
        public void Ticket_AGIP_vencido_o_faltante_y_activo()
        {
            var bl = new CapaLogica_COTWs.AR_AGIP_WS_Tickets_Acceso();

            // No ticket at all, then only an expired one: the empty ticket FentaTro reads as "none".
            Assert.Equal(0u, bl.TraerTicketActivo().Id_Ticket_Respuesta);
            // This ticket expired a day ago (GETDATE() - 1), so it must still read as none. The
            // inserted rows are never deleted.
            CotFixture.Ejecutar("INSERT INTO AR_AGIP_WS_Tickets_Acceso (Id_Ticket_Peticion, Id_Ticket_Respuesta, Fecha_Generacion, Fecha_Expiracion, Sign, Token, TipoAprobacion, Cuit) "
                + "VALUES (1, 1, GETDATE() - 2, GETDATE() - 1, @v, 'TOKEN-VIEJO', 'H', 30712345671)", "SIGN-VIEJO");
            Assert.Equal(0u, bl.TraerTicketActivo().Id_Ticket_Respuesta);

            CotFixture.Ejecutar("INSERT INTO AR_AGIP_WS_Tickets_Acceso (Id_Ticket_Peticion, Id_Ticket_Respuesta, Fecha_Generacion, Fecha_Expiracion, Sign, Token, TipoAprobacion, Cuit) "
                + "VALUES (2, 2, GETDATE(), GETDATE() + 1, @v, 'TOKEN-NUEVO', 'H', 30712345671)", "SIGN-NUEVO");
            // A ticket expiring tomorrow is returned with its sign and token, and its 'H' approval
            // type is read as a char.
            var t = bl.TraerTicketActivo();
            Assert.Equal(2u, t.Id_Ticket_Respuesta);
            Assert.Equal("SIGN-NUEVO", t.Sign);
            Assert.Equal("TOKEN-NUEVO", t.Token);
            Assert.Equal('H', t.TipoAprobacion);
        }
    }
}
