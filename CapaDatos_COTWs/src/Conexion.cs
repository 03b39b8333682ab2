/*
 * Holds the application's two connection strings, read from configuration when the class is first
 * used. actualizarCadenaConexion rebuilds the "strSQL" entry from server, database, user and
 * password values and saves it into the executable's config file.
 */
using CapaEntidades_COTWs;
using System;
using System.Configuration;
using System.Data.SqlClient;

namespace CapaDatos_COTWs
{
    class Conexion
    {
        /// <summary>
        /// These static fields are set once. If either named entry is missing, the indexer returns
        /// null and reading ConnectionString throws during type initialization.
        /// </summary>
        public static String strConexion = ConfigurationManager.ConnectionStrings["strSQL"].ConnectionString;
        public static string strConexionMaster = ConfigurationManager.ConnectionStrings["strSQLMaster"].ConnectionString;

        public void actualizarCadenaConexion(ConexionMSSQL pConexionSQL)
        {
            // The parts are joined as they are given, so a ';' inside any value would split the
            // connection string differently.
            string strConexionSQL = "Server=" + pConexionSQL.Instancia + ";DataBase=" + pConexionSQL.BaseDatos + ";User Id=" + pConexionSQL.Usuario + ";Password=" + pConexionSQL.Password;

            try
            {
                Configuration myConfig = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);
                // Saving rewrites only the file. strConexion was already initialized and keeps its
                // old value for the rest of this process.
                myConfig.ConnectionStrings.ConnectionStrings["strSQL"].ConnectionString = strConexionSQL;
                myConfig.Save(ConfigurationSaveMode.Modified);
            }
            catch (Exception ex)
            {
                throw new Exception("Error en la Base de Datos. Detalle:" + ex.Message);
            }
        }

    }
}
