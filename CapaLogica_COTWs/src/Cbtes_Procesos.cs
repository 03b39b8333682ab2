/*
 * Adds a voucher entity to the process records through the data layer, returns nothing, and
 * rethrows any failure as a plain Exception with the original message.
 */
using System;
using CapaEntidades_COTWs;
using CapaDatos_COTWs;

namespace CapaLogica_COTWs
{
    public class Cbtes_Procesos
    {
        CapaDatos_COTWs.Cbtes_Procesos objDatosCbtes_Procesos = new CapaDatos_COTWs.Cbtes_Procesos();

        /*Método para Agregar Comprobantes en Cbtes_Procesos*/
        public void Agregar(CapaEntidades_COTWs.Cbtes pObjEntidadCbtes)
        {
            try
            {
                objDatosCbtes_Procesos.Agregar(pObjEntidadCbtes);
            }
            catch (Exception er)
            {
                throw new Exception(er.Message);
            }
        }
    }
}
