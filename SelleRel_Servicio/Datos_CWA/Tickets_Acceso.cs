/*
 * Data access for table AR_AGIP_WS_Tickets_Acceso: it reads the newest unexpired ticket, computes
 * the next request number and inserts a ticket row. Each method opens its own connection from
 * Conexion.strConexion and closes it in finally if it was opened. Any error is rethrown as a plain
 * Exception whose message names the library, class and method and carries only the original
 * message. The three methods share no state, and nothing here orders or links their calls.
 */
using System;
using System.Data;
using System.Data.SqlClient;

namespace Datos_CWA
{
    /// <summary>
    /// Reads and stores the access tickets of the tax-agency web service.
    /// </summary>
    public class Tickets_Acceso
    {
        /// <summary>
        /// The ticket with the highest request number among those not yet expired by the database
        /// server's clock; without one, an empty ticket (Id_Ticket_Peticion 0).
        /// </summary>
        public Entidades_CWA.Tickets_Acceso TraerTicketActivo()
        {
            Entidades_CWA.Tickets_Acceso TicketActivo = new Entidades_CWA.Tickets_Acceso();
            string sql = "";
            sql += "SELECT Id_Ticket_Peticion, Id_Ticket_Respuesta, Fecha_Generacion, Fecha_Expiracion, Sign, Token, TipoAprobacion, Cuit, PC_Peticion, UsuWin_Peticion FROM AR_AGIP_WS_Tickets_Acceso ";
            // Example: rows 3 and 5 not yet expired and row 6 expired give MAX 5, so row 5 is
            // returned. If no row is unexpired, ISNULL yields 0 and no row matches, which leaves
            // the empty ticket.
            sql += "WHERE Id_Ticket_Peticion = (SELECT ISNULL(MAX(Id_Ticket_Peticion),0) FROM AR_AGIP_WS_Tickets_Acceso WHERE fecha_expiracion>GETDATE())";

            SqlConnection MiConexion = new SqlConnection(Conexion.strConexion);
            SqlCommand MiComando = new SqlCommand(sql, MiConexion);

            try
            {
                MiConexion.Open();
                SqlDataReader dr = MiComando.ExecuteReader();
                // Only the first row is read; matching on Id_Ticket_Peticion gives at most one row
                // if that column is unique in the table.
                dr.Read();
                if (dr.HasRows)
                {
                    // Convert.ToUInt32 throws on a NULL or negative value, and that surfaces as
                    // EXCEPCION GRAL.
                    TicketActivo.Id_Ticket_Peticion = Convert.ToUInt32(dr["Id_Ticket_Peticion"]);
                    TicketActivo.Id_Ticket_Respuesta = Convert.ToUInt32(dr["Id_Ticket_Respuesta"]);
                    TicketActivo.Fecha_Generacion = Convert.ToDateTime(dr["Fecha_Generacion"]);
                    TicketActivo.Fecha_Expiracion = Convert.ToDateTime(dr["Fecha_Expiracion"]);
                    TicketActivo.Sign = dr["Sign"].ToString();
                    TicketActivo.Token = dr["Token"].ToString();
                    // Needs a one-character value, like the other char columns read in this
                    // library.
                    TicketActivo.TipoAprobacion = Convert.ToChar(dr["TipoAprobacion"]);
                    TicketActivo.Cuit = Convert.ToInt64(dr["Cuit"]);
                    TicketActivo.PC_Peticion = dr["PC_Peticion"].ToString();
                    TicketActivo.UsuWin_Peticion = dr["UsuWin_Peticion"].ToString();
                }
            }
            catch (SqlException exSql)
            {
                throw new Exception("EXCEPCION SQL: LIBRERIA: Datos_CWA.dll. CLASE: Tickets_Acceso. METODO: TraerTicketActivo. DETALLE: " + exSql.Message);
            }
            catch (Exception ex)
            {
                throw new Exception("EXCEPCION GRAL: LIBRERIA: Datos_CWA.dll. CLASE: Tickets_Acceso. METODO: TraerTicketActivo. DETALLE: " + ex.Message);
            }
            finally
            {
                if (MiConexion.State == ConnectionState.Open)
                {
                    MiConexion.Close();
                }
            }

            return TicketActivo;
        }

