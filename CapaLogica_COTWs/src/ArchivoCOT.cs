/*
 * Builds the file text for a voucher and company by handing both entities to the data-layer
 * generator and returning its string unchanged.
 */
using System;
using CapaEntidades_COTWs;
using CapaDatos_COTWs;

namespace CapaLogica_COTWs
{
    public class ArchivoCOT
    {
        CapaDatos_COTWs.ArchivoCOT objDatosArchCOT = new CapaDatos_COTWs.ArchivoCOT();

        /*Método para generar un Archivo COT*/
        public string generarArchivoCOT(CapaEntidades_COTWs.Cbtes pObjEntidadCbte, CapaEntidades_COTWs.Empresas pEmpresa)
        {
            string vRetorno = "";

            try
            {
                vRetorno = objDatosArchCOT.generarArchivoCOT(pObjEntidadCbte, pEmpresa);
            }
            catch (Exception er)
            {
                // The empty default is never returned on failure; the caller gets a new Exception
                // that holds just the message.
                throw new Exception(er.Message);
            }

            return vRetorno;
        }

    }
}
