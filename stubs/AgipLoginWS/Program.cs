// Stand-in for the tax agency's login web service (LoginWS, SOAP 1.1 operation loginCms): takes a
// ticket request signed as CMS (PKCS#7), checks the signature and the request, and issues an
// access ticket with its own token, sign and expiry (12 hours). Refusals go back as SOAP faults.
// Serves on 127.0.0.1 so the SelleRel service can run here.
// Start: mono AgipLoginWS.exe [port] [service ...]   (default 8091 arba_remito_elec): the
// services named are the ones it issues tickets for. It prints one "listening" line when ready.
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Xml.Linq;

namespace AgipLoginWS
{
    /// <summary>
    /// Serves SOAP on a local HttpListener, one request at a time. Each POST body is parsed, and
    /// the text of in0 in a loginCms operation goes to Login.LoginCms, with an empty string when
    /// in0 is missing. Its result comes back as loginCmsReturn with status 200. A Rechazo thrown on
    /// the way becomes a SOAP fault with status 500, while any other exception aborts that response
    /// and the loop goes on.
    /// </summary>
    static class Program
    {
        static readonly XNamespace Soap = "http://schemas.xmlsoap.org/soap/envelope/";

        static int Main(string[] args)
        {
            int port = args.Length > 0 ? int.Parse(args[0]) : 8091;
            string[] servicios = args.Length > 1 ? args.Skip(1).ToArray() : new[] { "arba_remito_elec" };
            var login = new Login(servicios);
            var listener = new HttpListener();
            string prefijo = "http://127.0.0.1:" + port + "/";
            listener.Prefixes.Add(prefijo);
            listener.Start();
            Console.WriteLine("AgipLoginWS stand-in listening on " + prefijo);
            Console.Out.Flush();
            while (true)
            {
                HttpListenerContext ctx = listener.GetContext();
                try
                {
                    Atender(login, ctx);
                }
                catch (Exception ex)
                {
                    Console.Error.WriteLine(ex);
                    try { ctx.Response.Abort(); } catch { }
                }
            }
        }

        static void Atender(Login login, HttpListenerContext ctx)
        {
            string cuerpo;
            using (var r = new StreamReader(ctx.Request.InputStream, Encoding.UTF8))
                cuerpo = r.ReadToEnd();
            int estado = 200;
            XElement respuesta;
            try
            {
                if (ctx.Request.HttpMethod != "POST")
                    throw new Rechazo("Client", "Solo se aceptan pedidos SOAP por POST.");
                XElement operacion;
                try
                {
                    XElement body = XDocument.Parse(cuerpo).Root.Element(Soap + "Body");
                    operacion = body == null ? null : body.Elements().FirstOrDefault();
                }
                catch (System.Xml.XmlException ex)
                {
                    throw new Rechazo("Client", "Pedido SOAP mal formado: " + ex.Message);
                }
                if (operacion == null || operacion.Name.LocalName != "loginCms")
                    throw new Rechazo("Client", "Operacion desconocida.");
                XElement in0 = operacion.Elements().FirstOrDefault(e => e.Name.LocalName == "in0");
                string ticket = login.LoginCms(in0 == null ? "" : in0.Value);
                respuesta = new XElement("loginCmsResponse", new XElement("loginCmsReturn", ticket));
            }
            catch (Rechazo f)
            {
                estado = 500;
                respuesta = new XElement(Soap + "Fault",
                    new XElement("faultcode", f.Codigo),
                    new XElement("faultstring", f.Message));
            }
            Console.WriteLine(DateTime.Now.ToString("HH:mm:ss") + " loginCms " + (estado == 200 ? "ticket issued" : "refused: " + respuesta.Element("faultcode").Value + " " + respuesta.Element("faultstring").Value));
            Console.Out.Flush();
            var sobre = new XElement(Soap + "Envelope", new XAttribute(XNamespace.Xmlns + "soapenv", Soap.NamespaceName),
                new XElement(Soap + "Body", respuesta));
            byte[] datos = Encoding.UTF8.GetBytes("<?xml version=\"1.0\" encoding=\"UTF-8\"?>" + sobre.ToString(SaveOptions.DisableFormatting));
            ctx.Response.StatusCode = estado;
            ctx.Response.ContentType = "text/xml; charset=utf-8";
            ctx.Response.ContentLength64 = datos.Length;
            ctx.Response.OutputStream.Write(datos, 0, datos.Length);
            ctx.Response.OutputStream.Close();
        }
    }

    class Rechazo : Exception
    {
        public readonly string Codigo;
        public Rechazo(string codigo, string mensaje) : base(mensaje) { Codigo = codigo; }
    }
}
