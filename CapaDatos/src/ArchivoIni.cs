/*
 * Writes a response file of four '\n'-separated lines: a section header, then error code, error
 * description and credential number, each prefixed by a label from the entity ArchivoIni.
 */
using System.IO;

using CapaEntidades;

namespace CapaDatos
{
	public class ArchivoIni
	{
		public void GrabarIni(string pNombreArchivo, string pCodigoError, string pDescripcionError
		                      ,string pNroCredencial)
		{	
			CapaEntidades.ArchivoIni vObjArchivoIni = new CapaEntidades.ArchivoIni();
			// This StreamWriter constructor replaces any existing file at the path rather than
			// appending.
			StreamWriter sw = new StreamWriter(pNombreArchivo);
			string NuevoContenido = 
				vObjArchivoIni.seccionRespuesta + '\n' +
					vObjArchivoIni.item_Cod_Error + pCodigoError + '\n' +
					vObjArchivoIni.item_Descrip_Error + pDescripcionError + '\n' + 
					vObjArchivoIni.item_Tag + pNroCredencial;
				
		
			sw.WriteLine(NuevoContenido);
			sw.Close();
		}
	}
}
