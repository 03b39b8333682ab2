using System;
using System.Data;
using System.Data.SqlClient;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Threading.Tasks;
using Xunit;

// Mono on this machine can crash when test classes load assemblies on several threads at once.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace SqlServerStandIn.Tests
{
    /// <summary>
    /// Starts the SQL Server stand-in (stubs/SqlServer/start.sh) with the test database
    /// db/StandInPrueba.sql on its own port, and stops it after the tests.
    /// </summary>
    public class StandInFixture : IDisposable
    {
        /// <summary>
        /// Both scripts and the connection string use this port, so changing it here moves the
        /// instance and every connection together.
        /// </summary>
        public const int Port = 14333;
        public const string Catalog = "StandInPrueba";
        public readonly string Root;

        public StandInFixture()
        {
            // Walks up from the test output folder until a folder holds Clarion.sln; if none does,
            // GetDirectoryName returns null at the root and Path.Combine throws.
            string dir = Path.GetFullPath(AppDomain.CurrentDomain.BaseDirectory);
            while (!File.Exists(Path.Combine(dir, "Clarion.sln")))
                dir = Path.GetDirectoryName(dir);
            Root = dir;
            // Both script paths are relative to Root because Script sets it as the working
            // directory, e.g. "-p 14333 tests/SqlServerStandIn.Tests/db/StandInPrueba.sql".
            Script("start.sh", "-p " + Port + " tests/SqlServerStandIn.Tests/db/" + Catalog + ".sql");
        }

        public void Dispose()
        {
            // Stops the instance by the same port it was started on.
            Script("stop.sh", "-p " + Port);
        }

        void Script(string name, string args)
        {
            // The arguments are joined into one command line without quoting, so paths with spaces
            // would split.
            var psi = new ProcessStartInfo("bash", "stubs/SqlServer/" + name + " " + args)
            {
                WorkingDirectory = Root,
                UseShellExecute = false,
                RedirectStandardError = true,
            };
            using (var p = Process.Start(psi))
            {
                // Standard error is read to the end before WaitForExit, so a full pipe cannot
                // leave the script blocked while the test waits on it.
                string err = p.StandardError.ReadToEnd();
                p.WaitForExit();
                // A non-zero exit throws with the script's error text, which fails the fixture and
                // every test in the class.
                if (p.ExitCode != 0)
                    throw new Exception(name + " failed: " + err);
            }
        }

        // The connection string RenraVex's Main builds from -s -d -u -p.
        public static string RenraVexConexion()
        {
            var b = new SqlConnectionStringBuilder();
            b.DataSource = "127.0.0.1," + Port;
            b.InitialCatalog = Catalog;
            b.UserID = "sa";
            b.Password = "prueba";
            return b.ConnectionString;
        }

        /// <summary>
        /// Opens its own connection and returns the first column of the first row, so table
        /// contents are checked without going through RenraVex.
        /// </summary>
        public static object Leer(string sql)
        {
            using (var c = new SqlConnection(RenraVexConexion()))
            {
                c.Open();
                return new SqlCommand(sql, c).ExecuteScalar();
            }
        }
    }

    public class StandInTests : IClassFixture<StandInFixture>
    {
        /// <summary>
        /// Program is looked up by name in RenraVex's assembly, and every later access to its
        /// fields and the ticket method goes through reflection on this type.
        /// </summary>
        static readonly Type RenraVexProgram = typeof(RenraVex.Sql).Assembly.GetType("RenraVex.Program");

        public StandInTests(StandInFixture fixture)
        {
            RenraVexProgram.GetField("StrConexion").SetValue(null, StandInFixture.RenraVexConexion());
        }

        // RenraVex's Sql shows a MessageBox on any error, which would wait forever: fail instead.
        static void SinEsperar(Action a)
        {
            // The action runs on a pool thread; if it has not finished after 60 seconds the
            // assertion fails, while the task itself keeps running.
            var t = Task.Run(a);
            Assert.True(t.Wait(TimeSpan.FromSeconds(60)), "RenraVex.Sql did not return (an error MessageBox?)");
        }

        [Fact]
        public void RenraVex_ticket_lee_los_parametros_con_ISNULL()
        {
            SinEsperar(() =>
            {
                Assert.True(RenraVex.Sql.Conectar());
                Assert.Equal(0, RenraVexProgram.GetMethod("ticket").Invoke(null, null));
                RenraVex.Sql.Cerrar();
            });
            // These are the values ticket left in Program's static fields during the run above.
            Assert.Equal(17, RenraVexProgram.GetField("estado_proc_rece").GetValue(null));
            Assert.Equal(0, RenraVexProgram.GetField("pdf").GetValue(null));
            Assert.Equal(".", RenraVexProgram.GetField("carpeta").GetValue(null));
            Assert.Equal("TOKEN-1", RenraVexProgram.GetField("token").GetValue(null));
            Assert.Equal(new DateTime(2099, 1, 2), RenraVexProgram.GetField("expiration").GetValue(null));
        }

        [Fact]
        public void RenraVex_Cbtes_TraerTodos_lista_los_anulados_de_los_ultimos_10_dias()
        {
            // Exactly one row is expected, and Fecha comes back as a dd/MM/yy string two days
            // before today, so the seed data must be dated relative to today.
            DataTable t = new RenraVex.Cbtes().TraerTodos(3);

            Assert.Equal(1, t.Rows.Count);
            Assert.Equal(1, t.Rows[0]["Trans"]);
            Assert.Equal(DateTime.Today.AddDays(-2).ToString("dd/MM/yy"), t.Rows[0]["Fecha"]);
            Assert.Equal("RECHAZADO", t.Rows[0]["Motivo_Anulacion"]);
        }

        [Fact]
        public void RenraVex_Cbtes_TraerCbte_da_los_valores_de_ISNULL_a_las_columnas_nulas()
        {
            RenraVex.Entidad_Cbtes c = new RenraVex.Cbtes().TraerCbte(10);

            // Besides the id, these are the fallback values the test name ties to ISNULL: 0, "1"
            // and 1900-01-01.
            Assert.Equal(10, c.Id_Trans);
            Assert.Equal(0, c.Id_Estado_Cbte);
            Assert.Equal(0, c.Comprobante_Nro);
            Assert.Equal("1", c.Id_Tributario);
            Assert.Equal(new DateTime(1900, 1, 1), c.Fecha);
        }

        [Fact]
        public void RenraVex_ModificarEstado_pone_el_estado_de_la_funcion_escalar()
        {
            new RenraVex.Cbtes().ModificarEstado_CbteEnviado(30);

            // Reading row 30 back after the update must give state 18.
            Assert.Equal(18, new RenraVex.Cbtes().TraerCbte(30).Id_Estado_Cbte);
        }

        [Fact]
        public void RenraVex_UPDATE_FROM_cambia_solo_la_cuenta_corriente_del_alias()
        {
            // The statement Form1.Aprobar runs after an approval (Form1.cs, "Actualziar Descripcion").
            string Codigo = "40";
            SinEsperar(() =>
            {
                Assert.True(RenraVex.Sql.Conectar());
                // Worked example: Id_Sucursal 3 gives 10003, char(5) "10003", SUBSTRING from 2 for
                // 4 gives "0003"; Comprobante_Nro 123 gives 100000123, then "00000123".
                RenraVex.Sql.Exec("UPDATE Clientes_CtaCte SET Descripcion = T.Descrip_Corta +' '+ T.Letra + ' ' +  SUBSTRING(CONVERT(char(5),c.Id_Sucursal + 10000),2,4) +'-'+   SUBSTRING(CONVERT(char(9),c.Comprobante_Nro + 100000000),2,8)  from cbtes c , cbtes_tipos t,clientes_ctacte a  where c.Id_Tipo_Cbte = t.Id_Tipo_Cbte AND a.id_trans = c.id_trans AND a.Id_Trans = " + Codigo);
                RenraVex.Sql.Cerrar();
            });

            Assert.Equal("FACTURA A 0003-00000123", StandInFixture.Leer("SELECT Descripcion FROM Clientes_CtaCte WHERE Id_Trans = 40"));
            // Row 41 must keep its text, showing the join limited by a.Id_Trans changed only the
            // aliased row.
            Assert.Equal("PENDIENTE", StandInFixture.Leer("SELECT Descripcion FROM Clientes_CtaCte WHERE Id_Trans = 41"));
        }

        [Fact]
        public void COT_un_error_de_la_sentencia_llega_como_SqlException()
        {
            // No note 999: the insert breaks the foreign key and the data layer sees a SqlException.
            var ex = Assert.Throws<Exception>(() => new CapaDatos_COTWs.Cbtes_Procesos().Agregar(new CapaEntidades_COTWs.Cbtes { Id_Trans = 999 }));

            Assert.StartsWith("EXCEPCION SQL:", ex.Message);
        }
    }
}
