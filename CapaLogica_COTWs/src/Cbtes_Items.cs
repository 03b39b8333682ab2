/*
 * Loads the items belonging to one transaction id by delegating to the data layer and returns that
 * list as is.
 */
using System;
using System.Collections.Generic;
using CapaEntidades_COTWs;
using CapaDatos_COTWs;

namespace CapaLogica_COTWs
{
    public class Cbtes_Items
    {
        CapaDatos_COTWs.Cbtes_Items ObjDatosCbtes_Items = new CapaDatos_COTWs.Cbtes_Items();

        /*Método para Traer todos los items de un remito*/
        public List<CapaEntidades_COTWs.Cbtes_Items> TraerItems(int pId_Trans)
        {
            List<CapaEntidades_COTWs.Cbtes_Items> vResultado = new List<CapaEntidades_COTWs.Cbtes_Items>();
            try
            {
                // No check is made on pId_Trans here, so zero or negative ids reach the data layer
                // unchanged.
                vResultado = ObjDatosCbtes_Items.TraerItems(pId_Trans);
            }
            catch (Exception er)
            {
                throw new Exception(er.Message);
            }
            return vResultado;
        }

    }
}
