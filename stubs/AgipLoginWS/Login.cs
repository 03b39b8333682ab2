// Stand-in for the tax agency's login web service (see Program.cs): checks one signed ticket
// request and issues the ticket answer (loginTicketResponse).
using System;
using System.Globalization;
using System.Linq;
using System.Security.Cryptography;
using System.Security.Cryptography.Pkcs;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Xml.Linq;

namespace AgipLoginWS
{
    /// <summary>
    /// Checks one base64 CMS ticket request and returns a loginTicketResponse document, throwing
    /// Rechazo with a code at the first check that fails. The CMS must verify and have one signer
    /// whose certificate is valid now. Its content must be a loginTicketRequest whose
    /// generationTime is at most ten minutes ahead, whose expirationTime has not passed, whose span
    /// is at most a day, and whose service was given to the constructor. The ticket gets a random
    /// id, lasts twelve hours, and is signed with an RSA key made for each Login instance.
    /// </summary>
    class Login
    {
        readonly string[] servicios;
        // The stand-in's own key: the sign of each ticket is its signature over the token.
        readonly RSA clave = RSA.Create();
        readonly Random azar = new Random();
        static readonly TimeSpan Tolerancia = TimeSpan.FromMinutes(10);
        static readonly TimeSpan Duracion = TimeSpan.FromHours(12);

        public Login(string[] servicios)
        {
            this.servicios = servicios;
        }

        public string LoginCms(string cmsBase64)
        {
            byte[] cms;
            try
            {
                cms = Convert.FromBase64String(cmsBase64.Trim());
            }
            catch (FormatException)
            {
                throw new Rechazo("cms.bad", "El pedido no es un CMS en base64.");
            }
            var firmado = new SignedCms();
            try
            {
                firmado.Decode(cms);
                firmado.CheckSignature(true);
            }
            catch (CryptographicException ex)
            {
                throw new Rechazo("cms.sign.invalid", "Firma del CMS invalida: " + ex.Message);
            }
            if (firmado.SignerInfos.Count != 1 || firmado.SignerInfos[0].Certificate == null)
                throw new Rechazo("cms.cert.notFound", "El CMS debe traer el certificado del firmante.");
            X509Certificate2 cert = firmado.SignerInfos[0].Certificate;
            DateTime ahora = DateTime.Now;
            if (cert.NotAfter < ahora || cert.NotBefore > ahora)
                throw new Rechazo("cms.cert.expired", "El certificado del firmante no esta vigente.");

            XElement pedido;
            try
            {
                pedido = XDocument.Parse(Encoding.UTF8.GetString(firmado.ContentInfo.Content)).Root;
            }
            catch (System.Xml.XmlException ex)
            {
                throw new Rechazo("xml.bad", "El pedido de ticket no es XML: " + ex.Message);
            }
            XElement header = pedido.Element("header");
            if (pedido.Name.LocalName != "loginTicketRequest" || header == null)
                throw new Rechazo("xml.bad", "Se esperaba loginTicketRequest con header.");
            uint uniqueId;
            DateTime desde, hasta;
            if (!uint.TryParse((string)header.Element("uniqueId"), out uniqueId))
                throw new Rechazo("xml.bad", "uniqueId invalido.");
            if (!DateTime.TryParse((string)header.Element("generationTime"), CultureInfo.InvariantCulture, DateTimeStyles.None, out desde)
                || !DateTime.TryParse((string)header.Element("expirationTime"), CultureInfo.InvariantCulture, DateTimeStyles.None, out hasta))
                throw new Rechazo("xml.bad", "generationTime o expirationTime invalidos.");
            if (desde > ahora + Tolerancia)
                throw new Rechazo("xml.generationTime.invalid", "generationTime posterior a la hora del servidor.");
            if (hasta < ahora)
                throw new Rechazo("xml.expirationTime.expired", "El pedido de ticket esta vencido.");
            if (hasta - desde > TimeSpan.FromDays(1))
                throw new Rechazo("xml.expirationTime.invalid", "El pedido de ticket no puede valer mas de un dia.");
            string servicio = (string)pedido.Element("service");
            if (!servicios.Contains(servicio))
                throw new Rechazo("wsn.unavailable", "El servicio " + servicio + " no existe o no esta disponible.");

            // The ticket.
            uint id;
            lock (azar)
                id = (uint)azar.Next(1, int.MaxValue);
            DateTime vence = ahora + Duracion;
            string formato = "yyyy-MM-ddTHH:mm:ss.fffzzz";
            var sso = new XElement("sso", new XAttribute("version", "2.0"),
                new XElement("id", new XAttribute("src", "CN=LoginWS stand-in"), new XAttribute("dst", servicio),
                    new XAttribute("unique_id", id),
                    new XAttribute("gen_time", ahora.ToString(formato, CultureInfo.InvariantCulture)),
                    new XAttribute("exp_time", vence.ToString(formato, CultureInfo.InvariantCulture))),
                new XElement("operation", new XAttribute("type", "login"),
                    new XElement("login", new XAttribute("entity", cert.Subject), new XAttribute("service", servicio),
                        new XAttribute("uid", cert.Subject), new XAttribute("authmethod", "cms"))));
            byte[] tokenBytes = Encoding.UTF8.GetBytes(sso.ToString(SaveOptions.DisableFormatting));
            string token = Convert.ToBase64String(tokenBytes);
            string sign = Convert.ToBase64String(clave.SignData(tokenBytes, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1));

            var respuesta = new XElement("loginTicketResponse", new XAttribute("version", "1.0"),
                new XElement("header",
                    new XElement("source", "CN=LoginWS stand-in"),
                    new XElement("destination", cert.Subject),
                    new XElement("uniqueId", id),
                    new XElement("generationTime", ahora.ToString(formato, CultureInfo.InvariantCulture)),
                    new XElement("expirationTime", vence.ToString(formato, CultureInfo.InvariantCulture))),
                new XElement("credentials",
                    new XElement("token", token),
                    new XElement("sign", sign)));
            return "<?xml version=\"1.0\" encoding=\"UTF-8\" standalone=\"yes\"?>" + respuesta.ToString(SaveOptions.DisableFormatting);
        }
    }
}
