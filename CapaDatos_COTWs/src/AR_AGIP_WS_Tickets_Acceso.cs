/*
 * Reads the newest access ticket that has not yet expired and copies that row into a new entity
 * object. The query is in two parts: an inner query takes the highest Id_Ticket_Peticion whose
 * Fecha_Expiracion is later than the server's current time, and the outer query fetches the row
 * with that id. When no ticket is still valid, the returned entity keeps its default field values.
 * Errors are thrown again as plain Exceptions whose message starts with a prefix naming the
 * library, class and method.
 */
using System;
using CapaEntidades_COTWs;
using System.Data;
using System.Data.SqlClient;

namespace CapaDatos_COTWs
{
    public class AR_AGIP_WS_Tickets_Acceso
    {
        public CapaEntidades_COTWs.AR_AGIP_WS_Tickets_Acceso TraerTicketActivo()
        {
            CapaEntidades_COTWs.AR_AGIP_WS_Tickets_Acceso TicketActivo = new CapaEntidades_COTWs.AR_AGIP_WS_Tickets_Acceso();
            string sql = "";
            sql += "SELECT Id_Ticket_Peticion, Id_Ticket_Respuesta, Fecha_Generacion, Fecha_Expiracion, Sign, Token, TipoAprobacion, Cuit, PC_Peticion, UsuWin_Peticion FROM AR_AGIP_WS_Tickets_Acceso ";
            // ISNULL(...,0) turns a NULL from the inner query into 0 when no ticket is live. The
            // outer WHERE then matches only a row with id 0, so the reader normally comes back
            // empty.
            sql += "WHERE Id_Ticket_Peticion = (SELECT ISNULL(MAX(Id_Ticket_Peticion),0) FROM AR_AGIP_WS_Tickets_Acceso WHERE fecha_expiracion>GETDATE())";

            SqlConnection MiConexion = new SqlConnection(Conexion.strConexion);
            SqlCommand MiComando = new SqlCommand(sql, MiConexion);

            try
            {
                MiConexion.Open();
                SqlDataReader dr = MiComando.ExecuteReader();
                // Read is called only once. HasRows then decides whether anything is mapped, so
                // only the first returned row is ever used.
                dr.Read();
                if (dr.HasRows)
                {
                    TicketActivo.Id_Ticket_Peticion = Convert.ToUInt32(dr["Id_Ticket_Peticion"]);
                    TicketActivo.Id_Ticket_Respuesta = Convert.ToUInt32(dr["Id_Ticket_Respuesta"]);
                    // Dates go through ToString and are parsed back with the current culture, so
                    // the conversion relies on the text form matching that culture.
                    TicketActivo.Fecha_Generacion = Convert.ToDateTime(dr["Fecha_Generacion"].ToString());
                    TicketActivo.Fecha_Expiracion = Convert.ToDateTime(dr["Fecha_Expiracion"].ToString());
                    TicketActivo.Sign = dr["Sign"].ToString();
                    TicketActivo.Token = dr["Token"].ToString();
                    TicketActivo.TipoAprobacion = Convert.ToChar(dr["TipoAprobacion"]);
                    TicketActivo.Cuit = Convert.ToInt64(dr["Cuit"]);
                    TicketActivo.PC_Peticion = dr["PC_Peticion"].ToString();
                    TicketActivo.UsuWin_Peticion = dr["UsuWin_Peticion"].ToString();
                } 
                
            }
            catch (SqlException exSql)
            {
                throw new Exception("EXCEPCION SQL: LIBRERIA: CapaDatos_COTWs.dll. CLASE: AR_AGIP_WS_Ticket_Acceso. METODO: TraerTicketActivo. DETALLE: " + exSql.Message);
            }
            catch (Exception ex)
            {
                throw new Exception("EXCEPCION GRAL: LIBRERIA: CapaDatos_COT.dll. CLASE: AR_AGIP_WS_Ticket_Acceso. METODO: TraerTicketActivo. DETALLE: " + ex.Message);
            }
            finally
            {
                // The finally block closes the connection on both success and failure. The check
                // keeps Close from running if Open itself failed.
                if (MiConexion.State == ConnectionState.Open)
                {
                    MiConexion.Close();
                } 
            }

            return TicketActivo;
        }
    }
}
