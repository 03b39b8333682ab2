using System;
using CapaEntidades_COTWs;
using CapaDatos_COTWs;

namespace CapaLogica_COTWs
{
    public class xParametros
    {
        CapaDatos_COTWs.xParametros ObjDatosxParametros = new CapaDatos_COTWs.xParametros();

        /*Método utilizado para Obtener el Valor de un Parámetro a través de su Id_Parametro.*/
        public string CF_xParam(string pIdParametro)
        {
            // On a failed lookup an exception is thrown, so the empty initial value is never
            // returned from an error.
            string vResultado = "";
            try
            {
                vResultado = ObjDatosxParametros.CF_xParam(pIdParametro);
            }
            catch (Exception er)
            {
                throw new Exception(er.Message);
            }
            return vResultado;
        }


    }
}
