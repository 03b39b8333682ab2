/*
 * Loads the certificate configuration from table Configuracion_Certificado into the entity of the
 * same name, using a connection from Conexion.strConexion that is closed in finally. Only one row
 * is read. The query has no WHERE or ORDER BY, so with several rows the server's order decides
 * which one is used. With no row the entity keeps its defaults: Cuit 0, both chars '\0', and
 * Certificado and the password null.
 */
using System;
using System.Data;
using System.Data.SqlClient;

namespace Datos_CWA
{
    /// <summary>
    /// Reads the certificate configuration from the database.
    /// </summary>
    public class Configuracion_Certificado
    {
        /// <summary>
        /// Returns the configuration row; without one, an object with Cuit 0 (no certificate loaded).
        /// </summary>
        public Entidades_CWA.Configuracion_Certificado TraerConfiguracion()
        {
            Entidades_CWA.Configuracion_Certificado objConfiguracion = new Entidades_CWA.Configuracion_Certificado();
            string sql = "";
            sql += "SELECT Cuit, WebService, TipoAprobacion, Certificado, Password_Certificado ";
            sql += "FROM Configuracion_Certificado";

            SqlConnection MiConexion = new SqlConnection(Conexion.strConexion);
            SqlCommand MiComando = new SqlCommand(sql, MiConexion);

            try
            {
                MiConexion.Open();
                SqlDataReader dr = MiComando.ExecuteReader();
                // Read moves to the first row, and HasRows then tells whether the query returned
                // any row at all.
                dr.Read();
                if (dr.HasRows)
                {
                    objConfiguracion.Cuit = Convert.ToInt64(dr["Cuit"]);
                    // Convert.ToChar needs a single-character value; anything else throws and is
                    // reported as EXCEPCION GRAL.
                    objConfiguracion.WebService = Convert.ToChar(dr["WebService"]);
                    objConfiguracion.TipoAprobacion = Convert.ToChar(dr["TipoAprobacion"]);
                    // A NULL column becomes null through as, and CargarCertificado in Logica_CWA
                    // then raises its no-certificate error.
                    objConfiguracion.Certificado = dr["Certificado"] as byte[];
                    objConfiguracion.Password_Certificado = dr["Password_Certificado"].ToString();
                }
            }
            catch (SqlException exSql)
            {
                throw new Exception("EXCEPCION SQL: LIBRERIA: Datos_CWA.dll. CLASE: Configuracion_Certificado. METODO: TraerConfiguracion. DETALLE: " + exSql.Message);
            }
            catch (Exception ex)
            {
                throw new Exception("EXCEPCION GRAL: LIBRERIA: Datos_CWA.dll. CLASE: Configuracion_Certificado. METODO: TraerConfiguracion. DETALLE: " + ex.Message);
            }
            finally
            {
                // Close runs only if Open succeeded, so a failed Open still reports its own error.
                if (MiConexion.State == ConnectionState.Open)
                {
                    MiConexion.Close();
                }
            }

            return objConfiguracion;
        }
    }
}
