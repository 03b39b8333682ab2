/*
 * Sends a remito file text together with its WebServiceCOT entity to the data layer for approval
 * and returns the response entity it produces.
 */
using System;
using CapaEntidades_COTWs;
using CapaDatos_COTWs;

namespace CapaLogica_COTWs
{
    public class WebServiceCOT
    {
        CapaDatos_COTWs.WebServiceCOT ObjDatosWebServiceCOT = new CapaDatos_COTWs.WebServiceCOT();

        /*Método para EnviarRemitoAAprobar*/
        public CapaEntidades_COTWs.Respuesta_WSCOT EnviarRemitoAAprobar(CapaEntidades_COTWs.WebServiceCOT pObjEntidadesWebServiceCOT, string pArchivoRemito)
        {
            CapaEntidades_COTWs.Respuesta_WSCOT vResultado = new CapaEntidades_COTWs.Respuesta_WSCOT();

            try
            {
                vResultado = ObjDatosWebServiceCOT.EnviarRemitoAAprobar(pObjEntidadesWebServiceCOT, pArchivoRemito);
            }
            catch (Exception er)
            {
                // Only the message is kept, so the original exception's type and stack trace do
                // not reach the caller.
                throw new Exception(er.Message);
            }

            return vResultado;

        }

    }
}
