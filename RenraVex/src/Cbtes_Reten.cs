/*
 * Counts the rows in Cbtes_Reten that are linked to one transaction id, opening and closing its
 * own connection from Program.StrConexion.
 */
using System;
using System.Data;
using System.Data.SqlClient;

namespace RenraVex
{
   public class Cbtes_Reten
   {

       /// <summary>
       /// devuelve la cantidad de Retenciones Asociadas al cbte
       /// </summary>
       public int CantRetenciones(string id_trans)
       {
           // COUNT(*) returns one row even when nothing matches, so a transaction with no
           // retentions gets 0 from the query itself.
           int Cantidad = 0;

           string Comando = "SELECT COUNT(*) AS cant FROM Cbtes_Reten WHERE Id_Trans = @Id_Trans";

           SqlConnection _SqlConnection = new SqlConnection(Program.StrConexion);
           SqlCommand _SqlCommand = new SqlCommand(Comando, _SqlConnection);
           // id_trans is sent as a string parameter and compared with the Id_Trans column on the
           // server.
           _SqlCommand.Parameters.AddWithValue("@Id_Trans", id_trans);
           SqlDataReader _SqlDataReader;

           try
           {
               _SqlConnection.Open();

               //EJECUTO LA CONSULTA
               _SqlDataReader = _SqlCommand.ExecuteReader();
               _SqlDataReader.Read();

               if (_SqlDataReader.HasRows)
               {
                   Cantidad = Convert.ToInt32(_SqlDataReader["cant"]);
               }
           }
           catch (SqlException)
           {
               // Both catches replace the original error with a fixed message.
               throw new Exception("Error en la Base de Datos");
           }
           catch (Exception)
           {
               throw new Exception("No pudo devolver la cantidad de Retenciones");
           }
           finally
           {
               if (_SqlConnection.State == ConnectionState.Open)
               {
                   _SqlConnection.Close();
               }
           }

           return Cantidad;
       }

   }
}
