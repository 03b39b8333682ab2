/*
 * Looks up one company's Cuit, business name, address and postal code by Id_Empresa. It uses
 * strConexionMaster instead of the strConexion used by the other classes here. If the id matches
 * no row, the returned entity keeps its default values. Errors are thrown again with a text
 * prefix.
 */
using CapaEntidades_COTWs;
using System.Data;
using System.Data.SqlClient;
using System;


namespace CapaDatos_COTWs
{
    public class Empresas
    {
        public CapaEntidades_COTWs.Empresas ObtenerDatosEmpresa(int pId_Empresa)
        {
            CapaEntidades_COTWs.Empresas objEmpresa = new CapaEntidades_COTWs.Empresas();
            string sql = "";
            
            sql += "SELECT Cuit,Razon_Social, Direccion, Cp ";
            sql += "FROM Empresas ";
            // pId_Empresa is an int, so only numeric text reaches the WHERE clause.
            sql += "WHERE Id_Empresa = " + pId_Empresa.ToString();

            SqlConnection MiConexion = new SqlConnection(Conexion.strConexionMaster);
            SqlCommand MiComando = new SqlCommand(sql, MiConexion);

            try
            {
                MiConexion.Open();
                SqlDataReader dr = MiComando.ExecuteReader();
                // Only one Read is done, and HasRows decides whether the fields are filled.
                dr.Read();
                if (dr.HasRows)
                {
                    // Every column, Cuit included, is read as a string. A NULL becomes "" and is
                    // written that way into the 01 record and the file name.
                    objEmpresa.Cuit = dr["Cuit"].ToString();
                    objEmpresa.Razon_Social = dr["Razon_Social"].ToString();
                    objEmpresa.Direccion = dr["Direccion"].ToString();
                    objEmpresa.Cp = dr["Cp"].ToString();
                }
            }
            catch (SqlException exSql)
            {
                throw new Exception("Capa: CapaDatos_COT. Clase: CleverSCA. Metodo: ObtenerDatosEmpresa. Excepción Base de Datos. Detalle: " + exSql.Message);
            }
            catch (Exception ex)
            {
                throw new Exception("Capa: CapaDatos_COT. Clase: CleverSCA. Metodo: ObtenerDatosEmpresa. Excepción General. Detalle: " + ex.Message);
            }
            finally
            {
                if (MiConexion.State == ConnectionState.Open)
                {
                    MiConexion.Close();
                }
            }
            
            return objEmpresa;
        }
    }
}
