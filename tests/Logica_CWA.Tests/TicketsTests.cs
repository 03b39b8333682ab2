using System;
using System.Data.SqlClient;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography.Pkcs;
using System.Text;
using System.Xml.Linq;
using Xunit;

// Mono on this machine can crash when test classes load assemblies on several threads at once.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Logica_CWA.Tests
{
    /// <summary>
    /// Starts the SQL Server stand-in with FentaTro's database (CapaDatos_COTWs/db/FentaTro.sql:
    /// ticket table and certificate configuration) on its own port, and the login web service
    /// stand-in (stubs/AgipLoginWS).
    /// </summary>
    public class LoginFixture : IDisposable
    {
        /// <summary>
        /// Fixed ports: both must be free on the machine, and they are passed to the start and stop
        /// scripts, the login process and Url.
        /// </summary>
        public const int SqlPort = 14352;
        public const int LoginPort = 18091;
        public readonly string Root;
        Process login;

        public LoginFixture()
        {
            string dir = Path.GetFullPath(AppDomain.CurrentDomain.BaseDirectory);
            // If no folder up to the root holds Clarion.sln, GetDirectoryName returns null and
            // Path.Combine then throws.
            while (!File.Exists(Path.Combine(dir, "Clarion.sln")))
                dir = Path.GetDirectoryName(dir);
            Root = dir;
            Script("start.sh", "-p " + SqlPort + " CapaDatos_COTWs/db/FentaTro.sql");
            // Searches every build output folder and takes the most recently written
            // AgipLoginWS.exe; First throws when none exists.
            string exe = Directory.GetFiles(Path.Combine(Root, "stubs/AgipLoginWS/bin"), "AgipLoginWS.exe", SearchOption.AllDirectories)
                .OrderByDescending(File.GetLastWriteTimeUtc).First();
            login = Process.Start(new ProcessStartInfo("mono", "\"" + exe + "\" " + LoginPort + " arba_remito_elec") { UseShellExecute = false, RedirectStandardOutput = true });
            // Blocks until the stub prints its first line, so no test calls the service before it
            // is ready; standard output is not read after this.
            login.StandardOutput.ReadLine(); // "listening"
        }

        public string Url { get { return "http://127.0.0.1:" + LoginPort + "/claveciudad/webservice/LoginWS?wsdl"; } }

        public void Dispose()
        {
            // Any error from Kill, for example because the process already exited, is ignored so
            // the database is still stopped.
            try { login.Kill(); } catch { }
            Script("stop.sh", "-p " + SqlPort);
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
                // Standard error is read to the end before waiting, so a full pipe cannot stall
                // the script. A nonzero exit code becomes an exception carrying that text.
                string err = p.StandardError.ReadToEnd();
                p.WaitForExit();
                if (p.ExitCode != 0)
                    throw new Exception(name + " failed: " + err);
            }
        }

        /// <summary>
        /// Each call opens its own connection. ExecuteScalar returns the first column of the first
        /// row, or null when the statement returns no rows, as a DELETE does.
        /// </summary>
        public static object Leer(string sql)
        {
            using (var c = new SqlConnection(System.Configuration.ConfigurationManager.ConnectionStrings["strSQL"].ConnectionString))
            {
                c.Open();
                return new SqlCommand(sql, c).ExecuteScalar();
            }
        }
    }

    public class TicketsTests : IClassFixture<LoginFixture>
    {
        readonly LoginFixture fx;

        public TicketsTests(LoginFixture fixture)
        {
            fx = fixture;
        }

        [Fact]
        public void Pedido_firmado_con_el_certificado_configurado()
        {
            var conf = new Logica_CWA.Configuracion_Certificado().TraerConfiguracion();
            var certificados = new Logica_CWA.CertificadosX509();
            // A fixed time makes the request's window checkable: the asserts below expect it to
            // run from ten minutes before to ten minutes after.
            DateTime ahora = new DateTime(2026, 5, 4, 10, 30, 0);

            string pedido = new Logica_CWA.Tickets().GenerarPedidoTA(7, "arba_remito_elec", ahora);
            byte[] cms = certificados.FirmarCMS(Encoding.UTF8.GetBytes(pedido), certificados.CargarCertificado(conf));

            var firmado = new SignedCms();
            firmado.Decode(cms);
            // Passing true verifies only the signature, not the certificate chain. The signer's
            // subject and the signed XML content are then read back.
            firmado.CheckSignature(true);
            Assert.Contains("CUIT 30712345671", firmado.SignerInfos[0].Certificate.Subject);
            XElement r = XDocument.Parse(Encoding.UTF8.GetString(firmado.ContentInfo.Content)).Root;
            Assert.Equal("loginTicketRequest", r.Name.LocalName);
            Assert.Equal("7", (string)r.Element("header").Element("uniqueId"));
            Assert.Equal(ahora.AddMinutes(-10), DateTime.Parse((string)r.Element("header").Element("generationTime"), CultureInfo.InvariantCulture));
            Assert.Equal(ahora.AddMinutes(10), DateTime.Parse((string)r.Element("header").Element("expirationTime"), CultureInfo.InvariantCulture));
            Assert.Equal("arba_remito_elec", (string)r.Element("service"));
        }

        [Fact]
        public void El_servicio_pide_y_guarda_un_ticket_solo_si_no_hay_uno_activo()
        {
            // Emptying the table first means the count below comes only from this test's two
            // calls.
            LoginFixture.Leer("DELETE FROM AR_AGIP_WS_Tickets_Acceso");
            // The service class and its non-public pedirTicketAcceso are reached by reflection;
            // CreateInstance with true also accepts a non-public constructor.
            Type servicio = Assembly.Load("SelleRel_Servicio").GetType("SelleRel_Servicio.Servicio_SelleRelPedirTA");
            object s = Activator.CreateInstance(servicio, true);
            MethodInfo pedir = servicio.GetMethod("pedirTicketAcceso", BindingFlags.Instance | BindingFlags.NonPublic);

            pedir.Invoke(s, null);
            // The second call must find the ticket stored by the first and skip the request,
            // leaving exactly one row.
            pedir.Invoke(s, null);

            Assert.Equal(1L, Convert.ToInt64(LoginFixture.Leer("SELECT COUNT(*) FROM AR_AGIP_WS_Tickets_Acceso")));
            var ticket = new Logica_CWA.Tickets_Acceso().TraerTicketActivo();
            // Request number 1 follows from the emptied table: the next number is MAX + 1 with a
            // missing maximum taken as 0.
            Assert.Equal(1u, ticket.Id_Ticket_Peticion);
            Assert.NotEqual(0u, ticket.Id_Ticket_Respuesta);
            Assert.Equal(30712345671L, ticket.Cuit);
            Assert.Equal('H', ticket.TipoAprobacion);
            Assert.Equal(Environment.MachineName, ticket.PC_Peticion);
            // The stored ticket must expire more than 11 hours from now.
            Assert.True(ticket.Fecha_Expiracion > DateTime.Now.AddHours(11));
            // The token is the stand-in's, naming the service and the certificate's subject.
            string token = Encoding.UTF8.GetString(Convert.FromBase64String(ticket.Token));
            Assert.Contains("arba_remito_elec", token);
            Assert.Contains("CUIT 30712345671", token);
            Assert.NotEqual("", ticket.Sign);
        }

        [Fact]
        public void Proximo_numero_de_peticion()
        {
            var tickets = new Logica_CWA.Tickets_Acceso();
            uint n = tickets.DevolverProxNroPeticion();
            // The expected value is recomputed from the table, for example 1 on an empty table and
            // 6 when the highest stored number is 5.
            Assert.Equal(Convert.ToInt64(LoginFixture.Leer("SELECT COALESCE(MAX(Id_Ticket_Peticion), 0) + 1 FROM AR_AGIP_WS_Tickets_Acceso")), n);

            // The expired ticket is numbered n + 4, leaving a gap, so getting n + 5 shows the next
            // number follows the maximum, not a count of rows.
            tickets.Agregar(new Entidades_CWA.Tickets_Acceso
            {
                Id_Ticket_Peticion = n + 4, Id_Ticket_Respuesta = 99, Fecha_Generacion = DateTime.Now.AddDays(-2),
                Fecha_Expiracion = DateTime.Now.AddDays(-1), Sign = "S", Token = "T", TipoAprobacion = 'H', Cuit = 30712345671,
            });

            Assert.Equal(n + 5, tickets.DevolverProxNroPeticion());
        }

        [Fact]
        public void El_rechazo_del_servicio_de_login_llega_como_error()
        {
            // A service id the stub does not know, sent to the fixture's login stub.
            var cert = new Entidades_CWA.CertificadosX509 { IdServicioNegocio = "servicio_inexistente", UrlWsaaWsdl = fx.Url };

            // Assert.Throws requires the exception type to be exactly Exception. Its message must
            // carry both the service's fault code and the rejected service id.
            var ex = Assert.Throws<Exception>(() => new Logica_CWA.Tickets().Gestionar_TA(cert, 50));

            Assert.Contains("wsn.unavailable", ex.Message);
            Assert.Contains("servicio_inexistente", ex.Message);
        }
    }
}
