/*
 * Holds the outcome of one web service call: a success flag, error type, code and message, the
 * company Cuit, a comprobante number, a file name, an integrity code and three remito strings.
 * Each property is a direct get/set over its private field, so any mix of success flag and error
 * fields can be stored together, and nothing here keeps them consistent.
 */
namespace CapaEntidades_COTWs
{
    public class Respuesta_WSCOT
    {
        /// <summary>
        /// This field is false until set, so an instance whose flag was never assigned reads as not
        /// approved.
        /// </summary>
        private bool flag_AprobacionExitosa;
        private string error_TipoError;
        /// <summary>
        /// Error_CodigoError is 0 and the error strings are null until assigned.
        /// </summary>
        private int error_CodigoError;
        private string error_MensajeError;
        private long cuitEmpresa;
        /// <summary>
        /// NumeroComprobante is long while Cbtes.Comprobante_Nro is int, so copying this value into
        /// that one needs an explicit cast that overflows for values above int.MaxValue.
        /// </summary>
        private long numeroComprobante;
        private string nombreArchivo;
        private string codigoIntegridad;
        private string remito_NumeroUnico;
        private string remito_Procesado;
        private string remito_COT; 

        public bool Flag_AprobacionExitosa
        {
            get { return flag_AprobacionExitosa; }
            set { flag_AprobacionExitosa = value; }
        }
        public string Error_TipoError
        {
            get { return error_TipoError; }
            set { error_TipoError = value; }
        }
        public int Error_CodigoError
        {
            get { return error_CodigoError; }
            set { error_CodigoError = value; }
        }
        public string Error_MensajeError
        {
            get { return error_MensajeError; }
            set { error_MensajeError = value; }
        }
        public long CuitEmpresa
        {
            get { return cuitEmpresa; }
            set { cuitEmpresa = value; }
        }
        public long NumeroComprobante
        {
            get { return numeroComprobante; }
            set { numeroComprobante = value; }
        }
        public string NombreArchivo
        {
            get { return nombreArchivo; }
            set { nombreArchivo = value; }
        }
        public string CodigoIntegridad
        {
            get { return codigoIntegridad; }
            set { codigoIntegridad = value; }
        }
        public string Remito_NumeroUnico
        {
            get { return remito_NumeroUnico; }
            set { remito_NumeroUnico = value; }
        }
        public string Remito_Procesado
        {
            get { return remito_Procesado; }
            set { remito_Procesado = value; }
        }
        public string Remito_COT
        {
            get { return remito_COT; }
            set { remito_COT = value; }
        }
    }
}
