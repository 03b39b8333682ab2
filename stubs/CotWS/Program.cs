// Stand-in for the provincial transport-code (COT) web service: takes the multipart POST of a
// delivery-note file (fields user/password or sign/token, and file), checks the file's records
// and answers in XML: a COT code for each valid note, errors for each invalid one, or TBError
// when the whole submission is refused. Serves on 127.0.0.1 so FentaTro can run here.
// Start: mono CotWS.exe [port]   (default 8090). It prints one "listening" line when ready.
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Xml.Linq;

namespace CotWS
{
    static class Program
    {
        static int Main(string[] args)
        {
            int port = args.Length > 0 ? int.Parse(args[0]) : 8090;
            var servicio = new Presentacion();
            var listener = new HttpListener();
            string prefijo = "http://127.0.0.1:" + port + "/";
            listener.Prefixes.Add(prefijo);
            listener.Start();
            Console.WriteLine("CotWS stand-in listening on " + prefijo);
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

        static void Atender(Presentacion servicio, HttpListenerContext ctx)
        {
            byte[] cuerpo;
            using (var m = new MemoryStream())
            {
                ctx.Request.InputStream.CopyTo(m);
                cuerpo = m.ToArray();
            }
            XElement respuesta;
            if (ctx.Request.HttpMethod != "POST")
                respuesta = Presentacion.Error("ERROR_PEDIDO", 1, "Solo se aceptan pedidos POST.");
            else
            {
                Formulario f = Formulario.Leer(ctx.Request.ContentType, cuerpo);
                respuesta = f == null
                    ? Presentacion.Error("ERROR_PEDIDO", 2, "El pedido no es multipart/form-data.")
                    : servicio.Presentar(f);
            }
            Console.WriteLine(DateTime.Now.ToString("HH:mm:ss") + " " + ctx.Request.Url.AbsolutePath + " " + respuesta.ToString(SaveOptions.DisableFormatting));
            Console.Out.Flush();
            byte[] datos = Encoding.UTF8.GetBytes(new XDocument(new XDeclaration("1.0", "UTF-8", null), respuesta).Declaration + respuesta.ToString(SaveOptions.DisableFormatting));
            ctx.Response.StatusCode = 200;
            ctx.Response.ContentType = "text/xml; charset=utf-8";
            ctx.Response.ContentLength64 = datos.Length;
            ctx.Response.OutputStream.Write(datos, 0, datos.Length);
            ctx.Response.OutputStream.Close();
        }
    }
}
