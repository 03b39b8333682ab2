namespace CapaEntidades
{
    /// <summary>
    /// The member names are the error codes themselves, so renaming a member changes the codes
    /// returned to the caller.
    /// </summary>
    public enum CodErrores
    {
        ERRSND,//Error enviar comando a impresora / ERR_TCP_SEND
        ERRREC,//Error al recibir respuesta de impresora / ERR_TCP_RECEIVE
        ERRLEE,//Error al leer respuesta SmartCard / ERR_USB_READ
        ERRSLE,//Error al ver si se pudo abrir o no el lector SmartCard / ERR_USB_SINLECTOR
        ERRPNS,//Error al verificar que el protocolo de la SmartCard soporte MiFare 13,56Mhz / ERR_USB_PROTOCOLONOSOPORTADO
        ERRBVA,//Error al verificar que la bandeja de entrada de la impresora tiene credenciales / ERR_IMP_BANDEJAVACIA
        ERROCU,//Error al verificar que la impresora este libre / ERR_IMP_OCUPADA
        /// <summary>
        /// Catch-all for failures that match no code above.
        /// </summary>
        ERROTR,//Error no identificado
    }
}
