// Stand-in for the COT web service (see Program.cs): checks one submitted delivery-note file and
// builds the XML answer. File records: 01|issuer CUIT; per note one 02 header (11 fields) followed
// by its 03 items (6 fields); 04|number of notes. A refused submission (credentials, file name,
// 01/04 records) gets TBError; otherwise TBCOMPROBANTE with one validacionesRemitos per note.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml.Linq;

namespace CotWS
{
    class Presentacion
    {
        int ultimoComprobante;
        readonly object bloqueo = new object();

        static readonly Regex NombreValido = new Regex(@"^TB_(\d{11})_(\d+)_(\d{8})_(\d{6,})\.txt$", RegexOptions.IgnoreCase);

        public XElement Presentar(Formulario f)
        {
            if (f.Archivo == null)
                return Error("ERROR_ARCHIVO", 10, "No se recibio el archivo (campo file).");
            Match nombre = NombreValido.Match(f.NombreArchivo ?? "");
            if (!nombre.Success)
                return Error("ERROR_ARCHIVO", 11, "Nombre de archivo invalido: " + f.NombreArchivo);

            string[] lineas = f.Archivo.Replace("\r\n", "\n").Split('\n').Where(l => l.Trim() != "").ToArray();
            if (lineas.Length == 0 || !lineas[0].StartsWith("01|"))
                return Error("ERROR_ARCHIVO", 12, "El archivo debe comenzar con el registro 01.");
            string cuit = lineas[0].Substring(3).Trim();
            if (!CuitValido(cuit))
                return Error("ERROR_ARCHIVO", 12, "CUIT invalido en el registro 01: " + cuit);
            if (cuit != nombre.Groups[1].Value)
                return Error("ERROR_ARCHIVO", 11, "El CUIT del nombre del archivo no coincide con el del registro 01.");

            string credencial = Autenticar(f.Campos, cuit);
            if (credencial != null)
                return Error("ERROR_AUTENTICACION", 20, credencial);

            // Notes: each 02 with the 03 lines after it.
            var remitos = new List<List<string[]>>();
            string[] fin = null;
            for (int i = 1; i < lineas.Length; i++)
            {
                string[] c = lineas[i].Split('|');
                if (fin != null)
                    return Error("ERROR_ARCHIVO", 13, "Hay registros despues del registro 04.");
                if (c[0] == "02")
                    remitos.Add(new List<string[]> { c });
                else if (c[0] == "03")
                {
                    if (remitos.Count == 0)
                        return Error("ERROR_ARCHIVO", 14, "Registro 03 sin registro 02 (linea " + (i + 1) + ").");
                    remitos[remitos.Count - 1].Add(c);
                }
                else if (c[0] == "04")
                    fin = c;
                else
                    return Error("ERROR_ARCHIVO", 14, "Tipo de registro desconocido en la linea " + (i + 1) + ": " + c[0]);
            }
            int cantidad;
            if (fin == null || fin.Length != 2 || !int.TryParse(fin[1], out cantidad))
                return Error("ERROR_ARCHIVO", 13, "Falta el registro 04 o esta mal formado.");
            if (cantidad != remitos.Count)
                return Error("ERROR_ARCHIVO", 13, "El registro 04 informa " + cantidad + " remitos y el archivo tiene " + remitos.Count + ".");

            int numero;
            lock (bloqueo)
                numero = ++ultimoComprobante;
            var comprobante = new XElement("TBCOMPROBANTE",
                new XElement("cuitEmpresa", cuit),
                new XElement("numeroComprobante", numero),
                new XElement("nombreArchivo", f.NombreArchivo),
                new XElement("codigoIntegridad", Hex(MD5.Create().ComputeHash(Encoding.UTF8.GetBytes(f.Archivo)))));
            foreach (var remito in remitos)
                comprobante.Add(Validar(cuit, remito));
            return comprobante;
        }

        // null when the credentials pass: user/password (user = the issuer's CUIT) or sign/token.
        static string Autenticar(Dictionary<string, string> campos, string cuit)
        {
            string user, password, sign, token;
            campos.TryGetValue("user", out user);
            campos.TryGetValue("password", out password);
            campos.TryGetValue("sign", out sign);
            campos.TryGetValue("token", out token);
            if (user != null || password != null)
            {
                if (user != cuit)
                    return "El usuario " + user + " no corresponde al CUIT " + cuit + ".";
                // Any non-empty password is accepted for the matching user here, unlike a real
                // login service, which checks the password against the user's account.
                if (string.IsNullOrEmpty(password))
                    return "Falta la clave del usuario " + user + ".";
                return null;
            }
            if (sign != null || token != null)
            {
                // Only the presence of both sign and token is checked here; their content is not
                // verified, unlike a real access ticket check, which validates them before
                // accepting the submission.
                if (string.IsNullOrEmpty(sign) || string.IsNullOrEmpty(token))
                    return "El ticket de acceso esta incompleto (sign/token).";
                return null;
            }
            return "No se enviaron credenciales (user/password o sign/token).";
        }

