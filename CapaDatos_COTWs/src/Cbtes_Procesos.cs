/*
 * Inserts one row into Cbtes_Procesos for a transaction, storing today's date, Tipo "I" and Estado
 * "P". The values are sent as command parameters rather than joined into the SQL text. Every call
 * runs a new INSERT, so whether repeated calls are refused depends only on the table.
 */
using System;
using System.Data.SqlClient;
using System.Data;

namespace CapaDatos_COTWs
{
    public class Cbtes_Procesos
    {
        public void Agregar(CapaEntidades_COTWs.Cbtes pObjEntidadCbtes)
        {
            string Cadena = "";

            Cadena = "INSERT Cbtes_Procesos ";
            Cadena += "(Id_Trans, Fecha, Tipo, Estado) ";            
            Cadena += "VALUES ";
            Cadena += "(@Id_Trans, @Fecha, @Tipo, @Estado)";

            SqlConnection MiConexion = new SqlConnection(Conexion.strConexion);
            SqlCommand MiComando = new SqlCommand(Cadena, MiConexion);
            MiComando.Parameters.AddWithValue("@Id_Trans", pObjEntidadCbtes.Id_Trans);
            // The date is sent as "yyyy-MM-dd" text, so the time of day is dropped. SQL Server
            // converts the text to the column's type.
            MiComando.Parameters.AddWithValue("@Fecha", DateTime.Now.ToString("yyyy-MM-dd"));
            // Tipo and Estado are fixed codes. Only Id_Trans comes from the caller.
            MiComando.Parameters.AddWithValue("@Tipo", "I");
            MiComando.Parameters.AddWithValue("@Estado", "P");

            try
            {
                MiConexion.Open();
                MiComando.ExecuteNonQuery();
            }

            catch (SqlException exSql)
            {
                throw new Exception("EXCEPCION SQL: LIBRERIA: CapaDatos_COTWs.dll. CLASE: Cbtes_Procesos. METODO: Agregar(). DETALLE:" + exSql.Message);
            }
            catch (Exception ex)
            {
                throw new Exception("EXCEPCION GRAL: LIBRERIA: CapaDatos_COTWs.dll. CLASE: Cbtes_Procesos. METODO: Agregar(). DETALLE:" + ex.Message);
            }
            finally
            {
                if (MiConexion.State == ConnectionState.Open)
                {
                    MiConexion.Close();
                }
            }
        }
    }
}
