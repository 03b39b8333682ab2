using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Xml.Linq;

namespace Datos_CWA
{
    /// <summary>
    /// Calls the login web service (SOAP 1.1 operation loginCms) with a signed ticket request and
    /// returns the ticket answer (the loginTicketResponse XML) it sends back.
    /// </summary>
    public class LoginWS
    {
        static readonly XNamespace Soap = "http://schemas.xmlsoap.org/soap/envelope/";

        /// <summary>
        /// pUrlWsdl is the service's WSDL address; the call goes to the same address without
        /// "?wsdl". A SOAP fault comes back as an exception carrying its code and text.
        /// </summary>
        public string loginCms(string pUrlWsdl, string pCmsFirmadoBase64)
        {
            string url = pUrlWsdl;
            int q = url.IndexOf("?wsdl", StringComparison.OrdinalIgnoreCase);
            if (q >= 0)
                url = url.Substring(0, q);

            XDocument sobre = new XDocument(
                new XElement(Soap + "Envelope",
                    new XAttribute(XNamespace.Xmlns + "soapenv", Soap.NamespaceName),
                    new XElement(Soap + "Body",
                        new XElement("loginCms", new XElement("in0", pCmsFirmadoBase64)))));
            byte[] datos = Encoding.UTF8.GetBytes(sobre.ToString(SaveOptions.DisableFormatting));

            string respuesta;
            try
            {
                HttpWebRequest pedido = (HttpWebRequest)WebRequest.Create(url);
                pedido.Method = "POST";
                pedido.ContentType = "text/xml; charset=utf-8";
                pedido.Headers.Add("SOAPAction", "\"\"");
                pedido.ContentLength = datos.Length;
                using (Stream s = pedido.GetRequestStream())
                    s.Write(datos, 0, datos.Length);

                HttpWebResponse rta;
                try
                {
                    rta = (HttpWebResponse)pedido.GetResponse();
                }
                catch (WebException exWeb)
                {
                    // A SOAP fault arrives with status 500: read it from the body.
                    if (exWeb.Response == null)
                        throw;
                    rta = (HttpWebResponse)exWeb.Response;
                }
                using (rta)
                using (StreamReader r = new StreamReader(rta.GetResponseStream(), Encoding.UTF8))
                    respuesta = r.ReadToEnd();

                XDocument doc = XDocument.Parse(respuesta);
                XElement fault = doc.Descendants(Soap + "Fault").FirstOrDefault();
                if (fault != null)
                {
                    throw new Exception("SOAP FAULT: " + (string)fault.Element("faultcode") + ". " + (string)fault.Element("faultstring"));
                }
                XElement retorno = doc.Descendants().FirstOrDefault(e => e.Name.LocalName == "loginCmsReturn");
                if (retorno == null)
                {
                    throw new Exception("La respuesta no contiene loginCmsReturn.");
                }
                return retorno.Value;
            }
            catch (Exception ex)
            {
                throw new Exception("EXCEPCION GRAL: LIBRERIA: Datos_CWA.dll. CLASE: LoginWS. METODO: loginCms(). DETALLE: " + ex.Message);
            }
        }
    }
}
