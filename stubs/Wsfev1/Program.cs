// Stand-in for the electronic-invoice authorisation web service (wsfev1, SOAP 1.1) and for the
// access-ticket login it trusts, serving both on 127.0.0.1 so the invoice programs can run here.
//   POST /wsaa                 loginCms: takes a ticket request (base64 XML), issues token, sign
//                              and expiry (12 hours).
//   POST /wsfev1/service.asmx  FECompUltimoAutorizado and FECAESolicitar.
// Start: mono Wsfev1.exe [port]   (default 8089). It prints one "listening" line when ready.
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Xml.Linq;

namespace Wsfev1
{
    static class Program
    {
        static int Main(string[] args)
        {
            int port = args.Length > 0 ? int.Parse(args[0]) : 8089;
            var servicio = new Autorizador();
            var listener = new HttpListener();
            string prefijo = "http://127.0.0.1:" + port + "/";
            listener.Prefixes.Add(prefijo);
            listener.Start();
            Console.WriteLine("Wsfev1 stand-in listening on " + prefijo);
            Console.Out.Flush();
            while (true)
            {
                HttpListenerContext ctx = listener.GetContext();
                try
                {
                    Atender(servicio, ctx);
                }
                catch (Exception ex)
                {
                    Console.Error.WriteLine(ex);
                    try { ctx.Response.Abort(); } catch { }
                }
            }
        }

        static void Atender(Autorizador servicio, HttpListenerContext ctx)
        {
            string cuerpo;
            using (var r = new StreamReader(ctx.Request.InputStream, Encoding.UTF8))
                cuerpo = r.ReadToEnd();
            string ruta = ctx.Request.Url.AbsolutePath.ToLowerInvariant();
            int estado = 200;
            XElement respuesta;
            try
            {
                if (ctx.Request.HttpMethod != "POST")
                    throw new SoapFault("Client", "Only SOAP POST requests are served.");
                XElement operacion = Soap.Operacion(XDocument.Parse(cuerpo));
                if (ruta.EndsWith("/wsaa"))
                    respuesta = servicio.Login(operacion);
                else if (ruta.EndsWith("/wsfev1/service.asmx"))
                    respuesta = servicio.Atender(operacion);
                else
                    throw new SoapFault("Client", "No service at " + ruta);
            }
            catch (SoapFault f)
            {
                estado = 500;
                respuesta = Soap.Fault(f.Codigo, f.Message);
            }
            catch (System.Xml.XmlException ex)
            {
                estado = 500;
                respuesta = Soap.Fault("Client", "Malformed request: " + ex.Message);
            }
            Console.WriteLine(DateTime.Now.ToString("HH:mm:ss") + " " + ruta + " " + (respuesta.Name.LocalName) + " " + estado);
            byte[] datos = Encoding.UTF8.GetBytes(Soap.Sobre(respuesta).ToString(SaveOptions.DisableFormatting));
            ctx.Response.StatusCode = estado;
            ctx.Response.ContentType = "text/xml; charset=utf-8";
            ctx.Response.ContentLength64 = datos.Length;
            ctx.Response.OutputStream.Write(datos, 0, datos.Length);
            ctx.Response.OutputStream.Close();
        }
    }

    class SoapFault : Exception
    {
        public string Codigo;
        public SoapFault(string codigo, string mensaje) : base(mensaje) { Codigo = codigo; }
    }

    static class Soap
    {
        public static readonly XNamespace Env = "http://schemas.xmlsoap.org/soap/envelope/";

        /// <summary>The first element inside the SOAP body: the operation called.</summary>
        public static XElement Operacion(XDocument doc)
        {
            XElement body = doc.Root != null ? doc.Root.Element(Env + "Body") : null;
            if (body == null || body.FirstNode == null)
                throw new SoapFault("Client", "No SOAP body.");
            foreach (XElement e in body.Elements())
                return e;
            throw new SoapFault("Client", "Empty SOAP body.");
        }

        public static XElement Sobre(XElement contenido)
        {
            return new XElement(Env + "Envelope", new XAttribute(XNamespace.Xmlns + "soap", Env.NamespaceName),
                new XElement(Env + "Body", contenido));
        }

        public static XElement Fault(string codigo, string mensaje)
        {
            return new XElement(Env + "Fault",
                new XElement("faultcode", "soap:" + codigo),
                new XElement("faultstring", mensaje));
        }

        /// <summary>Child element by local name, whatever its namespace.</summary>
        public static XElement Hijo(XElement padre, string nombre)
        {
            if (padre == null) return null;
            foreach (XElement e in padre.Elements())
                if (e.Name.LocalName == nombre) return e;
            return null;
        }

        public static string Texto(XElement padre, string nombre)
        {
            XElement e = Hijo(padre, nombre);
            return e == null ? null : e.Value.Trim();
        }
    }
}
