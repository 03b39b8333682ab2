/*
 * Retrieves a company's data by id through the data layer, and the caller receives that result
 * rather than the default entity created first.
 */
using System;
using CapaEntidades_COTWs;
using CapaDatos_COTWs;

namespace CapaLogica_COTWs
{
    public class Empresas
    {
        CapaDatos_COTWs.Empresas ObjDatosEmpresas = new CapaDatos_COTWs.Empresas();

        /*Método para Obtener los datos de Empresa*/
        public CapaEntidades_COTWs.Empresas ObtenerDatosEmpresa(int pId_Empresa)
        {
            CapaEntidades_COTWs.Empresas pObjEntidadEmpresa = new CapaEntidades_COTWs.Empresas();

            try
            {
                pObjEntidadEmpresa = ObjDatosEmpresas.ObtenerDatosEmpresa(pId_Empresa);
            }
            catch (Exception er)
            {
                // On failure the exception is rethrown, so the default entity never leaves this
                // method.
                throw new Exception(er.Message);
            }

            return pObjEntidadEmpresa;
        }
    }
}
