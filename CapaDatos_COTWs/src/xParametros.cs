/*
 * Reads one configuration value by its identifier through the SQL scalar function dbo.CF_xParam,
 * using the shared Conexion.strConexion connection string.
 */
using System;
using System.Data.SqlClient;

namespace CapaDatos_COTWs
{
    public class xParametros
    {
        /// <summary>
        /// Returns the value as text, or an empty string when there is no row or the value is NULL.
        /// </summary>
        public string CF_xParam(string pIdParametro)
        {
            string valor_Param = "";

            string strSql = "SELECT dbo.CF_xParam(@pIdParametro) AS valor";

            SqlConnection conSqlGral = new SqlConnection(Conexion.strConexion);

            SqlCommand cmdGral = new SqlCommand(strSql, conSqlGral);
            // A null identifier is sent as an empty string, so the parameter always has a value.
            cmdGral.Parameters.AddWithValue("@pIdParametro", pIdParametro ?? string.Empty);

            try
            {
                conSqlGral.Open();
                SqlDataReader dar = cmdGral.ExecuteReader();
                dar.Read();
                if (dar.HasRows)
                {
                    valor_Param = dar["valor"].ToString();
                }
            }
            catch (SqlException ex)
            {
                throw new Exception("EXCEPCION SQL: LIBRERIA: CapaDatos_COTWs.dll. CLASE: xParametros. METODO: CF_xParam(). DETALLE: " + ex.Message);
            }
            catch (Exception ex)
            {
                throw new Exception("EXCEPCION GRAL: LIBRERIA: CapaDatos_COTWs.dll. CLASE: xParametros. METODO: CF_xParam(). DETALLE: " + ex.Message);
            }
            finally
            {
                // The connection is closed whether the query succeeds or throws.
                if (conSqlGral.State == System.Data.ConnectionState.Open)
                    conSqlGral.Close();
            }

            return valor_Param;
        }



    }
}
