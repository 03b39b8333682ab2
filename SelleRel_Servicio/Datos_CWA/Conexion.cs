using System;
using System.Configuration;

namespace Datos_CWA
{
    /// <summary>
    /// The connection string of the database that holds the certificate configuration and the
    /// access tickets, read once when the class is first used.
    /// </summary>
    class Conexion
    {
        public static String strConexion = ConfigurationManager.ConnectionStrings["strSQL"].ConnectionString;
    }
}
