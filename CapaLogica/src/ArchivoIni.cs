/*
 * Links error codes to their texts and hands error records to the data layer. ConexionTCP and
 * Omnkey521 return CodErrores names as strings. devolverCodError turns such a string into the
 * enum, and devolverDescripcionError turns the enum into text, so "ERRBVA" becomes
 * CodErrores.ERRBVA and then descrErrorCmd_IMP_BandejaVacia. GrabarIni passes a file name, error
 * code, description and credential number unchanged to CapaDatos.ArchivoIni. No state is kept
 * between calls.
 */
using System.Net.Sockets;
using CapaEntidades;
using CapaDatos;

namespace CapaLogica
{
    public class ArchivoIni
    {
        public void GrabarIni(string pNombreArchivo, string pCodigoError, string pDescripcionError, string pNroCredencial)
        {
            // A new data-layer instance is built on each call, and nothing here catches
            // exceptions, so any failure while writing reaches the caller unchanged.
            CapaDatos.ArchivoIni objDatosArchivoIni = new CapaDatos.ArchivoIni();

            objDatosArchivoIni.GrabarIni(pNombreArchivo, pCodigoError, pDescripcionError, pNroCredencial);
        }

        /// <summary>
        /// Maps the six-letter codes to CodErrores. Matching is exact and case-sensitive, so
        /// "errsnd", a null or any unknown code falls through to ERROTR.
        /// </summary>
        public CodErrores devolverCodError(string pCodError)
        {
            // Every branch below reassigns this start value, so only the default branch decides
            // the unknown case.
            CodErrores error = CodErrores.ERROTR;

            switch(pCodError)
            {
                case "ERRSND": error = CodErrores.ERRSND;
                    break;
                case "ERRREC": error = CodErrores.ERRREC;
                    break;
                case "ERRLEE": error = CodErrores.ERRLEE;
                    break;
                case "ERRSLE": error = CodErrores.ERRSLE;
                    break;
                case "ERRPNS": error = CodErrores.ERRPNS;
                    break;
                case "ERRBVA": error = CodErrores.ERRBVA;
                    break;
                case "ERROCU": error = CodErrores.ERROCU;
                    break;
                default: error = CodErrores.ERROTR;
                    break;
            }

            return error;
        }

        /// <summary>
        /// Every CodErrores value yields a description. Values without their own case, including
        /// ERROTR, get descrErrorCmd_Otros.
        /// </summary>
        public string devolverDescripcionError(CodErrores pCodError)
        {
            string descripcion = "";
            // The descriptions are read from fields of a fresh entity object, so each call returns
            // the texts that object holds when it is created.
            CapaEntidades.ArchivoIni objEntidadesArchivoIni = new CapaEntidades.ArchivoIni();

            switch (pCodError)
            {
                case CodErrores.ERRSND: descripcion = objEntidadesArchivoIni.descrErrorCmd_TCP_Enviar;
                    break;
                case CodErrores.ERRREC: descripcion = objEntidadesArchivoIni.descrErrorCmd_TCP_Recibir;
                    break;
                case CodErrores.ERRLEE: descripcion = objEntidadesArchivoIni.descrErrorCmd_USB_Leer;
                    break;
                case CodErrores.ERRSLE: descripcion = objEntidadesArchivoIni.descrErrorCmd_USB_SinLector;
                    break;
                case CodErrores.ERRPNS: descripcion = objEntidadesArchivoIni.descrErrorCmd_USB_ProtMifareNoSoportado;
                    break;
                case CodErrores.ERRBVA: descripcion = objEntidadesArchivoIni.descrErrorCmd_IMP_BandejaVacia;
                    break;
                case CodErrores.ERROCU: descripcion = objEntidadesArchivoIni.descrErrorCmd_IMP_Ocupada;
                    break;
                default: descripcion = objEntidadesArchivoIni.descrErrorCmd_Otros;
                    break;
            }

            return descripcion;
        }
    }
}
