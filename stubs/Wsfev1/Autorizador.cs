// Stand-in for the electronic-invoice authorisation service: the access tickets it issued, and per
// point of sale and voucher type the last authorised number and date, kept while it runs. Requests
// are checked (ticket, numbering, dates, totals, VAT, taxes, currency, buyer document) and either
// authorised with a CAE of this stand-in's making or rejected with observations.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Security.Cryptography;
using System.Xml;
using System.Xml.Linq;

namespace Wsfev1
{
    /// <summary>
    /// Keeps two in-memory tables: tickets issued by Login, keyed by token, and series keyed by
    /// "pto/tipo". Atender dispatches the two invoice operations, and both first check Auth against
    /// those tickets. Solicitar then checks each detail against the series' next number and last
    /// date. Only approved details move them forward, so a detail after a rejected one must still
    /// take the number the rejected one would have used.
    /// </summary>
    class Autorizador
    {
        static readonly XNamespace Fe = "http://ar.gov.afip.dif.FEV1/";
        static readonly XNamespace Wsaa = "http://wsaa.standin/";
        const string FormatoFecha = "yyyyMMdd";

        class Ticket { public string Sign; public DateTime Expira; }
        class Serie { public long UltimoNro; public DateTime UltimaFecha; public readonly Dictionary<long, string> Caes = new Dictionary<long, string>(); }

        readonly Dictionary<string, Ticket> tickets = new Dictionary<string, Ticket>();
        readonly Dictionary<string, Serie> series = new Dictionary<string, Serie>();
        long caesEmitidos;

        static readonly int[] TiposValidos = { 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11, 12, 13, 15, 49, 51, 52, 53, 201, 202, 203, 206, 207, 208, 211, 212, 213 };
        static readonly int[] TiposC = { 11, 12, 13, 15, 211, 212, 213 };
        static readonly int[] TiposA = { 1, 2, 3, 4, 5, 51, 52, 53, 201, 202, 203 };
        static readonly int[] NotasFce = { 202, 203, 207, 208, 212, 213 };
        static readonly int[] FacturasFce = { 201, 206, 211 };
        static readonly Dictionary<int, double> AlicuotasIva = new Dictionary<int, double> {
            { 3, 0 }, { 4, 10.5 }, { 5, 21 }, { 6, 27 }, { 8, 5 }, { 9, 2.5 } };
        static readonly string[] Monedas = { "PES", "DOL", "060", "012" };

        // ---------------------------------------------------------------- access tickets

        /// <summary>
        /// loginCms(in0): in0 is the base64 ticket request (loginTicketRequest: header with
        /// uniqueId, generationTime, expirationTime; service). Returns loginTicketResponse as text.
        /// </summary>
        public XElement Login(XElement op)
        {
            if (op.Name.LocalName != "loginCms")
                throw new SoapFault("Client", "Unknown operation " + op.Name.LocalName);
            XDocument tra;
            try
            {
                string in0 = Soap.Texto(op, "in0") ?? "";
                // The real loginCms expects in0 to be a CMS message signed with the client's
                // certificate and checks that signature. This stub only base64-decodes in0 and
                // parses it as plain XML, so no certificate or signature is checked before a token
                // is issued.
                tra = XDocument.Parse(System.Text.Encoding.UTF8.GetString(Convert.FromBase64String(in0)));
            }
            catch (Exception)
            {
                throw new SoapFault("Client", "cms.bad: the ticket request cannot be read.");
            }
            XElement header = Soap.Hijo(tra.Root, "header");
            string servicio = Soap.Texto(tra.Root, "service");
            DateTime gen, exp;
            if (header == null || !DateTime.TryParse(Soap.Texto(header, "generationTime"), CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind, out gen)
                || !DateTime.TryParse(Soap.Texto(header, "expirationTime"), CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind, out exp))
                throw new SoapFault("Client", "xml.bad: generationTime/expirationTime missing or not valid.");
            DateTime ahora = DateTime.Now;
            if (gen.ToLocalTime() > ahora.AddMinutes(10) || exp.ToLocalTime() < ahora || exp <= gen)
                throw new SoapFault("Client", "xml.generationTime.invalid: the ticket request is out of its time window.");
            if (servicio != "wsfe")
                throw new SoapFault("Client", "coe.notAuthorized: service '" + servicio + "' is not served here.");

            var t = new Ticket { Sign = Aleatorio(24), Expira = ahora.AddHours(12) };
            string token = Aleatorio(48);
            tickets[token] = t;
            var respuesta = new XElement("loginTicketResponse", new XAttribute("version", "1.0"),
                new XElement("header",
                    new XElement("source", "CN=wsaa-standin"),
                    new XElement("destination", "CN=client"),
                    new XElement("uniqueId", Soap.Texto(header, "uniqueId") ?? "0"),
                    new XElement("generationTime", ahora.ToString("yyyy-MM-ddTHH:mm:ss.fffzzz")),
                    new XElement("expirationTime", t.Expira.ToString("yyyy-MM-ddTHH:mm:ss.fffzzz"))),
                new XElement("credentials",
                    new XElement("token", token),
                    new XElement("sign", t.Sign)));
            return new XElement(Wsaa + "loginCmsResponse",
                new XElement(Wsaa + "loginCmsReturn", respuesta.ToString(SaveOptions.DisableFormatting)));
        }

