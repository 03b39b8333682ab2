/*
 * Reads and updates electronic voucher rows in the Cbtes table on SQL Server, and each method
 * opens its own connection from Program.StrConexion. TraerTodos returns a DataTable of vouchers
 * dated within ten days either side of the server's current date. TraerCbte loads one voucher by
 * transaction id into an Entidad_Cbtes. ModificarEstado_CbteEnviado moves one voucher to a state
 * value read from the database. No state is kept between calls, and errors raised inside the
 * database calls are rethrown as plain Exceptions with Spanish messages.
 */
using System;
using System.Data;
using System.Data.SqlClient;

namespace RenraVex
{
   public class Cbtes
   {
        /// <summary>
        /// Picks one of three query texts by pId_Estado_Cbte. Every one keeps only types flagged
        /// electronic in Cbtes_Tipos, limits Fecha to GETDATE() minus and plus ten days, and lists
        /// the newest transaction first. CONVERT style 3 returns Fecha as dd/mm/yy text.
        /// </summary>
        public DataTable TraerTodos(int pId_Estado_Cbte)
        {
            DataTable _DataTable = new DataTable();
            string Comando;

            switch (pId_Estado_Cbte)
            {
                // State 1 lists every state except 3 and shows the authorization number as CAE.
                case 1:
                    Comando = "SELECT Id_Trans AS Trans, CONVERT(VARCHAR(10),Fecha,3) AS Fecha, RTRIM(LTRIM(Id_Tipo_Cbte)) AS Tipo, Id_Sucursal AS Pto_Venta, Comprobante_Nro AS Nro, Destinatario AS Cliente, Cuit, Nro_Auto_Trib AS CAE ";
                    Comando += "FROM Cbtes ";
                    Comando += "WHERE Fecha >= GETDATE()-10 ";
                    Comando += "AND Fecha<= GETDATE()+10 ";
                    Comando += "AND Id_Estado_Cbte NOT IN (3) ";
                    Comando += "AND Id_Tipo_Cbte IN (SELECT Id_Tipo_Cbte FROM Cbtes_Tipos WHERE Flag_Cbte_Elect = 1) ";
                    Comando += "ORDER BY Id_Trans DESC";                
                break;
                
                // State 3 lists only that state and shows Observacion as the cancellation reason.
                // This is the only query text that refers to @Id_Estado_Cbte.
                case 3:
                    Comando = "SELECT Id_Trans AS Trans, CONVERT(VARCHAR(10),Fecha,3) AS Fecha, RTRIM(LTRIM(Id_Tipo_Cbte)) AS Tipo, Id_Sucursal AS Pto_Venta, Comprobante_Nro AS Nro, Destinatario AS Cliente, Cuit, Observacion AS Motivo_Anulacion ";
                    Comando += "FROM Cbtes ";
                    Comando += "WHERE Fecha >= GETDATE()-10 ";
                    Comando += "AND Fecha<= GETDATE()+10 ";
                    Comando += "AND Id_Estado_Cbte = @Id_Estado_Cbte ";
                    Comando += "AND Id_Tipo_Cbte IN (SELECT Id_Tipo_Cbte FROM Cbtes_Tipos WHERE Flag_Cbte_Elect = 1) ";
                    Comando += "ORDER BY Id_Trans DESC";                
                break;

                // Any other value, for example 2, lists all states instead of filtering by that
                // value, and returns both the authorization number and Observacion.
                default:
                    Comando = "SELECT Id_Trans AS Trans, CONVERT(VARCHAR(10),Fecha,3) AS Fecha, RTRIM(LTRIM(Id_Tipo_Cbte)) AS Tipo, Id_Sucursal AS Pto_Venta, Comprobante_Nro AS Nro, Destinatario AS Cliente, Cuit, Nro_Auto_Trib, Observacion AS Motivo_Anulacion ";
                    Comando += "FROM Cbtes ";
                    Comando += "WHERE Fecha >= GETDATE()-10 ";
                    Comando += "AND Fecha<= GETDATE()+10 ";
                    Comando += "AND Id_Tipo_Cbte IN (SELECT Id_Tipo_Cbte FROM Cbtes_Tipos WHERE Flag_Cbte_Elect = 1) ";
                    Comando += "ORDER BY Id_Trans DESC";                
                break;
            }

            try
            {
                SqlConnection _SqlConnection = new SqlConnection(Program.StrConexion);
                SqlDataAdapter _SqlDataAdapter = new SqlDataAdapter(Comando, _SqlConnection);
                // The parameter is added on every branch even though only the state-3 text names
                // it.
                _SqlDataAdapter.SelectCommand.Parameters.AddWithValue("@Id_Estado_Cbte", pId_Estado_Cbte);
                // Fill opens the closed connection itself and closes it again afterwards, so no
                // explicit Open is needed here.
                _SqlDataAdapter.Fill(_DataTable);
                return _DataTable;
            }
            catch(SqlException)
            {
                // Callers see only this fixed message; the text of the SQL error is not passed on.
                throw new Exception("Error en la Base de Datos");
            }
            catch(Exception)
            {
                throw new Exception("No pudo listar los Cbtes");
            }
        }

