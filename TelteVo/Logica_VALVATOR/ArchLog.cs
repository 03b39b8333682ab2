namespace Logica_VALVATOR
{
    public class ArchLog
    {
        /// <summary>
        /// Logging is passed straight to the data layer's ArchLog.
        /// </summary>
        public void GrabarLog(string pNombreArchivo, string pDescripcionError)
        {
            Datos_VALVATOR.ArchLog objDatosArchLog = new Datos_VALVATOR.ArchLog();

            objDatosArchLog.GrabarLog(pNombreArchivo, pDescripcionError);
        }
    }
}