        static string Aleatorio(int bytes)
        {
            var b = new byte[bytes];
            using (var rng = RandomNumberGenerator.Create()) rng.GetBytes(b);
            return Convert.ToBase64String(b);
        }

        // ---------------------------------------------------------------- wsfev1

        public XElement Atender(XElement op)
        {
            switch (op.Name.LocalName)
            {
                case "FECompUltimoAutorizado": return UltimoAutorizado(op);
                case "FECAESolicitar": return Solicitar(op);
                default: throw new SoapFault("Client", "Unknown operation " + op.Name.LocalName);
            }
        }

        /// <summary>Checks the Auth element; returns the error or null.</summary>
        XElement ValidarAuth(XElement auth, out long cuit)
        {
            cuit = 0;
            string token = Soap.Texto(auth, "Token"), sign = Soap.Texto(auth, "Sign");
            Ticket t;
            if (auth == null || string.IsNullOrEmpty(token) || !tickets.TryGetValue(token, out t) || t.Sign != sign)
                return Err(600, "ValidacionDeToken: the token or sign was not issued by this service.");
            if (t.Expira < DateTime.Now)
                return Err(600, "ValidacionDeToken: the access ticket expired at " + t.Expira.ToString("s") + ".");
            if (!long.TryParse(Soap.Texto(auth, "Cuit"), out cuit) || !CuitValido(cuit))
                return Err(601, "CUIT " + Soap.Texto(auth, "Cuit") + " is not a valid CUIT.");
            return null;
        }

        XElement UltimoAutorizado(XElement op)
        {
            var res = new XElement(Fe + "FECompUltimoAutorizadoResult");
            long cuit;
            XElement err = ValidarAuth(Soap.Hijo(op, "Auth"), out cuit);
            int pto, tipo;
            int.TryParse(Soap.Texto(op, "PtoVta"), out pto);
            int.TryParse(Soap.Texto(op, "CbteTipo"), out tipo);
            if (err == null && (pto < 1 || pto > 99998))
                err = Err(10015, "PtoVta " + pto + " is not a valid point of sale.");
            if (err == null && !TiposValidos.Contains(tipo))
                err = Err(10016, "CbteTipo " + tipo + " is not a valid voucher type.");
            res.Add(new XElement(Fe + "PtoVta", pto), new XElement(Fe + "CbteTipo", tipo));
            if (err != null)
                res.Add(new XElement(Fe + "CbteNro", 0), new XElement(Fe + "Errors", err));
            else
                res.Add(new XElement(Fe + "CbteNro", ObtenerSerie(pto, tipo).UltimoNro));
            return new XElement(Fe + "FECompUltimoAutorizadoResponse", res);
        }

        Serie ObtenerSerie(int pto, int tipo)
        {
            string clave = pto + "/" + tipo;
            Serie s;
            if (!series.TryGetValue(clave, out s))
                series[clave] = s = new Serie { UltimoNro = 0, UltimaFecha = DateTime.MinValue };
            return s;
        }