        /// <summary>
        /// The number the next ticket request carries: one more than the highest stored, 1 for the
        /// first.
        /// </summary>
        public uint DevolverProxNroPeticion()
        {
            uint proxNro = 0;
            // Example: an empty table gives MAX NULL, ISNULL 0, result 1; stored numbers 1, 2 and
            // 7 give 8.
            string sql = "SELECT ISNULL(MAX(Id_Ticket_Peticion),0) + 1 AS ProxNro FROM AR_AGIP_WS_Tickets_Acceso";

            SqlConnection MiConexion = new SqlConnection(Conexion.strConexion);
            SqlCommand MiComando = new SqlCommand(sql, MiConexion);

            try
            {
                MiConexion.Open();
                // An aggregate without GROUP BY always yields one row, so ExecuteScalar gets a
                // value even on an empty table.
                proxNro = Convert.ToUInt32(MiComando.ExecuteScalar());
            }
            catch (SqlException exSql)
            {
                throw new Exception("EXCEPCION SQL: LIBRERIA: Datos_CWA.dll. CLASE: Tickets_Acceso. METODO: DevolverProxNroPeticion. DETALLE: " + exSql.Message);
            }
            catch (Exception ex)
            {
                throw new Exception("EXCEPCION GRAL: LIBRERIA: Datos_CWA.dll. CLASE: Tickets_Acceso. METODO: DevolverProxNroPeticion. DETALLE: " + ex.Message);
            }
            finally
            {
                if (MiConexion.State == ConnectionState.Open)
                {
                    MiConexion.Close();
                }
            }

            return proxNro;
        }

        public void Agregar(Entidades_CWA.Tickets_Acceso pTicket)
        {
            string sql = "";
            sql += "INSERT INTO AR_AGIP_WS_Tickets_Acceso ";
            sql += "(Id_Ticket_Peticion, Id_Ticket_Respuesta, Fecha_Generacion, Fecha_Expiracion, Sign, Token, TipoAprobacion, Cuit, PC_Peticion, UsuWin_Peticion) ";
            sql += "VALUES ";
            sql += "(@Id_Ticket_Peticion, @Id_Ticket_Respuesta, @Fecha_Generacion, @Fecha_Expiracion, @Sign, @Token, @TipoAprobacion, @Cuit, @PC_Peticion, @UsuWin_Peticion)";

            SqlConnection MiConexion = new SqlConnection(Conexion.strConexion);
            SqlCommand MiComando = new SqlCommand(sql, MiConexion);
            // The uint ids are widened to long so SqlClient infers a bigint parameter; it has no
            // mapping for unsigned types.
            MiComando.Parameters.AddWithValue("@Id_Ticket_Peticion", (long)pTicket.Id_Ticket_Peticion);
            MiComando.Parameters.AddWithValue("@Id_Ticket_Respuesta", (long)pTicket.Id_Ticket_Respuesta);
            // The dates are sent as the DateTime values they hold, with no time-zone conversion.
            MiComando.Parameters.AddWithValue("@Fecha_Generacion", pTicket.Fecha_Generacion);
            MiComando.Parameters.AddWithValue("@Fecha_Expiracion", pTicket.Fecha_Expiracion);
            // Null strings become empty text, because a parameter whose value is null is not sent
            // and the INSERT would then fail.
            MiComando.Parameters.AddWithValue("@Sign", pTicket.Sign ?? "");
            MiComando.Parameters.AddWithValue("@Token", pTicket.Token ?? "");
            // The char is sent as a one-character string.
            MiComando.Parameters.AddWithValue("@TipoAprobacion", pTicket.TipoAprobacion.ToString());
            MiComando.Parameters.AddWithValue("@Cuit", pTicket.Cuit);
            MiComando.Parameters.AddWithValue("@PC_Peticion", pTicket.PC_Peticion ?? "");
            MiComando.Parameters.AddWithValue("@UsuWin_Peticion", pTicket.UsuWin_Peticion ?? "");

            try
            {
                MiConexion.Open();
                // Inserts one row per call; any constraint the table puts on Id_Ticket_Peticion is
                // enforced by the server and reported as EXCEPCION SQL.
                MiComando.ExecuteNonQuery();
            }
            catch (SqlException exSql)
            {
                throw new Exception("EXCEPCION SQL: LIBRERIA: Datos_CWA.dll. CLASE: Tickets_Acceso. METODO: Agregar. DETALLE: " + exSql.Message);
            }
            catch (Exception ex)
            {
                throw new Exception("EXCEPCION GRAL: LIBRERIA: Datos_CWA.dll. CLASE: Tickets_Acceso. METODO: Agregar. DETALLE: " + ex.Message);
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
