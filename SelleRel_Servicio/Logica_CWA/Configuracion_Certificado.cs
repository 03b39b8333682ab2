/*
 * Hands the request for the stored certificate configuration to the data layer and returns its
 * result; any failure is rethrown as a plain Exception carrying only the original message.
 */
using System;

namespace Logica_CWA
{
    public class Configuracion_Certificado
    {
        Datos_CWA.Configuracion_Certificado objDatosConfiguracion = new Datos_CWA.Configuracion_Certificado();

        /*Método para Traer la configuración del certificado*/
        public Entidades_CWA.Configuracion_Certificado TraerConfiguracion()
        {
            Entidades_CWA.Configuracion_Certificado vResultado = new Entidades_CWA.Configuracion_Certificado();
            try
            {
                vResultado = objDatosConfiguracion.TraerConfiguracion();
            }
            catch (Exception er)
            {
                throw new Exception(er.Message);
            }
            return vResultado;
        }
    }
}
