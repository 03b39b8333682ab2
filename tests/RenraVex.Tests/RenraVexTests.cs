/*
 * Checks the outcome of the fixture's end-to-end run of RenraVex, and of further runs started
 * through RenraVexFixture.Ejecutar. AprobacionTests read the XML requests and responses the
 * program leaves in RunDir, and the rows it wrote back. LineaDeComandosTests check exit codes and
 * the first message box for bad command lines, and the second-instance case. TicketTests expire
 * the stored ticket and then see the renewal tool succeed, be missing, or fail to reach the login.
 * All three classes share one fixture through the "RenraVex" collection, so rows or parameters
 * changed by one test are seen by every test that runs after it.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using RenraVex.wsfev1;
using Xunit;

namespace RenraVex.Tests
{
    /// <summary>
    /// The pending invoices of db/RenraVex.sql, after one run of the program (the fixture):
    /// 1001 class A on account with 21% VAT and a provincial perception, 1002 class A whose total
    /// does not add up, 1003 class B cash sale.
    /// </summary>
    [Collection("RenraVex")]
    public class AprobacionTests
    {
        readonly RenraVexFixture fx;
        public AprobacionTests(RenraVexFixture fx) { this.fx = fx; }

        /// <summary>
        /// Shorthand for the fixture's scalar query.
        /// </summary>
        static object Leer(string sql) { return RenraVexFixture.Leer(sql); }

        /// <summary>
        /// Finds the one file of a transaction and suffix and deserializes it into T. Single throws
        /// when no file matches and also when several do, so two runs leaving the same transaction
        /// and suffix would make the lookup fail.
        /// </summary>
        T Archivo<T>(string trans, string sufijo)
        {
            // Named <carpeta>\<trans>-<time>-<sufijo>.xml: without MONO_IOMAP the ".\" stays in the name.
            string f = Directory.GetFiles(fx.RunDir).Single(x =>
            {
                // Drops any leading dots and backslashes, so ".\1001-<time>-TX.xml" is compared as
                // "1001-<time>-TX.xml".
                string n = Path.GetFileName(x).TrimStart('.', '\\');
                return n.StartsWith(trans + "-") && n.EndsWith("-" + sufijo + ".xml");
            });
            using (var r = File.OpenText(f))
                return (T)new XmlSerializer(typeof(T)).Deserialize(r);
        }

        [Fact]
        public void RequestForInvoiceWithVatAndPerception()
        {
            var d = Archivo<FECAEDetRequest>("1001", "TX");
            Assert.Equal(80, d.DocTipo);
            Assert.Equal(30500010912, d.DocNro);
            // Trace: net 1000 + VAT 210 + other taxes 30 = total 1240.
            Assert.Equal(1240, d.ImpTotal);
            Assert.Equal(1000, d.ImpNeto);
            Assert.Equal(210, d.ImpIVA);
            Assert.Equal(30, d.ImpTrib);
            var iva = Assert.Single(d.Iva);
            // One VAT line: id 5 with 210 on a base of 1000, which is 21 percent.
            Assert.Equal(5, iva.Id);
            Assert.Equal(1000, iva.BaseImp);
            Assert.Equal(210, iva.Importe);
            var trib = Assert.Single(d.Tributos);
            Assert.Equal(2, trib.Id);
            Assert.Equal(1000, trib.BaseImp);
            // One other-tax line: rate 3 on a base of 1000 gives 30, the perception named in the
            // class summary.
            Assert.Equal(3, trib.Alic);
            Assert.Equal(30, trib.Importe);
            Assert.Equal("PES", d.MonId);
            // Both dates use yyyyMMdd: payment is due 30 days from today, and the voucher is dated
            // today.
            Assert.Equal(DateTime.Today.AddDays(30).ToString("yyyyMMdd"), d.FchVtoPago);
            Assert.Equal(DateTime.Today.ToString("yyyyMMdd"), d.CbteFch);
        }

        [Fact]
        public void InvoiceWithoutExchangeRateIsSentWithItsPerception()
        {
            // 1004: as 1001 (with its 3% perception), at its own point of sale 3, no exchange rate stored.
            Leer("INSERT INTO Empresas_Suc VALUES (3, 3)");
            // Adds point of sale 3 and a voucher type 'FA3' for it, so 1004 is numbered in its own
            // series and does not move the FA series other tests read.
            Leer("INSERT INTO Cbtes_Tipos VALUES ('FA3', 'FACTURA', 'A', 1, '1', 1, 0, 3, 1, 1, 1)");
            // The voucher starts in state 16, one of the states (16, 17, 18) the fixture waited to
            // clear, with Cotizacion NULL.
            Leer("INSERT INTO Cbtes (Id_Trans, Fecha, Id_Tipo_Cbte, Id_Sucursal, Comprobante_Nro, Id_Cliente, Destinatario, Cuit, Id_Estado_Cbte, Id_Moneda, Cotizacion, "
                + "Imp_Neto, Imp_Gravado, Imp_Gravado2, Imp_Gravado3, Porc_iva, Porc_iva2, Porc_iva3, Imp_IVA, Imp_IVA2, Imp_IVA3, Imp_NoGravado, Imp_Exento, Imp_Percep, "
                + "Imp_Total, Fecha_Venc, id_cond_pago, Id_Centro_Costo) VALUES (1004, CONVERT(DATE, GETDATE()), 'FA3', 3, 0, 2, 'CLIENTE RESPONSABLE S.A.', 30500010912, 16, '$', NULL, "
                + "1000, 1000, 0, 0, 21, 0, 0, 210, 0, 0, 0, 0, 30, 1240, CONVERT(DATE, GETDATE() + 30), 2, 1)");
            // The perception row for 1004: base 1000 at 3, amount 30.
            Leer("INSERT INTO Cbtes_Reten VALUES (1004, 1, 1000, 3, 30)");
            Leer("INSERT INTO Clientes_CtaCte VALUES (1004, 2, GETDATE(), 16, 'FACTURA A PEND.', 1240, 1240)");
            // A second run in the same RunDir, which waits up to 60 seconds for 1004 to leave the
            // pending states, that is, for its state to drop below 16.
            RenraVexFixture.Ejecutar(fx.RunDir, RenraVexFixture.Argumentos(), f => Convert.ToInt32(Leer("SELECT Id_Estado_Cbte FROM Cbtes WHERE Id_Trans = 1004")) < 16, 60000);
            var trib = Assert.Single(Archivo<FECAEDetRequest>("1004", "TX").Tributos);
            Assert.Equal(30, trib.Importe);
            // State 1 is the same state an approved on-account invoice reaches, as 1001 does.
            Assert.Equal(1, Convert.ToInt32(Leer("SELECT Id_Estado_Cbte FROM Cbtes WHERE Id_Trans = 1004")));
        }

        [Fact]
        public void NumberComesFromTheServiceNotTheDatabase()
        {
            // The service had authorised 3 vouchers of this series; the database's next number was 1.
            Assert.Equal(3, Archivo<FERecuperaLastCbteResponse>("1001", "NRO").CbteNro);
            // The service's last number is 3, so the request asks for 4. The database stores 4,
            // and the FA series moves on to 5.
            Assert.Equal(4L, Archivo<FECAEDetRequest>("1001", "TX").CbteDesde);
            Assert.Equal(4, Convert.ToInt32(Leer("SELECT Comprobante_Nro FROM Cbtes WHERE Id_Trans = 1001")));
            Assert.Equal(5, Convert.ToInt32(Leer("SELECT Prox_Nro FROM Cbtes_Tipos WHERE Id_Tipo_Cbte = 'FA'")));
            // The rejected 1002 took no number: the class B series starts at 1 on its own.
            Assert.Equal(1, Convert.ToInt32(Leer("SELECT Comprobante_Nro FROM Cbtes WHERE Id_Trans = 1003")));
        }

        [Fact]
        public void ApprovedInvoicesAreWrittenBack()
        {
            var rx = Archivo<FECAEResponse>("1001", "RX");
            Assert.Equal("A", rx.FeCabResp.Resultado);
            // The CAE from the response must be stored in Nro_Auto_Trib, and its expiry in
            // cai_vence, compared as yyyyMMdd.
            Assert.Equal(rx.FeDetResp[0].CAE, (string)Leer("SELECT Nro_Auto_Trib FROM Cbtes WHERE Id_Trans = 1001"));
            Assert.Equal(14, rx.FeDetResp[0].CAE.Length);
            Assert.Equal(rx.FeDetResp[0].CAEFchVto, ((DateTime)Leer("SELECT cai_vence FROM Cbtes WHERE Id_Trans = 1001")).ToString("yyyyMMdd"));
            // On account: state 1 and the account movement approved and described.
            Assert.Equal(1, Convert.ToInt32(Leer("SELECT Id_Estado_Cbte FROM Cbtes WHERE Id_Trans = 1001")));
            Assert.Equal(1, Convert.ToInt32(Leer("SELECT Id_Estado_Cbte FROM Clientes_CtaCte WHERE Id_Trans = 1001")));
            // Point of sale 2 is padded to four digits and voucher number 4 to eight.
            Assert.Equal("FACTURA A 0002-00000004", (string)Leer("SELECT Descripcion FROM Clientes_CtaCte WHERE Id_Trans = 1001"));
            // Trim removes any padding from the stored value before comparing.
            Assert.Equal("P", ((string)Leer("SELECT Estado FROM Cbtes_Procesos WHERE Id_Trans = 1001 AND Tipo = 'I'")).Trim());
            // Cash sale: state 2 and the cash movement approved; its type is not printed.
            Assert.Equal(2, Convert.ToInt32(Leer("SELECT Id_Estado_Cbte FROM Cbtes WHERE Id_Trans = 1003")));
            Assert.Equal(2, Convert.ToInt32(Leer("SELECT Id_estado_Mov_Caja FROM Cajas_Mov WHERE Id_Trans = 1003")));
            Assert.Equal(0, Convert.ToInt32(Leer("SELECT COUNT(*) FROM Cbtes_Procesos WHERE Id_Trans = 1003")));
            // The fixture's main run must have exited with code 0.
            Assert.Equal(0, fx.Principal.Codigo);
        }

        [Fact]
        public void ApprovedListNamesItsColumnsAsItsQueryDoes()
        {
            var lista = new Cbtes().TraerTodos(1);
            // The column names must equal the names the list's query gives its columns.
            Assert.Equal(new[] { "Trans", "Fecha", "Tipo", "Pto_Venta", "Nro", "Cliente", "Cuit", "CAE" },
                lista.Columns.Cast<DataColumn>().Select(c => c.ColumnName));
        }

        [Fact]
        public void RejectedInvoiceIsVoided()
        {
            var rx = Archivo<FECAEResponse>("1002", "RX");
            Assert.Equal("R", rx.FeCabResp.Resultado);
            Assert.Equal(3, Convert.ToInt32(Leer("SELECT Id_Estado_Cbte FROM Cbtes WHERE Id_Trans = 1002")));
            // Checks that total, taxed amount and VAT add up to 0 after the voucher is voided.
            Assert.Equal(0m, Convert.ToDecimal(Leer("SELECT Imp_Total + Imp_Gravado + Imp_IVA FROM Cbtes WHERE Id_Trans = 1002")));
            // The observation must quote the response's first observation code in parentheses.
            Assert.Contains("(" + rx.FeDetResp[0].Observaciones[0].Code + ")", (string)Leer("SELECT Observacion FROM Cbtes WHERE Id_Trans = 1002"));
            Assert.Equal(DBNull.Value, Leer("SELECT Nro_Auto_Trib FROM Cbtes WHERE Id_Trans = 1002"));
            Assert.Equal(3, Convert.ToInt32(Leer("SELECT Id_Estado_Cbte FROM Cbtes_Items WHERE Id_Trans = 1002")));
            // Closing the window reports the voided count.
            Assert.Contains(fx.Principal.Mensajes, m => m.Contains("anulado: 1"));
        }
    }

    [Collection("RenraVex")]
    public class LineaDeComandosTests
    {
        readonly RenraVexFixture fx;
        public LineaDeComandosTests(RenraVexFixture fx) { this.fx = fx; }

        [Theory]
        [InlineData(new string[0], -1, "Uso: RenraVex")]
        [InlineData(new[] { "-u", "sa", "-s" }, -1, "no se especificó el server")]
        [InlineData(new[] { "-cuit", "0" }, -1, "cuit inválido")]
        [InlineData(new[] { "-cuit", "20-12345678-6" }, -1, "cuit inválido")]
        [InlineData(new[] { "-srv", "wsfe" }, -2, "argumento desconocido: -srv")]
        public void BadCommandLines(string[] args, int codigo, string mensaje)
        {
            // Runs in EmptyDir, where no ticket tool exists. The condition is always true, so the
            // window closes as soon as it is visible, with 5 seconds as the cap. The test expects
            // -1 for usage and argument errors and -2 for an unknown argument.
            var r = RenraVexFixture.Ejecutar(fx.EmptyDir, args, f => true, 5000);
            Assert.Equal(codigo, r.Codigo);
            Assert.Contains(mensaje, r.Mensajes[0]);
        }

        [Fact]
        public void SecondInstanceExitsSilently()
        {
            Assert.Equal(-1, RenraVexFixture.Ejecutar(fx.EmptyDir, new[] { "-?" }, f => true, 5000).Codigo);
            // This run does not release the mutex left by the earlier run, so the program must
            // exit as a second instance with code 0 and no message box.
            var r = RenraVexFixture.Ejecutar(fx.EmptyDir, RenraVexFixture.Argumentos(), f => true, 5000, liberarInstancia: false);
            Assert.Equal(0, r.Codigo);
            Assert.Empty(r.Mensajes);
        }
    }

    [Collection("RenraVex")]
    public class TicketTests
    {
        readonly RenraVexFixture fx;
        public TicketTests(RenraVexFixture fx) { this.fx = fx; }

        static void Vencer()
        {
            // Puts the stored ticket's expiry in the past, so the next run has to deal with an
            // expired ticket.
            RenraVexFixture.Leer("UPDATE xParametros SET Valor_Date = '20150101' WHERE IdParametro = 'RECE_EXP_D'");
        }

        [Fact]
        public void ExpiredTicketIsRenewedWithTheTool()
        {
            Vencer();
            string antes = (string)RenraVexFixture.Leer("SELECT Valor_Memo FROM xParametros WHERE IdParametro = 'RECE_TOKEN'");
            // Waits until the status label reports "validado". After that, the stored expiry must
            // lie in the future and the token must differ from the one before.
            var r = RenraVexFixture.Ejecutar(fx.RunDir, RenraVexFixture.Argumentos(), f => f.Controls.Find("lblEstado", true)[0].Text.Contains("validado"), 30000);
            Assert.Equal(0, r.Codigo);
            Assert.Contains("validado", r.Estado);
            Assert.True((DateTime)RenraVexFixture.Leer("SELECT Valor_Date FROM xParametros WHERE IdParametro = 'RECE_EXP_D'") > DateTime.Now);
            Assert.NotEqual(antes, (string)RenraVexFixture.Leer("SELECT Valor_Memo FROM xParametros WHERE IdParametro = 'RECE_TOKEN'"));
        }

        [Fact]
        public void MissingTicketToolExitsWithMinus3()
        {
            Vencer();
            // EmptyDir holds no CalveVanWSAA.exe, so the ticket cannot be renewed; the test
            // expects exit code -3 and the program's message.
            var r = RenraVexFixture.Ejecutar(fx.EmptyDir, RenraVexFixture.Argumentos(), f => f.Controls.Find("lblEstado", true)[0].Text.Contains("No se pudo"), 30000);
            Assert.Equal(-3, r.Codigo);
            Assert.Contains(r.Mensajes, m => m.Contains("No se pudo obtener el ticket de acceso"));
        }

        [Fact]
        public void TicketNotRenewedByTheToolExitsWithMinus3()
        {
            Vencer();
            // The tool runs but cannot reach the login, so the stored ticket stays expired.
            string dir = Directory.CreateDirectory(Path.Combine(fx.RunDir, "sin-login")).FullName;
            // Overwrite is on, so the copy still works when the folder already holds the tool.
            File.Copy(Path.Combine(fx.RunDir, "CalveVanWSAA.exe"), Path.Combine(dir, "CalveVanWSAA.exe"), true);
            File.WriteAllText(Path.Combine(dir, "CalveVanWSAA.exe.config"),
                "<?xml version=\"1.0\"?><configuration><appSettings><add key=\"WSAA_URL\" value=\"http://127.0.0.1:1/wsaa\" /></appSettings></configuration>");
            var r = RenraVexFixture.Ejecutar(dir, RenraVexFixture.Argumentos(), f => f.Controls.Find("lblEstado", true)[0].Text.Contains("No se pudo"), 30000);
            // The tool runs but leaves the expired ticket in place; the test expects the same -3
            // with its own message.
            Assert.Equal(-3, r.Codigo);
            Assert.Contains(r.Mensajes, m => m.Contains("no se pudo obtener un ticket vigente"));
        }
    }
}
