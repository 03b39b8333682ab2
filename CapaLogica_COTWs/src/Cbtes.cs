/*
 * Thin wrapper over the data-layer Cbtes object: one method fetches the list of remitos pending
 * approval, and two others record an approved or annulled state for a given entity. None of them
 * validates input; each forwards the call and rewraps any exception as a plain Exception carrying
 * only its message.
 */
using System;
using System.Collections.Generic;
using CapaEntidades_COTWs;
using CapaDatos_COTWs;

namespace CapaLogica_COTWs
{
    public class Cbtes
    {
        /// <summary>
        /// One data-layer instance is created per logic object and shared by all three methods.
        /// </summary>
        CapaDatos_COTWs.Cbtes objDatosCbtes = new CapaDatos_COTWs.Cbtes();

        /*Método para TraerTodosRemitosPendientesAprobacion*/
        public List<CapaEntidades_COTWs.Cbtes> TraerTodosRemitosPendientesAprobacion()
        {
            List<CapaEntidades_COTWs.Cbtes> vResultado = new List<CapaEntidades_COTWs.Cbtes>();
            try
            {
                vResultado = objDatosCbtes.TraerTodosRemitosPendientesAprobacion();
            }
            catch (Exception er)
            {
                // Because the catch rethrows, the empty starting list is never returned on
                // failure, so callers get an exception rather than an empty result.
                throw new Exception(er.Message);
            }
            return vResultado;

        }

        /*Método para ActualizarRemitoAprobado*/
        public void ActualizarRemitoAprobado(CapaEntidades_COTWs.Cbtes pObjEntidadesCbtes)
        {
            try
            {
                objDatosCbtes.ActualizarRemitoAprobado(pObjEntidadesCbtes);
            }
            catch (Exception er)
            {
                throw new Exception(er.Message);
            }

        }

        /*Método para ActualizarRemitoAnulado*/
        public void ActualizarRemitoAnulado(CapaEntidades_COTWs.Cbtes pObjEntidadesCbtes)
        {
            try
            {
                objDatosCbtes.ActualizarRemitoAnulado(pObjEntidadesCbtes);
            }
            catch (Exception er)
            {
                throw new Exception(er.Message);
            }

        }

    }
}
