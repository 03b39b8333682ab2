/*
 * Writes one voucher as a text file of pipe-separated records and returns the file's full path.
 * generarNombreArchivo builds the file name and obtenerRutaCarpeta builds a base\yyyy-MM\branch\
 * folder, creating any missing levels. generarArchivoCOT joins the two, removes any file already
 * at that path, and writes the records in order: a 01 company line, a 02 header from Cbtes, one 03
 * line per item from Cbtes_Items, and a closing 04 line. The base folder and the plant and door
 * numbers come from values looked up through xParametros.CF_xParam.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.IO;
using System.Globalization;

namespace CapaDatos_COTWs
{
    public class ArchivoCOT
    {
        public string generarArchivoCOT(CapaEntidades_COTWs.Cbtes pObjEntidadCbte, CapaEntidades_COTWs.Empresas pEntidadesEmpresa)
        {
            string rutaArchivoCOT = "";
            string ArchivoCot;
            string registro01 = "";
            string registro02 = "";
            string registro03 = "";
            string registro04 = "";
            Cbtes objCbte = new Cbtes();
            Cbtes_Items objItems = new Cbtes_Items();
            List<CapaEntidades_COTWs.Cbtes_Items> ListaItemsCbte = new List<CapaEntidades_COTWs.Cbtes_Items>();
            xParametros parametros = new xParametros();

            ArchivoCot = this.generarNombreArchivo(pObjEntidadCbte, pEntidadesEmpresa);
            string rutaCarpetaCOT = this.obtenerRutaCarpeta(pObjEntidadCbte);
            rutaArchivoCOT = rutaCarpetaCOT + ArchivoCot;
            // The old file is deleted first because File.AppendText would otherwise add lines to
            // it. That happens when the same voucher number is generated again on the same day.
            if (File.Exists(rutaArchivoCOT))
            {
                File.Delete(rutaArchivoCOT);
            }
            // The writer is opened before the try block so the finally block can close it. An
            // error while building the path or deleting the file escapes without the message
            // prefix.
            StreamWriter sw = File.AppendText(rutaArchivoCOT);
            try
            {
                registro01 = "01" + "|" + pEntidadesEmpresa.Cuit;
                sw.WriteLine(registro01);
                registro02 = objCbte.GenerarEncabezadoRemitoElect(pObjEntidadCbte.Id_Trans,pEntidadesEmpresa.Cuit,pEntidadesEmpresa.Razon_Social, pEntidadesEmpresa.Direccion,pEntidadesEmpresa.Cp);
                sw.WriteLine(registro02);
                // Items come back ordered by Item, and one record is written per item. An empty
                // list produces a file with only the 01, 02 and 04 lines.
                ListaItemsCbte = objItems.TraerItems(pObjEntidadCbte.Id_Trans);
                foreach (var item in ListaItemsCbte)
                {
                    registro03 = objItems.GenerarItemRemitoElect(pObjEntidadCbte.Id_Trans, item.Item);
                    sw.WriteLine(registro03);
                }
                // The closing record is fixed text and does not depend on the voucher or its
                // items.
                registro04 = "04" + "|" + "0000000001";
                sw.WriteLine(registro04);                    
            }
            catch (Exception Ex)
            {
                // When a record fails, the finally block still closes the writer, and the partly
                // written file stays at rutaArchivoCOT.
                throw new Exception("EXCEPCION GRAL: LIBRERIA: CapaDatos_COTWs.dll. CLASE: ArchivoCOT. METODO: generarArchivoCOT(). DETALLE: " + Ex.Message);
            }
            finally
            {
                sw.Close();
            }

            return rutaArchivoCOT;
        }

        public string obtenerRutaCarpeta(CapaEntidades_COTWs.Cbtes pObjEntidadCbte)
        {
            string rutaCarpetaCot = "";
            xParametros parametros = new xParametros();
            
            try
            {
                // REMITO_UBICA_PDF gives the base folder. A backslash is appended only when
                // missing, so each segment can then be joined by plain concatenation.
                string CarpetaBase = parametros.CF_xParam("REMITO_UBICA_PDF");
                
                string año = pObjEntidadCbte.Fecha.ToString("yyyy", CultureInfo.InvariantCulture);
                string mes = pObjEntidadCbte.Fecha.ToString("MM", CultureInfo.InvariantCulture);
                // {0:00000} pads the branch number to five digits, so 12 becomes "00012". Numbers
                // with more digits are kept whole.
                string sucursal = String.Format("{0:00000}", pObjEntidadCbte.Sucursal_Nro);
                
                if (CarpetaBase.EndsWith("\\"))
                {
                    rutaCarpetaCot = CarpetaBase;
                }
                else
                {
                    rutaCarpetaCot = CarpetaBase + "\\";
                }

                if (Directory.Exists(rutaCarpetaCot) == false)
                {
                    Directory.CreateDirectory(rutaCarpetaCot);
                }
                // The invariant culture and the "yyyy"/"MM" formats give the voucher's year
                // followed by a two-digit month, so March becomes "<year>-03".
                rutaCarpetaCot = rutaCarpetaCot + año + "-" + mes + "\\";

                if (Directory.Exists(rutaCarpetaCot) == false)
                {
                    Directory.CreateDirectory(rutaCarpetaCot);
                }
                rutaCarpetaCot = rutaCarpetaCot + sucursal + "\\";
                
                if (Directory.Exists(rutaCarpetaCot) == false)
                {
                    Directory.CreateDirectory(rutaCarpetaCot);
                }
            }
            catch (Exception Ex)
            {

                throw new Exception("EXCEPCION GRAL: LIBRERIA: CapaDatos_COTWs.dll. CLASE: ArchivoCOT. METODO: obtenerRutaCarpeta(). DETALLE: " + Ex.Message);
            }

            return rutaCarpetaCot;
        }

        public string generarNombreArchivo(CapaEntidades_COTWs.Cbtes pObjEntidadCbte, CapaEntidades_COTWs.Empresas pEntidadesEmpresa)
        {
            string nombreCot = "";
            string nroRem = "";
            xParametros parametros = new xParametros();
            // The plant and door values are joined with no separator between them.
            string nroPlanta = parametros.CF_xParam("COT_Nro_Planta");
            string nroPuerta = parametros.CF_xParam("COT_Nro_Puerta");

            // {0:000000} pads the voucher number to six digits, so 42 becomes "000042".
            nroRem = String.Format("{0:000000}", pObjEntidadCbte.Comprobante_Nro);

            // The name uses today's date, while the folder uses the voucher's Fecha. For example:
            // TB_<Cuit>_<plant><door>_<yyyyMMdd>_000042.txt.
            nombreCot = "TB" + "_" + pEntidadesEmpresa.Cuit + "_" + nroPlanta + nroPuerta + "_" + DateTime.Today.ToString("yyyyMMdd", CultureInfo.InvariantCulture) + "_" + nroRem;
            nombreCot += ".txt";

            return nombreCot;
        }
    }
}
