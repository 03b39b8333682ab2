/*
 * Sends a remito file to a COT web service as a POST request and turns the XML reply into a
 * Respuesta_WSCOT. EnviarRemitoAAprobar builds the request from the entity's URL and credentials,
 * sends the file, and calls GenerarArchivo_LogRta before parsing, so the raw reply is saved even
 * when it is not valid XML. It then fills either the error fields or the approval fields of the
 * response. Failures while sending, logging or parsing come back as a general Exception whose text
 * names the method.
 */
using CapaEntidades_COTWs;
using RestSharp;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace CapaDatos_COTWs
{
    public class WebServiceCOT
    {
        /// <summary>
        /// Flag_AprobacionExitosa ends true only when the reply has no TBError element and every
        /// validacionesRemitos entry reports procesado "SI". pArchivoRemito is a file path: the
        /// file is uploaded and also names the log file.
        /// </summary>
        public Respuesta_WSCOT EnviarRemitoAAprobar(CapaEntidades_COTWs.WebServiceCOT pObjEntidadesWebServiceCOT, string pArchivoRemito)
        {
            Respuesta_WSCOT objRtaWebServiceCOT = new Respuesta_WSCOT();
            string xml;

            var client = new RestClient(pObjEntidadesWebServiceCOT.URL);
            client.Timeout = -1;
            var request = new RestRequest(Method.POST);

            request.Parameters.Clear();
            // TipoValidacion decides which credentials go with the file. "ARBA" sends user and
            // password, "AGIP" sends sign and token, and any other value sends the file alone.
            if (pObjEntidadesWebServiceCOT.TipoValidacion == "ARBA")
            {
                request.AddParameter("user", pObjEntidadesWebServiceCOT.User);
                request.AddParameter("password", pObjEntidadesWebServiceCOT.Password);
            }
            if (pObjEntidadesWebServiceCOT.TipoValidacion == "AGIP")
            {
                request.AddParameter("sign", pObjEntidadesWebServiceCOT.Sign);
                request.AddParameter("token", pObjEntidadesWebServiceCOT.Token);
            }
            request.AddFile("file", pArchivoRemito);

            try
            {
                IRestResponse response = client.Execute(request);
                xml = response.Content;

                // Logging comes before parsing, so replies that fail to parse are still kept on
                // disk.
                GenerarArchivo_LogRta(pArchivoRemito, xml);

                // An empty or non-XML reply makes Parse throw. The catch below rewraps that error.
                XDocument doc = XDocument.Parse(xml);
                List<XElement> TBCOMP = doc.Descendants("TBCOMPROBANTE").ToList();
                List<XElement> TBERROR = doc.Descendants("TBError").ToList();

                // When the reply has a TBError, only the first tipoError, codigoError and
                // mensajeError are read. A missing element causes an index error, and a
                // non-numeric codigoError causes a format error; both end in the catch.
                if (TBERROR.Count > 0)
                {
                    objRtaWebServiceCOT.Flag_AprobacionExitosa = false;
                    List<XElement> tipoError = doc.Descendants("tipoError").ToList();
                    objRtaWebServiceCOT.Error_TipoError = tipoError[0].Value.ToString();
                    List<XElement> codigoError = doc.Descendants("codigoError").ToList();
                    objRtaWebServiceCOT.Error_CodigoError = Convert.ToInt32(codigoError[0].Value);
                    List<XElement> mensajeError = doc.Descendants("mensajeError").ToList();
                    objRtaWebServiceCOT.Error_MensajeError = mensajeError[0].Value.ToString();
                }
                else
                {
                    objRtaWebServiceCOT.Flag_AprobacionExitosa = true;
                    List<XElement> cuitEmpresa = doc.Descendants("cuitEmpresa").ToList();
                    // The CUIT is read as Int64, while numeroComprobante is read as Int32.
                    objRtaWebServiceCOT.CuitEmpresa = Convert.ToInt64(cuitEmpresa[0].Value);
                    List<XElement> numeroComprobante = doc.Descendants("numeroComprobante").ToList();
                    objRtaWebServiceCOT.NumeroComprobante = Convert.ToInt32(numeroComprobante[0].Value);
                    List<XElement> nombreArchivo = doc.Descendants("nombreArchivo").ToList();
                    objRtaWebServiceCOT.NombreArchivo = nombreArchivo[0].Value.ToString();
                    List<XElement> codigoIntegridad = doc.Descendants("codigoIntegridad").ToList();
                    objRtaWebServiceCOT.CodigoIntegridad = codigoIntegridad[0].Value.ToString();
                    List<XElement> validacionesRemitos = doc.Descendants("validacionesRemitos").ToList();
                    // Each entry writes over the same Remito_* fields, so the last entry's values
                    // are the ones that remain. A failed entry's flag and error fields are not
                    // reset by later entries that report "SI".
                    foreach (XElement item in validacionesRemitos)
                    {
                        List<XElement> numeroUnico = item.Descendants("numeroUnico").ToList();
                        objRtaWebServiceCOT.Remito_NumeroUnico = numeroUnico[0].Value.ToString();
                        List<XElement> procesado = item.Descendants("procesado").ToList();
                        objRtaWebServiceCOT.Remito_Procesado = procesado[0].Value.ToString();
                        if (objRtaWebServiceCOT.Remito_Procesado == "SI")
                        {
                            List<XElement> cot = item.Descendants("cot").ToList();
                            objRtaWebServiceCOT.Remito_COT = cot[0].Value.ToString();
                        }
                        else
                        {
                            // A rejected remito gets this fixed error type and code in place of
                            // values from the reply.
                            objRtaWebServiceCOT.Flag_AprobacionExitosa = false;
                            objRtaWebServiceCOT.Error_TipoError = "REMITO_MAL_CARGADO";
                            objRtaWebServiceCOT.Error_CodigoError = 666;
                            List<XElement> errores = item.Descendants("errores").ToList();
                            // codigo and descripcion are paired by position, with cuenta as the
                            // shared index. For example, codes 10 and 20 with descriptions A and B
                            // give "CODIGO ERROR: 10. Descrip: A. CODIGO ERROR: 20. Descrip: B. ".
                            // If there are fewer descripcion elements than codigo elements, an
                            // index error is thrown.
                            List<XElement> codigo = item.Descendants("codigo").ToList();
                            List<XElement> descripcion = item.Descendants("descripcion").ToList();
                            string MENSAJEERROR = "";
                            int cuenta = -1;
                            foreach (XElement item_e in codigo)
                            {
                                cuenta = cuenta + 1;
                                if (MENSAJEERROR == "")
                                {
                                    MENSAJEERROR = "CODIGO ERROR: " + codigo[cuenta].Value.ToString() + ". Descrip: " + descripcion[cuenta].Value.ToString() + ". ";
                                }
                                else
                                {
                                    MENSAJEERROR = MENSAJEERROR + "CODIGO ERROR: " + codigo[cuenta].Value.ToString() + ". Descrip: " + descripcion[cuenta].Value.ToString() + ". ";
                                }
                            }
                            objRtaWebServiceCOT.Error_MensajeError = MENSAJEERROR;
                            

                        }
                    }




                }

            }
            catch (Exception ex)
            {
                // Only the inner message is kept, prefixed with the library, class and method
                // names.
                throw new Exception("EXCEPCION GRAL: LIBRERIA: CapaDatos_COTWs.dll. CLASE: WebServiceCOT. METODO: EnviarRemitoAAprobar(). DETALLE:" + ex.Message);
            }

            return objRtaWebServiceCOT;
        }

        /// <summary>
        /// Appends the raw reply text to a file next to the sent remito.
        /// </summary>
        public void GenerarArchivo_LogRta(string pNombreArchivoEnviado, string pXml)
        {
            // For example, "remito.txt" becomes "remito.xml". If the name contains no ".txt", it
            // is left unchanged and the reply is appended to that same path.
            string nombre_logBasquet = pNombreArchivoEnviado.Replace(".txt", ".xml");
            // AppendText creates the file if needed and otherwise adds to it, so replies from
            // repeated sends of one file pile up.
            StreamWriter sw_logBasquet = File.AppendText(nombre_logBasquet);
            string textoImprimir = pXml;

            try
            {
                sw_logBasquet.WriteLine(textoImprimir);
            }
            catch (Exception ex)
            {
                throw new Exception("EXCEPCION GRAL: LIBRERIA: CapaDatos_COTWs.dll. CLASE: WebServiceCOT. METODO: GenerarArchivo_LogRta(). DETALLE:" + ex.Message);
            }
            finally
            {
                // Closing in finally releases the file even when the write throws.
                sw_logBasquet.Close();
            }
        }

    }
}