        XElement Solicitar(XElement op)
        {
            var res = new XElement(Fe + "FECAESolicitarResult");
            var salida = new XElement(Fe + "FECAESolicitarResponse", res);
            long cuit;
            XElement err = ValidarAuth(Soap.Hijo(op, "Auth"), out cuit);
            XElement req = Soap.Hijo(op, "FeCAEReq");
            XElement cab = Soap.Hijo(req, "FeCabReq");
            XElement[] dets = Soap.Hijo(req, "FeDetReq") == null ? new XElement[0] : Soap.Hijo(req, "FeDetReq").Elements().ToArray();
            int cant = Entero(cab, "CantReg"), pto = Entero(cab, "PtoVta"), tipo = Entero(cab, "CbteTipo");
            if (err == null && cab == null)
                err = Err(10000, "FeCabReq is missing.");
            if (err == null && (cant < 1 || cant != dets.Length))
                err = Err(10001, "CantReg " + cant + " does not match the " + dets.Length + " detail(s) sent.");
            if (err == null && (pto < 1 || pto > 99998))
                err = Err(10015, "PtoVta " + pto + " is not a valid point of sale.");
            if (err == null && !TiposValidos.Contains(tipo))
                err = Err(10016, "CbteTipo " + tipo + " is not a valid voucher type.");
            if (err != null)
            {
                // A request refused as a whole still carries its header (result R), without details.
                res.Add(Cabecera(cuit, pto, tipo, cant, "R"), new XElement(Fe + "Errors", err));
                return salida;
            }

            Serie serie = ObtenerSerie(pto, tipo);
            long siguiente = serie.UltimoNro + 1;
            DateTime fechaSerie = serie.UltimaFecha;
            var detallesResp = new List<XElement>();
            bool todosAprobados = true;
            foreach (XElement d in dets)
            {
                long desde = Largo(d, "CbteDesde"), hasta = Largo(d, "CbteHasta");
                List<XElement> obs = Validar(d, tipo, siguiente, fechaSerie);
                DateTime fch;
                DateTime.TryParseExact(Soap.Texto(d, "CbteFch"), FormatoFecha, CultureInfo.InvariantCulture, DateTimeStyles.None, out fch);
                var dr = new XElement(Fe + "FECAEDetResponse",
                    new XElement(Fe + "Concepto", Entero(d, "Concepto")),
                    new XElement(Fe + "DocTipo", Entero(d, "DocTipo")),
                    new XElement(Fe + "DocNro", Largo(d, "DocNro")),
                    new XElement(Fe + "CbteDesde", desde),
                    new XElement(Fe + "CbteHasta", hasta),
                    new XElement(Fe + "CbteFch", Soap.Texto(d, "CbteFch") ?? ""));
                if (obs.Count == 0)
                {
                    caesEmitidos++;
                    string cae = "7" + DateTime.Now.ToString("yy") + DateTime.Now.DayOfYear.ToString("000") + caesEmitidos.ToString("00000000");
                    dr.Add(new XElement(Fe + "Resultado", "A"),
                        new XElement(Fe + "CAE", cae),
                        new XElement(Fe + "CAEFchVto", fch.AddDays(10).ToString(FormatoFecha)));
                    for (long nro = desde; nro <= hasta; nro++)
                        serie.Caes[nro] = cae + " " + fch.AddDays(10).ToString(FormatoFecha);
                    siguiente = hasta + 1;
                    fechaSerie = fch;
                }
                else
                {
                    todosAprobados = false;
                    dr.Add(new XElement(Fe + "Resultado", "R"),
                        new XElement(Fe + "Observaciones", obs),
                        new XElement(Fe + "CAE", ""),
                        new XElement(Fe + "CAEFchVto", ""));
                }
                detallesResp.Add(dr);
            }
            // Numbers and dates of the approved vouchers are kept; a rejected one takes no number.
            serie.UltimoNro = siguiente - 1;
            serie.UltimaFecha = fechaSerie;

            bool algunoAprobado = detallesResp.Any(x => Soap.Texto(x, "Resultado") == "A");
            res.Add(Cabecera(cuit, pto, tipo, cant, todosAprobados ? "A" : (algunoAprobado ? "P" : "R")),
                new XElement(Fe + "FeDetResp", detallesResp));
            return salida;
        }

        static XElement Cabecera(long cuit, int pto, int tipo, int cant, string resultado)
        {
            return new XElement(Fe + "FeCabResp",
                new XElement(Fe + "Cuit", cuit),
                new XElement(Fe + "PtoVta", pto),
                new XElement(Fe + "CbteTipo", tipo),
                new XElement(Fe + "FchProceso", DateTime.Now.ToString("yyyyMMddHHmmss")),
                new XElement(Fe + "CantReg", cant),
                new XElement(Fe + "Resultado", resultado),
                new XElement(Fe + "Reproceso", "N"));
        }

