/*
 * Fetches the active access ticket by delegating to the data layer and returns its entity
 * unchanged, adding nothing but the rethrow of any failure as a plain exception.
 */
using System;
using CapaEntidades_COTWs;
using CapaDatos_COTWs;

namespace CapaLogica_COTWs
{
    public class AR_AGIP_WS_Tickets_Acceso
    {
        CapaDatos_COTWs.AR_AGIP_WS_Tickets_Acceso objDatosTickets_Acceso = new CapaDatos_COTWs.AR_AGIP_WS_Tickets_Acceso();

        public CapaEntidades_COTWs.AR_AGIP_WS_Tickets_Acceso TraerTicketActivo()
        {
            CapaEntidades_COTWs.AR_AGIP_WS_Tickets_Acceso pObjEntidadTickets_Acceso = new CapaEntidades_COTWs.AR_AGIP_WS_Tickets_Acceso();

            try
            {
                pObjEntidadTickets_Acceso = objDatosTickets_Acceso.TraerTicketActivo();
            }
            catch (Exception er)
            {
                // Only the message text survives, so callers receive a base Exception and cannot
                // catch by the original type.
                throw new Exception(er.Message);
            }

            return pObjEntidadTickets_Acceso;
        }
    }
}
