using System.Net.Sockets;
using CapaEntidades;
using CapaDatos;

namespace CapaLogica
{
    public class ArchivoIni
    {
        /// <summary>
        /// Saving is passed straight to the data layer's ArchivoIni; this logic-layer class adds no
        /// checks before the write.
        /// </summary>
        public void GrabarIni(string pNombreArchivo, string pCodigoError, string pDescripcionError, string pNroCredencial)
        {
            CapaDatos.ArchivoIni objDatosArchivoIni = new CapaDatos.ArchivoIni();

            objDatosArchivoIni.GrabarIni(pNombreArchivo, pCodigoError, pDescripcionError, pNroCredencial);
        }

        /// <summary>
        /// Maps the six-letter codes to CodErrores. Matching is exact and case-sensitive, so
        /// "errsnd", a null or any unknown code falls through to Otros.
        /// </summary>
        public CodErrores devolverCodError(string pCodError)
        {
            CodErrores error = CodErrores.Otros;

            // A null pCodError does not throw here; it simply matches no case and reaches the
            // default.
            switch(pCodError)
            {
                case "ERRSND": error = CodErrores.TCP_Enviar;
                    break;
                case "ERRREC": error = CodErrores.TCP_Recibir;
                    break;
                case "ERRLEE": error = CodErrores.USB_Leer;
                    break;
                case "ERRSLE": error = CodErrores.USB_SinLector;
                    break;
                case "ERRPNS": error = CodErrores.USB_ProtMifareNoSoportado;
                    break;
                case "ERRBVA": error = CodErrores.IMP_BandejaVacia;
                    break;
                case "ERROCU": error = CodErrores.IMP_Ocupada;
                    break;
                default: error = CodErrores.Otros;
                    break;
            }

            return error;
        }

        /// <summary>
        /// Every CodErrores value yields a description. Values without their own case, including
        /// Otros, get descrErrorCmd_Otros.
        /// </summary>
        public string devolverDescripcionError(CodErrores pCodError)
        {
            string descripcion = "";
            // A fresh entity instance is built on each call, so descriptions are read from
            // whatever that instance holds at construction.
            CapaEntidades.ArchivoIni objEntidadesArchivoIni = new CapaEntidades.ArchivoIni();

            switch (pCodError)
            {
                case CodErrores.TCP_Enviar: descripcion = objEntidadesArchivoIni.descrErrorCmd_TCP_Enviar;
                    break;
                case CodErrores.TCP_Recibir: descripcion = objEntidadesArchivoIni.descrErrorCmd_TCP_Recibir;
                    break;
                case CodErrores.USB_Leer: descripcion = objEntidadesArchivoIni.descrErrorCmd_USB_Leer;
                    break;
                case CodErrores.USB_SinLector: descripcion = objEntidadesArchivoIni.descrErrorCmd_USB_SinLector;
                    break;
                case CodErrores.USB_ProtMifareNoSoportado: descripcion = objEntidadesArchivoIni.descrErrorCmd_USB_ProtMifareNoSoportado;
                    break;
                case CodErrores.IMP_BandejaVacia: descripcion = objEntidadesArchivoIni.descrErrorCmd_IMP_BandejaVacia;
                    break;
                case CodErrores.IMP_Ocupada: descripcion = objEntidadesArchivoIni.descrErrorCmd_IMP_Ocupada;
                    break;
                default: descripcion = objEntidadesArchivoIni.descrErrorCmd_Otros;
                    break;
            }

            return descripcion;
        }
    }
}