        /// <summary>The observations against one voucher; none means it can be authorised.</summary>
        List<XElement> Validar(XElement d, int tipo, long siguiente, DateTime fechaSerie)
        {
            var obs = new List<XElement>();
            int concepto = Entero(d, "Concepto");
            long desde = Largo(d, "CbteDesde"), hasta = Largo(d, "CbteHasta");
            if (desde != siguiente)
                obs.Add(Obs(10016, "CbteDesde " + desde + " is not the next number to authorise (" + siguiente + ")."));
            if (hasta != desde)
                obs.Add(Obs(10017, "CbteHasta must equal CbteDesde for a single voucher."));
            if (concepto < 1 || concepto > 3)
                obs.Add(Obs(10019, "Concepto " + concepto + " is not 1, 2 or 3."));

            DateTime hoy = DateTime.Today, fch;
            if (!Fecha(d, "CbteFch", out fch))
                obs.Add(Obs(10036, "CbteFch is missing or not yyyymmdd."));
            else
            {
                int margen = concepto == 1 ? 5 : 10;
                if (fch < hoy.AddDays(-margen) || fch > hoy.AddDays(margen))
                    obs.Add(Obs(10037, "CbteFch " + fch.ToString(FormatoFecha) + " must be within " + margen + " days of today."));
                if (fch < fechaSerie)
                    obs.Add(Obs(10038, "CbteFch " + fch.ToString(FormatoFecha) + " is earlier than the last authorised voucher of this series (" + fechaSerie.ToString(FormatoFecha) + ")."));
            }
            if (concepto == 2 || concepto == 3)
            {
                DateTime sd, sh, vto;
                bool okD = Fecha(d, "FchServDesde", out sd), okH = Fecha(d, "FchServHasta", out sh);
                if (!okD || !okH)
                    obs.Add(Obs(10040, "Services (Concepto 2/3) need FchServDesde and FchServHasta as yyyymmdd."));
                else if (sd > sh)
                    obs.Add(Obs(10041, "FchServDesde is after FchServHasta."));
                if (!NotasFce.Contains(tipo))
                {
                    if (!Fecha(d, "FchVtoPago", out vto))
                        obs.Add(Obs(10042, "Services (Concepto 2/3) need FchVtoPago as yyyymmdd."));
                    else if (fch != default(DateTime) && vto < fch)
                        obs.Add(Obs(10043, "FchVtoPago is earlier than CbteFch."));
                }
            }

            int docTipo = Entero(d, "DocTipo");
            long docNro = Largo(d, "DocNro");
            if (TiposA.Contains(tipo) && docTipo != 80)
                obs.Add(Obs(10013, "Class A vouchers need the buyer's CUIT (DocTipo 80)."));
            if (docTipo == 80 && !CuitValido(docNro))
                obs.Add(Obs(10015, "DocNro " + docNro + " is not a valid CUIT."));

            double total = Decimal(d, "ImpTotal"), totConc = Decimal(d, "ImpTotConc"), neto = Decimal(d, "ImpNeto"),
                opEx = Decimal(d, "ImpOpEx"), trib = Decimal(d, "ImpTrib"), iva = Decimal(d, "ImpIVA");
            if (Math.Abs(total - (totConc + neto + opEx + trib + iva)) > 0.01)
                obs.Add(Obs(10048, string.Format(CultureInfo.InvariantCulture,
                    "ImpTotal {0:0.00} does not equal ImpTotConc + ImpNeto + ImpOpEx + ImpTrib + ImpIVA ({1:0.00}).", total, totConc + neto + opEx + trib + iva)));

            XElement[] tributos = Lista(d, "Tributos");
            double sumaTrib = 0;
            foreach (XElement t in tributos)
            {
                int id = Entero(t, "Id");
                if (!new[] { 1, 2, 3, 4, 5, 6, 7, 99 }.Contains(id))
                    obs.Add(Obs(10051, "Tributo Id " + id + " is not a valid tax code."));
                sumaTrib += Decimal(t, "Importe");
            }
            if (Math.Abs(sumaTrib - trib) > 0.01)
                obs.Add(Obs(10049, string.Format(CultureInfo.InvariantCulture, "ImpTrib {0:0.00} does not equal the sum of Tributos ({1:0.00}).", trib, sumaTrib)));

            XElement[] alicuotas = Lista(d, "Iva");
            if (TiposC.Contains(tipo))
            {
                if (iva != 0 || alicuotas.Length > 0)
                    obs.Add(Obs(10071, "Class C vouchers carry no VAT (ImpIVA 0, no Iva)."));
                if (totConc != 0 || opEx != 0)
                    obs.Add(Obs(10072, "Class C vouchers carry no ImpTotConc or ImpOpEx."));
            }
            else
            {
                if (neto != 0 && alicuotas.Length == 0)
                    obs.Add(Obs(10070, "ImpNeto is not zero, so the VAT rates (Iva) must be given."));
                double sumaBase = 0, sumaIva = 0;
                foreach (XElement a in alicuotas)
                {
                    int id = Entero(a, "Id");
                    double b = Decimal(a, "BaseImp"), imp = Decimal(a, "Importe"), tasa;
                    if (!AlicuotasIva.TryGetValue(id, out tasa))
                        obs.Add(Obs(10018, "VAT rate Id " + id + " is not valid."));
                    else if (Math.Abs(Math.Round(b * tasa / 100, 2) - imp) > 0.01)
                        obs.Add(Obs(10051, string.Format(CultureInfo.InvariantCulture, "VAT {0:0.00} is not {1}% of {2:0.00}.", imp, tasa, b)));
                    sumaBase += b;
                    sumaIva += imp;
                }
                if (Math.Abs(sumaIva - iva) > 0.01)
                    obs.Add(Obs(10023, string.Format(CultureInfo.InvariantCulture, "ImpIVA {0:0.00} does not equal the sum of the VAT amounts ({1:0.00}).", iva, sumaIva)));
                if (alicuotas.Length > 0 && Math.Abs(sumaBase - neto) > 0.01)
                    obs.Add(Obs(10061, string.Format(CultureInfo.InvariantCulture, "ImpNeto {0:0.00} does not equal the sum of the VAT bases ({1:0.00}).", neto, sumaBase)));
            }

            string mon = Soap.Texto(d, "MonId") ?? "";
            double cotiz = Decimal(d, "MonCotiz");
            if (!Monedas.Contains(mon))
                obs.Add(Obs(10116, "MonId '" + mon + "' is not a valid currency."));
            else if (mon == "PES" && cotiz != 1)
                obs.Add(Obs(10119, "MonCotiz must be 1 for PES."));
            else if (cotiz <= 0)
                obs.Add(Obs(10119, "MonCotiz must be above zero."));

            if (FacturasFce.Contains(tipo))
            {
                string cbu = Lista(d, "Opcionales").Where(o => Soap.Texto(o, "Id") == "2101").Select(o => Soap.Texto(o, "Valor")).FirstOrDefault();
                if (cbu == null || cbu.Length != 22 || !cbu.All(char.IsDigit))
                    obs.Add(Obs(10168, "Credit invoices need the issuer's CBU (optional 2101, 22 digits)."));
            }
            return obs;
        }

