/*
 * Appends one timestamped error message to a text log file, creating the file if it does not
 * exist.
 */
using System;
using System.IO;

namespace Datos_VALVATOR
{
    public class ArchLog
    {
        public void GrabarLog(string pNombreArchivo, string pDescripcionError)
        {
            StreamWriter archivo = File.AppendText(pNombreArchivo);
            string mensaje;
            // The explicit "\n" plus WriteLine's own line terminator leaves a blank line after
            // each entry.
            mensaje = DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss") + " " + pDescripcionError + "\n";

            try
            {
                archivo.WriteLine(mensaje);
            }
            catch (Exception)
            {
                // Only write failures are rewrapped here, and the original exception is not kept.
                throw new Exception("ERROR: Capa: DATOS. Clase: ARCHLOG. Método: GRABARLOG(" + pNombreArchivo + ", " + pDescripcionError + "). Excepcion: Exception");
            }
            finally
            {
                archivo.Close();
            }
        }
    }
}
