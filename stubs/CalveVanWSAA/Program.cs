// Stand-in for CalveVanWSAA.exe, the outside tool the invoice approval program starts to renew its
// access ticket:  CalveVanWSAA -s server -u user -p password -srv service -d database -v on|off
// It asks the access-ticket login (setting WSAA_URL, the stand-in in stubs/Wsfev1) for a ticket for
// the service and stores token, sign and expiry in the company database's xParametros
// (RECE_TOKEN, RECE_SIGN in Valor_Memo; RECE_GEN_D/T and RECE_EXP_D/T in Valor_Date/Valor_Time).
// Exit code 0 when the ticket was stored, -1 for bad arguments, -2 when the login failed, -3 when
// the database could not be written.
using System;
using System.Configuration;
using System.Data.SqlClient;
using System.Globalization;
using System.IO;
using System.Net;
using System.Text;
using System.Xml.Linq;

namespace CalveVanWSAA
{
    /// <summary>
    /// Reads the arguments as flag and value pairs, with the flag case-insensitive and -? on its
    /// own, and needs server, database and service. It builds a ticket request valid from ten
    /// minutes before now to ten minutes after, and posts it to the WSAA_URL login as base64 of the
    /// plain XML. On success it updates six xParametros rows of SetDatos 1 over one connection. A
    /// SOAP faultstring becomes the error message, and an update that touches no row counts as a
    /// database failure.
    /// </summary>
    static class Program
    {
        static bool verbose;

        static int Main(string[] args)
        {
            string server = null, usuario = null, clave = null, servicio = null, database = null;
            for (int i = 0; i < args.Length; i++)
            {
                string a = args[i].ToLowerInvariant();
                if (a == "-?") { Uso(); return -1; }
                if (i + 1 >= args.Length) { Console.Error.WriteLine("Error: falta el valor de " + args[i]); return -1; }
                string v = args[++i];
                switch (a)
                {
                    case "-s": server = v; break;
                    case "-u": usuario = v; break;
                    case "-p": clave = v; break;
                    case "-srv": servicio = v; break;
                    case "-d": database = v; break;
                    case "-v": verbose = string.Compare(v, "on", true) == 0; break;
                    default: Console.Error.WriteLine("Error: argumento desconocido: " + args[i - 1]); return -1;
                }
            }
            if (string.IsNullOrEmpty(server) || string.IsNullOrEmpty(database) || string.IsNullOrEmpty(servicio))
            {
                Uso();
                return -1;
            }

            string token, sign;
            DateTime generado, expira;
            try
            {
                PedirTicket(servicio, out token, out sign, out generado, out expira);
            }
            catch (Exception ex)
            {
                Console.Error.WriteLine("Error al pedir el ticket de acceso: " + ex.Message);
                return -2;
            }

            var csb = new SqlConnectionStringBuilder();
            csb.DataSource = server;
            csb.InitialCatalog = database;
            csb.UserID = usuario ?? "";
            csb.Password = clave ?? "";
            try
            {
                using (var cn = new SqlConnection(csb.ConnectionString))
                {
                    cn.Open();
                    Guardar(cn, "RECE_TOKEN", "Valor_Memo", token);
                    Guardar(cn, "RECE_SIGN", "Valor_Memo", sign);
                    Guardar(cn, "RECE_GEN_D", "Valor_Date", generado);
                    Guardar(cn, "RECE_GEN_T", "Valor_Time", generado);
                    Guardar(cn, "RECE_EXP_D", "Valor_Date", expira);
                    Guardar(cn, "RECE_EXP_T", "Valor_Time", expira);
                }
            }
            catch (Exception ex)
            {
                Console.Error.WriteLine("Error al guardar el ticket en la base de datos: " + ex.Message);
                return -3;
            }
            if (verbose)
                Console.WriteLine("Ticket de acceso para " + servicio + " guardado; vence " + expira.ToString("s"));
            return 0;
        }

        static void Uso()
        {
            Console.Error.WriteLine("Uso: CalveVanWSAA -s server -u usuario -p clave -srv servicio -d base -v on|off");
        }

        static void Guardar(SqlConnection cn, string id, string columna, object valor)
        {
            using (var cmd = new SqlCommand("UPDATE xParametros SET " + columna + " = @valor WHERE SetDatos = 1 AND IdParametro = @id", cn))
            {
                cmd.Parameters.AddWithValue("@valor", valor);
                cmd.Parameters.AddWithValue("@id", id);
                if (cmd.ExecuteNonQuery() == 0)
                    throw new Exception("no existe el parámetro " + id + " en xParametros");
            }
        }

        /// <summary>Sends the ticket request (loginCms) and reads token, sign and times from the reply.</summary>
        static void PedirTicket(string servicio, out string token, out string sign, out DateTime generado, out DateTime expira)
        {
            DateTime ahora = DateTime.Now;
            var tra = new XElement("loginTicketRequest", new XAttribute("version", "1.0"),
                new XElement("header",
                    new XElement("uniqueId", (long)(ahora - new DateTime(1970, 1, 1)).TotalSeconds),
                    new XElement("generationTime", ahora.AddMinutes(-10).ToString("yyyy-MM-ddTHH:mm:sszzz")),
                    new XElement("expirationTime", ahora.AddMinutes(10).ToString("yyyy-MM-ddTHH:mm:sszzz"))),
                new XElement("service", servicio));
            XNamespace soap = "http://schemas.xmlsoap.org/soap/envelope/";
            XNamespace ns = "http://wsaa.standin/";
            var sobre = new XElement(soap + "Envelope", new XAttribute(XNamespace.Xmlns + "soap", soap.NamespaceName),
                new XElement(soap + "Body",
                    new XElement(ns + "loginCms",
                        new XElement(ns + "in0", Convert.ToBase64String(Encoding.UTF8.GetBytes(tra.ToString(SaveOptions.DisableFormatting)))))));

            string url = ConfigurationManager.AppSettings["WSAA_URL"];
            var req = (HttpWebRequest)WebRequest.Create(url);
            req.Method = "POST";
            req.ContentType = "text/xml; charset=utf-8";
            req.Headers.Add("SOAPAction", "\"\"");
            byte[] datos = Encoding.UTF8.GetBytes(sobre.ToString(SaveOptions.DisableFormatting));
            using (Stream s = req.GetRequestStream())
                s.Write(datos, 0, datos.Length);
            string texto;
            try
            {
                using (var resp = (HttpWebResponse)req.GetResponse())
                using (var r = new StreamReader(resp.GetResponseStream()))
                    texto = r.ReadToEnd();
            }
            catch (WebException wex) when (wex.Response != null)
            {
                using (var r = new StreamReader(wex.Response.GetResponseStream()))
                    texto = r.ReadToEnd();
                foreach (XElement f in XDocument.Parse(texto).Descendants("faultstring"))
                    throw new Exception(f.Value);
                throw;
            }
            XElement retorno = null;
            foreach (XElement e in XDocument.Parse(texto).Descendants())
                if (e.Name.LocalName == "loginCmsReturn") retorno = e;
            if (retorno == null)
                throw new Exception("la respuesta no trae loginCmsReturn");
            XElement ticket = XElement.Parse(retorno.Value);
            token = (string)ticket.Element("credentials").Element("token");
            sign = (string)ticket.Element("credentials").Element("sign");
            generado = DateTime.Parse((string)ticket.Element("header").Element("generationTime"), CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind).ToLocalTime();
            expira = DateTime.Parse((string)ticket.Element("header").Element("expirationTime"), CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind).ToLocalTime();
        }
    }
}