        /// <summary>CUIT: 11 digits whose last is the mod-11 check digit of the first ten.</summary>
        static bool CuitValido(long cuit)
        {
            string s = cuit.ToString();
            if (s.Length != 11) return false;
            int[] pesos = { 5, 4, 3, 2, 7, 6, 5, 4, 3, 2 };
            int suma = 0;
            for (int i = 0; i < 10; i++) suma += (s[i] - '0') * pesos[i];
            int dv = 11 - suma % 11;
            if (dv == 11) dv = 0;
            if (dv == 10) dv = 9;
            return dv == s[10] - '0';
        }

        static XElement Err(int codigo, string msg)
        {
            return new XElement(Fe + "Err", new XElement(Fe + "Code", codigo), new XElement(Fe + "Msg", msg));
        }

        static XElement Obs(int codigo, string msg)
        {
            return new XElement(Fe + "Obs", new XElement(Fe + "Code", codigo), new XElement(Fe + "Msg", msg));
        }

        static XElement[] Lista(XElement d, string nombre)
        {
            XElement l = Soap.Hijo(d, nombre);
            return l == null ? new XElement[0] : l.Elements().ToArray();
        }

        static int Entero(XElement e, string nombre)
        {
            int v;
            int.TryParse(Soap.Texto(e, nombre), NumberStyles.Integer, CultureInfo.InvariantCulture, out v);
            return v;
        }

        static long Largo(XElement e, string nombre)
        {
            long v;
            long.TryParse(Soap.Texto(e, nombre), NumberStyles.Integer, CultureInfo.InvariantCulture, out v);
            return v;
        }

        static double Decimal(XElement e, string nombre)
        {
            string s = Soap.Texto(e, nombre);
            if (string.IsNullOrEmpty(s)) return 0;
            try { return XmlConvert.ToDouble(s); } catch (FormatException) { return double.NaN; }
        }

        static bool Fecha(XElement e, string nombre, out DateTime f)
        {
            return DateTime.TryParseExact(Soap.Texto(e, nombre), FormatoFecha, CultureInfo.InvariantCulture, DateTimeStyles.None, out f);
        }
    }
}
