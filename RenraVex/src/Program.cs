/*
 * Parses the command-line options into static fields, builds a SQL Server connection string from
 * them, runs the main form and returns return_error as the process exit code. A named mutex lets
 * only one process run at a time, and a second process exits at once with 0. ticket() reads
 * parameter rows and fills token, sign and expiration from them. When the stored expiration has
 * passed, it runs an external tool once to renew them. Entrecomillar quotes each value passed to
 * that tool, so a space or quote inside a value cannot split or shift its arguments.
 */
using System;
using System.Data.SqlClient;
using System.Windows.Forms;
using System.Diagnostics;
using System.Text.RegularExpressions;
using System.Threading;

namespace RenraVex
{
    static class Program
    {
        public static string server;
        public static string usuario;
        public static string clave;
        public static string database;
        public static string empresa = "";
        public static bool blnVerboseMode;
        public static bool FlagApruebaFacturasCreditoElectronicasMiPyMEs;
        public static string StrConexion;
        /// <summary>
        /// This is the process exit code. It stays 0 unless ticket() sets it to -3, while parse
        /// errors in Main return their own codes directly.
        /// </summary>
        public static int return_error;
        /// <summary>
        /// ticket() fills this and sign from the RECE_TOKEN and RECE_SIGN rows, and the query turns
        /// a null memo into an empty string.
        /// </summary>
        public static string token;
        public static string sign;
        public static DateTime expiration;
        public static long cuit;
        public static int errorcode;
        public static string error;
        public static int pdf;
        public static string carpeta;
        public static int estado_proc_rece;
        //la sentencia [STAThread] precisa que el subproceso utilice el 
        //modelo de apartamentos de objetos COM.
        //Si no aplica esta sentencia, el subproceso funcionará en MTA
        //(Asignación de subprocesos múltiples).
        private static Mutex _m;
        /// <summary>
        /// Returns false when a mutex with this name already exists. Any exception from
        /// OpenExisting, not only a missing mutex, is taken to mean that no other instance is
        /// running.
        /// </summary>
        private static bool IsSingleInstance()
        {
            try
            {
                Mutex.OpenExisting("RenraVex");
                //si no saltó excepción, la aplicación ya está corriendo
                return false;
            }
            catch
            {
                // The mutex is created already owned and kept in the static field _m, so it stays
                // referenced for the whole process and the name stays taken while this instance
                // runs.
                _m = new Mutex(true, "RenraVex");
                //no hay otra instancia
                return true;
            }
        }
        [STAThread]
        static int Main(string[]args)
        {
            // A second instance ends with exit code 0 before it reads any argument or shows any
            // message.
            if(!IsSingleInstance()){ return 0;}
            return_error = 0;
            // Running with no arguments shows the usage text and fails with -1.
            if(args.Length==0)
            {
                ExplicarUso();
                return -1; // error
            }
            // Each option that takes a value consumes the next argument and moves i past it.
            // Option names match without regard to case, and a repeated option overwrites the
            // earlier value.
            for(int i=0; i<=args.Length -1; i++)
            {
                string arg = args[i];
                if(String.Compare(arg, "-s", true)==0) {
                    // args.Length < i + 2 means no argument follows this option. For args {"-s"},
                    // i is 0 and 1 < 2, so it fails with -1.
                    if(args.Length < i + 2)
                    {
                        MessageBox.Show("Error: no se especificó el server");
                        return -1; // error
                    }
                    server = args[i + 1];
                    i++;
                }
                else if(String.Compare(arg, "-u", true)==0) {
                    if(args.Length < i + 2)
                    {
                        MessageBox.Show("Error: no se especificó el usuario");
                        return -1; // error
                    }
                    usuario = args[i + 1];
                    i++;
                }
                else if(String.Compare(arg, "-cuit", true)==0) {
                    if(args.Length < i + 2)
                    {
                        MessageBox.Show("Error: no se especificó el cuit");
                        return -1; // error
                    }
                    // Text that is not a number, or a zero value, is rejected here with a message.
                    if(!long.TryParse(args[i + 1], out cuit) || cuit==0)
                    {
                        MessageBox.Show("Error: cuit inválido.");
                        return -1;
                    }
                    i++;
                }
                else if(String.Compare(arg, "-d", true)==0) {
                    if(args.Length < i + 2)
                    {
                        MessageBox.Show("Error: no se especificó la base de datos");
                        return -1; // error
                    }
                    database = args[i + 1];
                    i++;
                }
                else if(String.Compare(arg, "-p", true)==0) {
                    if(args.Length < i + 2)
                    {
                        MessageBox.Show("Error: no se especificó la clave");
                        return -1; // error
                    }
                    clave = args[i + 1];
                    i++;
                }
                else if(String.Compare(arg, "-n", true)==0) {
                    if(args.Length < i + 2)
                    {
                        MessageBox.Show("Error: no se especificó el nombre de la base");
                        return -1; // error
                    }
                    empresa = args[i + 1];
                    i++;
                }
                else if(String.Compare(arg, "-v", true)==0) {
                    if(args.Length < i + 2)
                    {
                        MessageBox.Show("Error: no se especificó modo: on|off");
                        return -1; // error
                    }
                    // Any value other than on, compared without case, turns the mode off, so -v
                    // yes also means off.
                    blnVerboseMode = (String.Compare(args[i + 1], "on", true)==0);
                    i++;
                }
                else if(String.Compare(arg, "-c", true)==0) {
                    if(args.Length < i + 2)
                    {
                        MessageBox.Show("ERROR: No se especificó si debe aprobar (on) o no (off) Facturas de Crédito Eléctronicas MiPyMEs");
                        return -1; // error
                    }
                    FlagApruebaFacturasCreditoElectronicasMiPyMEs = (String.Compare(args[i + 1], "on", true)==0);
                    i++;
                }
                else if(String.Compare(arg, "-?", true)==0) {
                    ExplicarUso();
                    return -1; // error
                }
                else
                {
                    // An unknown option ends with -2, which keeps it apart from the -1 used for
                    // missing values and for help.
                    MessageBox.Show("Error: argumento desconocido: "+ arg);
                    MessageBox.Show("Para obtener ayuda: RenraVex -?");
                    return -2; // error
                }
            }
            // Options never given are still null and are replaced by empty strings here, so the
            // builder receives empty values rather than null ones.
            SqlConnectionStringBuilder constructorConexion = new SqlConnectionStringBuilder();
            constructorConexion.DataSource = server ?? "";
            constructorConexion.InitialCatalog = database ?? "";
            constructorConexion.UserID = usuario ?? "";
            constructorConexion.Password = clave ?? "";
            StrConexion = constructorConexion.ConnectionString;

            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            // The process exit code is return_error, which ticket() may set to -3 if the ticket
            // tool cannot be launched or does not renew the ticket.
            Application.Run(new Form1(FlagApruebaFacturasCreditoElectronicasMiPyMEs));
            return return_error;
        }
        /// <summary>
        /// Returns 0 when the database holds a future expiration. Returns -3, also setting
        /// return_error to -3 and calling Sql.Cerrar, when the tool cannot start or the expiration
        /// is still past after it ran.
        /// </summary>
        public static int ticket()
        {
            int respuesta = 0;
            // These three parameter rows are read on every call, before the ticket check.
            estado_proc_rece = Sql.LeerInt("Select isnull(Valor_Integer,0) FROM xParametros WHERE SetDatos = 1 AND IdParametro = 'Estado_Proc_RECE'");
            pdf = Sql.LeerInt("SELECT ISNULL(Valor_Integer,0) FROM xParametros WHERE SetDatos = 1 AND IdParametro = 'RECE_GENERAR_PDF'");
            carpeta = Sql.LeerString("SELECT ISNULL(Valor_Memo,'') FROM xParametros WHERE SetDatos = 1 AND IdParametro = 'RECE_CARP_PDF'");
            // A blank or whitespace-only folder becomes ".", the current directory.
            if(carpeta.Trim()=="")
            {
                carpeta= ".";
            }
            expiration = DateTime.Parse("1950-01-01");
            bool intentado = false;
            // Starting from a date in the past forces at least one read of the stored expiration.
            // The loop runs the companion tool once, and ends with an error if the stored
            // expiration is still not in the future afterwards.
            while(expiration  < DateTime.Now)
            {
                // This is re-read on each pass, so the second pass sees whatever the external tool
                // stored.
                expiration= Sql.LeerDate("SELECT Valor_Date FROM xParametros WHERE SetDatos = 1 AND IdParametro = 'RECE_EXP_D'");
                if(expiration < DateTime.Now)
                {
                    // intentado limits the tool to one run per call. Finding a past expiration a
                    // second time means that run did not renew the ticket.
                    if(intentado)
                    {
                        Sql.Cerrar();
                        return_error = -3;
                        MessageBox.Show("Error: no se pudo obtener un ticket vigente.");
                        respuesta = -3;
                        return respuesta;
                    }
                    intentado = true;
                    Process p = new Process();
                    try
                    {
                        p.EnableRaisingEvents =false;
                        p.StartInfo.FileName = "CalveVanWSAA.exe";
                        // Each value goes through Entrecomillar. The tool gets the same server,
                        // user, password and database as this process, plus the fixed options -srv
                        // wsfe and -v off.
                        p.StartInfo.Arguments= " -s " + Entrecomillar(server) + " -u " + Entrecomillar(usuario) + " -p " + Entrecomillar(clave) + " -srv wsfe -d " + Entrecomillar(database) + " -v off";
                        p.Start();
                        // WaitForExit blocks the calling thread until the tool ends. Its exit code
                        // is not checked; only the expiration it leaves in the table decides the
                        // result.
                        p.WaitForExit();
                        respuesta = 0;
                    } catch( System.ComponentModel.Win32Exception e)
                    {
                        // Only Win32Exception is caught, which is raised when the executable
                        // cannot be started, for example when it is not found. Other exceptions
                        // leave ticket() to its caller.
                        Sql.Cerrar();
                        return_error = -3;
                        MessageBox.Show(e.Message);
                        respuesta = -3;
                        return respuesta;
                    }
                }
                // Right after the tool ran, expiration still holds the old past value, so the loop
                // goes round again and re-reads it before trusting these rows.
                token = Sql.LeerString("SELECT ISNULL(Valor_Memo,'') FROM xParametros WHERE SetDatos = 1 AND IdParametro = 'RECE_TOKEN'");
                sign = Sql.LeerString("SELECT ISNULL(Valor_Memo,'') FROM xParametros WHERE SetDatos = 1 AND IdParametro = 'RECE_SIGN'");
            }
            return respuesta;
        }

        // Encierra un valor entre comillas para pasarlo como un único argumento.
        private static string Entrecomillar(string valor)
        {
            // Backslashes directly before a quote are doubled and the quote is escaped, following
            // the usual Windows argument rules. For example, ab"c becomes ab\"c, and a\"b becomes
            // a\\\"b.
            string escapado = Regex.Replace(valor ?? "", @"(\\*)""", @"$1$1\""");
            // Trailing backslashes are doubled because the closing quote added next would
            // otherwise be read as escaped. For example, C:\dir\ ends up as "C:\dir\\".
            escapado = Regex.Replace(escapado, @"(\\+)$", @"$1$1");
            // Wrapping the whole value in quotes keeps spaces inside it from splitting it into
            // several arguments. A null or empty value becomes "" and still occupies its argument
            // slot.
            return "\"" + escapado + "\"";
        }

        public static void ExplicarUso()
        {
            MessageBox.Show("Uso: RenraVex (opciones) ...\n opciones: \n -s server \n -p clave \n -cuit cuit \n -u usuario \n -srv servicio \n -v on|off Reportes detallados de la ejecución \n -n nombre de la empresa \n -? Esta ayuda");
        }
    }
}
