/*
 * Business-layer wrapper over the data layer's access-ticket store, with one call each to read the
 * active ticket, get the next request number and save a new ticket. Each call is passed straight
 * through. Every failure is rethrown as a plain Exception holding only the inner message, so
 * callers cannot catch by the original exception type.
 */
using System;

namespace Logica_CWA
{
    public class Tickets_Acceso
    {
        Datos_CWA.Tickets_Acceso objDatosTickets_Acceso = new Datos_CWA.Tickets_Acceso();

        /*Método para Traer el Ticket de Acceso activo*/
        public Entidades_CWA.Tickets_Acceso TraerTicketActivo()
        {
            Entidades_CWA.Tickets_Acceso vResultado = new Entidades_CWA.Tickets_Acceso();
            try
            {
                vResultado = objDatosTickets_Acceso.TraerTicketActivo();
            }
            catch (Exception er)
            {
                throw new Exception(er.Message);
            }
            return vResultado;
        }

        /*Método para obtener el número de la próxima petición*/
        public uint DevolverProxNroPeticion()
        {
            uint vResultado = 0;
            try
            {
                // The number comes wholly from the data layer; this layer adds no increment and no
                // range check.
                vResultado = objDatosTickets_Acceso.DevolverProxNroPeticion();
            }
            catch (Exception er)
            {
                throw new Exception(er.Message);
            }
            return vResultado;
        }

        /*Método para Agregar un Ticket de Acceso*/
        public void Agregar(Entidades_CWA.Tickets_Acceso pObjEntidadTicket)
        {
            try
            {
                objDatosTickets_Acceso.Agregar(pObjEntidadTicket);
            }
            catch (Exception er)
            {
                throw new Exception(er.Message);
            }
        }
    }
}
