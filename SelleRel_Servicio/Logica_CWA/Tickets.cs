using System;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Xml.Linq;

namespace Logica_CWA
{
    /// <summary>
    /// Obtains an access ticket from the login web service: builds the ticket request
    /// (loginTicketRequest), signs it with the configured certificate, sends it (loginCms) and
    /// reads token, sign and expiry from the answer (loginTicketResponse).
    /// </summary>
    public class Tickets
    {
        /// <summary>
        /// The request is valid from ten minutes before to ten minutes after now.
        /// </summary>
        const int MINUTOS_VALIDEZ_PEDIDO = 10;

        /// <summary>
        /// Returns the ticket with the request number, the answer's unique id, dates, token and
        /// sign; CUIT, approval type, machine and user are left to the caller. A refusal of the
        /// service, or a certificate that cannot sign, is thrown as an exception.
        /// </summary>
        public Entidades_CWA.Tickets_Acceso Gestionar_TA(Entidades_CWA.CertificadosX509 pCertificado, uint pNroPeticion)
        {
            Entidades_CWA.Tickets_Acceso objTicket = new Entidades_CWA.Tickets_Acceso();
            try
            {
                Entidades_CWA.Configuracion_Certificado objConfiguracion = new Configuracion_Certificado().TraerConfiguracion();
                CertificadosX509 objCertificados = new CertificadosX509();

                string pedido = GenerarPedidoTA(pNroPeticion, pCertificado.IdServicioNegocio, DateTime.Now);
                byte[] firmado = objCertificados.FirmarCMS(Encoding.UTF8.GetBytes(pedido), objCertificados.CargarCertificado(objConfiguracion));

                string respuesta = new Datos_CWA.LoginWS().loginCms(pCertificado.UrlWsaaWsdl, Convert.ToBase64String(firmado));

                XDocument doc = XDocument.Parse(respuesta);
                XElement header = doc.Descendants("header").First();
                XElement credentials = doc.Descendants("credentials").First();
                objTicket.Id_Ticket_Peticion = pNroPeticion;
                objTicket.Id_Ticket_Respuesta = Convert.ToUInt32((string)header.Element("uniqueId"));
                objTicket.Fecha_Generacion = DateTime.Parse((string)header.Element("generationTime"), CultureInfo.InvariantCulture);
                objTicket.Fecha_Expiracion = DateTime.Parse((string)header.Element("expirationTime"), CultureInfo.InvariantCulture);
                objTicket.Token = (string)credentials.Element("token");
                objTicket.Sign = (string)credentials.Element("sign");
            }
            catch (Exception er)
            {
                throw new Exception(er.Message);
            }
            return objTicket;
        }

        /// <summary>
        /// The ticket request: its number, the window in which it is valid and the business service.
        /// </summary>
        public string GenerarPedidoTA(uint pNroPeticion, string pIdServicioNegocio, DateTime pAhora)
        {
            XDocument pedido = new XDocument(
                new XDeclaration("1.0", "UTF-8", null),
                new XElement("loginTicketRequest", new XAttribute("version", "1.0"),
                    new XElement("header",
                        new XElement("uniqueId", pNroPeticion),
                        new XElement("generationTime", pAhora.AddMinutes(-MINUTOS_VALIDEZ_PEDIDO).ToString("yyyy-MM-ddTHH:mm:sszzz", CultureInfo.InvariantCulture)),
                        new XElement("expirationTime", pAhora.AddMinutes(MINUTOS_VALIDEZ_PEDIDO).ToString("yyyy-MM-ddTHH:mm:sszzz", CultureInfo.InvariantCulture))),
                    new XElement("service", pIdServicioNegocio)));
            return pedido.Declaration + pedido.ToString(SaveOptions.DisableFormatting);
        }
    }
}
