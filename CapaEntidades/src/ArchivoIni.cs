/*
 * Holds fixed message texts as public fields: Spanish error descriptions for printer TCP traffic,
 * the USB smart card reader, printer tray and busy states, and unknown failures, plus an INI-style
 * section header and key prefixes for writing a response.
 */
namespace CapaEntidades
{
    public class ArchivoIni
    {
        /// <summary>
        /// These are instance fields, not constants, so any instance can overwrite them, while each
        /// new instance starts with these texts.
        /// </summary>
        public string descrErrorCmd_TCP_Enviar = "ERROR: Al enviar Comando TCP. Revise la IP/Puerto de la Impresora Evolis Primacy";
        public string descrErrorCmd_TCP_Recibir = "ERROR: Al recibir Comando TCP. Revise la IP/Puerto de la Impresora Evolis Primacy";

        public string descrErrorCmd_USB_Leer = "ERROR: Al leer tarj. Revise que el cable USB este conectado y el driver del Módulo HID Omnkey instalado";
        public string descrErrorCmd_USB_SinLector = "ERROR: No se pudo encontrar un Lector SmartCard. Revise que el cable USB este conectado y el driver del Módulo HID Omnkey instalado";
        public string descrErrorCmd_USB_ProtMifareNoSoportado = "ERROR: Protocolo SmartCard NO soportado. Verifique que las credenciales sean MiFare 13,56Mhz";

        public string descrErrorCmd_IMP_BandejaVacia = "ERROR: La Bandeja de entrada de la impresora no tiene credenciales. Carguela.";
        public string descrErrorCmd_IMP_Ocupada = "ATENCIÓN: La impresora está ocupada con otra tarea...";   

        public string descrErrorCmd_Otros = "ERROR: Se ha producido un error desconocido. Contactese con TalviVex S.A.";

        //SECCIÓN DE RESPUESTA
        public string seccionRespuesta = "[Respuesta]";
        /// <summary>
        /// Each key prefix already ends in '=', so appending a value gives a full key=value line,
        /// e.g. Err_Code= plus 5 gives Err_Code=5.
        /// </summary>
        public string item_Cod_Error = "Err_Code=";
        public string item_Descrip_Error = "Err_Descr=";
        public string item_Tag = "Tag=";
    }
}