       /// <summary>
       /// Sets the state of the voucher with pId_Trans to the value dbo.CF_xParam returns for
       /// 'RECE_Estado_Informa'. An unknown id updates zero rows and raises no error.
       /// </summary>
       public void ModificarEstado_CbteEnviado(int pId_Trans)
       {
           string Comando = "UPDATE Cbtes SET ";
           Comando += "Id_Estado_Cbte = (dbo.CF_xParam('RECE_Estado_Informa')) ";
           Comando += "WHERE ";
           Comando += "Id_Trans = @Id_Trans";

           SqlConnection _SqlConnection;
           SqlCommand _SqlCommand;

           _SqlConnection = new SqlConnection(Program.StrConexion);
           _SqlCommand = new SqlCommand(Comando, _SqlConnection);

           ///CARGO PARAMETROS
           _SqlCommand.Parameters.AddWithValue("@Id_Trans", pId_Trans);

           try
           {
               _SqlConnection.Open();
               _SqlCommand.ExecuteNonQuery();

           }
           catch(SqlException sqlex)
           {
               // Both catches copy the inner exception's message into the new exception's message.
               throw new Exception("Clase: Cbtes. Metodo: ModificarEstado. Excepcion SQL. Detalle: " + sqlex.Message);
           }
           catch(Exception exgeneral)
           {
               throw new Exception("Clase: Cbtes. Metodo: ModificarEstado. Excepcion GRAL. Detalle: " + exgeneral.Message);
           }
           finally
           {
               // Runs on both success and failure, so the connection opened in the try is released
               // either way.
               if (_SqlConnection.State == ConnectionState.Open)
               {
                   _SqlConnection.Close();
               }
           }
       }

       /// <summary>
        /// Metodo que obtiene los datos de un Cbte
        /// </summary>
        public Entidad_Cbtes TraerCbte(int pId_Trans)
        {
            // Returned unchanged when no row matches, so callers get Id_Trans 0, null strings and
            // DateTime.MinValue instead of an exception.
            Entidad_Cbtes _Cbtes = new Entidad_Cbtes();

            string Comando = "SELECT ";
            Comando += "CB.Id_Trans, ";
            // The ISNULL defaults (0, empty text, 1900-01-01) keep DBNull out of the Convert calls
            // below.
            Comando += "ISNULL(CB.Id_Estado_Cbte, 0) AS Id_Estado_Cbte, ";
            Comando += "LTRIM(RTRIM(ISNULL(CB.Id_Tipo_Cbte, ''))) AS Id_Tipo_Cbte, ";
            Comando += "ISNULL(CB.Comprobante_Nro, 0) AS Comprobante_Nro, ";
            Comando += "ISNULL(CB.Id_Sucursal, 0) AS Id_Sucursal, ";
            Comando += "LTRIM(RTRIM(ISNULL(CT.Id_Tributario, ''))) AS Id_Tributario, ";
            Comando += "ISNULL(CB.Fecha, '19000101') AS Fecha ";
            // The comma join plus the WHERE condition acts as an inner join. A voucher whose
            // Id_Tipo_Cbte has no row in Cbtes_Tipos comes back as not found.
            Comando += "FROM Cbtes CB, Cbtes_Tipos CT ";
            Comando += "WHERE ";
            Comando += "CB.Id_Tipo_Cbte = CT.Id_Tipo_Cbte ";
            Comando += "AND CB.Id_Trans = @Id_Trans";

            SqlConnection _SqlConnection = new SqlConnection(Program.StrConexion);
            SqlCommand _SqlCommand = new SqlCommand(Comando, _SqlConnection);
            _SqlCommand.Parameters.AddWithValue("@Id_Trans", pId_Trans);
            SqlDataReader _SqlDataReader;

            try
            {
                _SqlConnection.Open();

                //EJECUTO LA CONSULTA
                _SqlDataReader = _SqlCommand.ExecuteReader();
                // Only the first row is read; any further matches are ignored.
                _SqlDataReader.Read();

                // HasRows reports whether the result had any row at all, so this check also covers
                // the case where Read found nothing.
                if (_SqlDataReader.HasRows)
                {
                    _Cbtes.Id_Trans = Convert.ToInt32(_SqlDataReader["Id_Trans"]);
                    _Cbtes.Id_Estado_Cbte = Convert.ToInt32(_SqlDataReader["Id_Estado_Cbte"]);
                    _Cbtes.Id_Tipo_Cbte = _SqlDataReader["Id_Tipo_Cbte"].ToString();
                    _Cbtes.Comprobante_Nro = Convert.ToInt32(_SqlDataReader["Comprobante_Nro"]);
                    _Cbtes.Id_Sucursal = Convert.ToInt32(_SqlDataReader["Id_Sucursal"]);
                    _Cbtes.Id_Tributario = _SqlDataReader["Id_Tributario"].ToString();
                    _Cbtes.Fecha = Convert.ToDateTime(_SqlDataReader["Fecha"]);
                }
            }
            catch (SqlException _SqlException)
            {
                throw new Exception("Clase: Cbtes. Metodo: TraerCbte. Excepcion SQL: " + _SqlException.Message);
            }
            catch (Exception _Exception)
            {
                throw new Exception("Clase: Cbtes. Metodo: TraerCbte. Excepcion GRAL: " + _Exception.Message);
            }
            finally
            {
                if (_SqlConnection.State == ConnectionState.Open)
                {
                    _SqlConnection.Close();
                }
            }

            return _Cbtes;
        }
   }
}