        static XElement Validar(string cuit, List<string[]> remito)
        {
            string[] c = remito[0];
            var errores = new List<KeyValuePair<int, string>>();
            string numeroUnico = c.Length > 2 ? c[2] : "";
            DateTime fecha = DateTime.MinValue;
            if (c.Length != 11)
                errores.Add(Par(100, "El registro 02 debe tener 11 campos y tiene " + c.Length + "."));
            else
            {
                if (!DateTime.TryParseExact(c[1], "yyyyMMdd", CultureInfo.InvariantCulture, DateTimeStyles.None, out fecha))
                    errores.Add(Par(101, "Fecha de emision invalida: " + c[1]));
                if (numeroUnico.Trim() == "")
                    errores.Add(Par(102, "Falta el numero unico del remito."));
                if (c[3] != cuit)
                    errores.Add(Par(103, "El CUIT del emisor no coincide con el del registro 01."));
                if (c[4].Trim() == "" || c[5].Trim() == "")
                    errores.Add(Par(104, "Faltan la razon social o el domicilio del emisor."));
                if (!CuitValido(c[7]))
                    errores.Add(Par(105, "CUIT del destinatario invalido: " + c[7]));
                if (c[8].Trim() == "")
                    errores.Add(Par(106, "Falta la razon social del destinatario."));
                if (c[9].Trim() == "")
                    errores.Add(Par(107, "Falta el domicilio de entrega."));
            }
            if (remito.Count == 1)
                errores.Add(Par(110, "El remito no tiene productos (registros 03)."));
            for (int i = 1; i < remito.Count; i++)
            {
                string[] p = remito[i];
                decimal cant;
                if (p.Length != 6)
                {
                    errores.Add(Par(111, "El registro 03 debe tener 6 campos y tiene " + p.Length + "."));
                    continue;
                }
                if (p[2].Trim() == "" || p[3].Trim() == "")
                    errores.Add(Par(112, "Item " + p[1] + ": faltan el codigo o la descripcion del producto."));
                if (!decimal.TryParse(p[5], NumberStyles.AllowDecimalPoint, CultureInfo.InvariantCulture, out cant) || cant <= 0)
                    errores.Add(Par(113, "Item " + p[1] + ": la cantidad debe ser mayor que cero (" + p[5] + ")."));
            }

            var v = new XElement("validacionesRemitos", new XElement("numeroUnico", numeroUnico));
            if (errores.Count == 0)
            {
                v.Add(new XElement("procesado", "SI"));
                v.Add(new XElement("cot", Cot(cuit, numeroUnico, fecha)));
            }
            else
            {
                v.Add(new XElement("procesado", "NO"));
                v.Add(new XElement("errores", errores.Select(e =>
                    new XElement("error", new XElement("codigo", e.Key), new XElement("descripcion", e.Value)))));
            }
            return v;
        }

        // The transport code: 16 digits taken from the issuer, the note's number and its date, so a
        // note sent again gets the same code.
        static string Cot(string cuit, string numeroUnico, DateTime fecha)
        {
            byte[] h = SHA256.Create().ComputeHash(Encoding.UTF8.GetBytes(cuit + "|" + numeroUnico + "|" + fecha.ToString("yyyyMMdd")));
            ulong n = BitConverter.ToUInt64(h, 0) % 10000000000000000UL;
            return n.ToString("0000000000000000");
        }

        static bool CuitValido(string cuit)
        {
            if (cuit == null || cuit.Length != 11 || !cuit.All(char.IsDigit))
                return false;
            int[] peso = { 5, 4, 3, 2, 7, 6, 5, 4, 3, 2 };
            int suma = 0;
            for (int i = 0; i < 10; i++)
                suma += (cuit[i] - '0') * peso[i];
            int dv = 11 - suma % 11;
            if (dv == 11) dv = 0;
            if (dv == 10) dv = 9;
            return cuit[10] - '0' == dv;
        }

        static KeyValuePair<int, string> Par(int codigo, string texto)
        {
            return new KeyValuePair<int, string>(codigo, texto);
        }

        static string Hex(byte[] b)
        {
            return BitConverter.ToString(b).Replace("-", "");
        }

        public static XElement Error(string tipo, int codigo, string mensaje)
        {
            return new XElement("TBError",
                new XElement("tipoError", tipo),
                new XElement("codigoError", codigo),
                new XElement("mensajeError", mensaje));
        }
    }
}
