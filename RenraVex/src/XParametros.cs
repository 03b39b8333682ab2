using System;
using System.Data.SqlClient;

namespace RenraVex
{
    /// <summary>
    /// Reads the company's parameters through the database function dbo.CF_xParam.
    /// </summary>
    public class XParametros
    {
        /// <summary>
        /// Returns the value of dbo.CF_xParam for the given id, or "" when there is no row or the
        /// value is NULL.
        /// </summary>
        public string devolverValorParametro(string pIdParametro)
        {
            string valor_Param = "";

            string strSql = "SELECT dbo.CF_xParam(@pIdParametro) AS valor";

            SqlConnection conSqlGral = new SqlConnection(Program.StrConexion);
            SqlCommand cmdGral = new SqlCommand(strSql, conSqlGral);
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
                throw new Exception("Clase: XParametros. Metodo: devolverValorParametro. Excepcion SQL. Detalle: " + ex.Message);
            }
            catch (Exception ex)
            {
                throw new Exception("Clase: XParametros. Metodo: devolverValorParametro. Excepcion GRAL. Detalle: " + ex.Message);
            }
            finally
            {
                if (conSqlGral.State == System.Data.ConnectionState.Open)
                    conSqlGral.Close();
            }

            return valor_Param;
        }
    }
}
