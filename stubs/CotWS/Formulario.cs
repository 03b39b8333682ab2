// Stand-in for the COT web service (see Program.cs): the multipart/form-data body of a request,
// its text fields and its one file.
using System;
using System.Collections.Generic;
using System.Text;

namespace CotWS
{
    class Formulario
    {
        public readonly Dictionary<string, string> Campos = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        public string NombreArchivo;
        public string Archivo;

        static readonly Encoding Latin1 = Encoding.GetEncoding("ISO-8859-1");

        // null when the body is not multipart/form-data.
        public static Formulario Leer(string contentType, byte[] cuerpo)
        {
            if (contentType == null || !contentType.StartsWith("multipart/form-data", StringComparison.OrdinalIgnoreCase))
                return null;
            int b = contentType.IndexOf("boundary=", StringComparison.OrdinalIgnoreCase);
            if (b < 0)
                return null;
            string limite = "--" + contentType.Substring(b + 9).Trim().Trim('"');
            // Latin-1 keeps one char per byte, so the file's bytes come back unchanged.
            string texto = Latin1.GetString(cuerpo);
            var f = new Formulario();
            foreach (string parte in texto.Split(new[] { limite }, StringSplitOptions.None))
            {
                int fin = parte.IndexOf("\r\n\r\n", StringComparison.Ordinal);
                if (fin < 0)
                    continue;
                string cabeceras = parte.Substring(0, fin);
                string valor = parte.Substring(fin + 4);
                if (valor.EndsWith("\r\n"))
                    valor = valor.Substring(0, valor.Length - 2);
                string nombre = Atributo(cabeceras, "name");
                if (nombre == null)
                    continue;
                string valorUtf8 = Encoding.UTF8.GetString(Latin1.GetBytes(valor));
                string archivo = Atributo(cabeceras, "filename");
                if (archivo != null)
                {
                    // Only the last segment of a client path names the file.
                    int barra = Math.Max(archivo.LastIndexOf('/'), archivo.LastIndexOf('\\'));
                    f.NombreArchivo = archivo.Substring(barra + 1);
                    f.Archivo = valorUtf8;
                }
                else
                    f.Campos[nombre] = valorUtf8;
            }
            return f;
        }

        static string Atributo(string cabeceras, string nombre)
        {
            foreach (string linea in cabeceras.Split(new[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries))
            {
                if (!linea.StartsWith("Content-Disposition", StringComparison.OrdinalIgnoreCase))
                    continue;
                foreach (string trozo in linea.Split(';'))
                {
                    string t = trozo.Trim();
                    if (t.StartsWith(nombre + "=", StringComparison.OrdinalIgnoreCase))
                        return t.Substring(nombre.Length + 1).Trim('"');
                }
            }
            return null;
        }
    }
}
