using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using CapaEntidades;
using CapaLogica;
using EvolisPrinter;
using Xunit;

// The reader tests set PCSC_READERS, which is process-wide, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace CapaLogica.Tests
{
    public class ConexionTCPTests
    {
        [Fact]
        public void CommandGoesOutFramedAndTheReplyComesBack()
        {
            var printer = new PrinterStandIn(new[] { "04A1B2C3" });
            // Start(0) asks for any free port, and the test then reads the chosen one from
            // printer.Port.
            printer.Start(0);
            try
            {
                var tcp = new ConexionTCP();
                Assert.Equal("OK", tcp.enviarComando("127.0.0.1", printer.Port, "<Sic>").TrimEnd('\0'));
                Assert.Equal("04A1B2C3", printer.CardInside);
                Assert.Equal("CONTACTLESS", tcp.enviarComando("127.0.0.1", printer.Port, "<Rlr;p>").TrimEnd('\0'));
                Assert.Equal(new[] { "Sic", "Rlr;p" }, printer.Received.ToArray());
            }
            finally { printer.Stop(); }
        }

        [Fact]
        public void NoPrinterListeningGivesTheSendErrorCode()
        {
            // Binding to port 0 and stopping at once yields a port nothing listens on, so the
            // connection fails and enviarComando is expected to return ERRSND rather than throw.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();

            Assert.Equal("ERRSND", new ConexionTCP().enviarComando("127.0.0.1", port, "<Rlr;p>"));
        }
    }

    public class ArchivoIniTests
    {
        [Fact]
        public void EveryCodeMapsBackToItselfWithItsOwnText()
        {
            var ini = new ArchivoIni();
            var texts = new System.Collections.Generic.HashSet<string>();
            // For every code, parsing its own name must give the code back, and its description
            // must not have been seen before, so no two codes share a text.
            foreach (CodErrores code in Enum.GetValues(typeof(CodErrores)))
            {
                Assert.Equal(code, ini.devolverCodError(code.ToString()));
                Assert.True(texts.Add(ini.devolverDescripcionError(code)), code + " shares its text");
            }
            // A printer status text is recognised as well as code names: FEEDER EMPTY maps to
            // ERROTR.
            Assert.Equal(CodErrores.ERROTR, ini.devolverCodError("FEEDER EMPTY"));
            Assert.StartsWith("ATENCIÓN", ini.devolverDescripcionError(CodErrores.ERROCU));
        }

        [Fact]
        public void ResponseFileHoldsSectionCodeTextAndTag()
        {
            string file = Path.GetTempFileName();
            try
            {
                var ini = new ArchivoIni();
                // The expected description is taken from the entity layer's ArchivoIni field, so
                // the logic layer's text for ERRBVA must match it. The file must hold exactly
                // these four lines in this order.
                ini.GrabarIni(file, "ERRBVA", ini.devolverDescripcionError(CodErrores.ERRBVA), "AABBCCDD");
                Assert.Equal(new[] { "[Respuesta]", "Err_Code=ERRBVA",
                    "Err_Descr=" + new CapaEntidades.ArchivoIni().descrErrorCmd_IMP_BandejaVacia, "Tag=AABBCCDD" },
                    File.ReadAllLines(file));
            }
            finally { File.Delete(file); }
        }
    }

    public class Omnkey521Tests : IDisposable
    {
        private readonly string readers = Path.GetTempFileName();

        public Omnkey521Tests()
        {
            Environment.SetEnvironmentVariable("PCSC_READERS", readers);
        }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("PCSC_READERS", null);
            File.Delete(readers);
        }

        /// <summary>
        /// Writes one reader per line with fields separated by '|', then reads through a new
        /// Omnkey521.
        /// </summary>
        private string Read(params string[] lines)
        {
            File.WriteAllLines(readers, lines);
            return new Omnkey521().leerCredencial();
        }

        [Fact]
        public void ReadsTheUidOfTheCardOnTheContactlessSlot()
        {
            // With two reader lines the tag comes from the second one, and only its first eight
            // characters are expected: 04A1B2C3 out of 04A1B2C3D5E6F7.
            Assert.Equal("04A1B2C3", Read("OMNIKEY 5421 0|3B00|T0", "OMNIKEY 5421 1|04A1B2C3D5E6F7|T1"));
        }

        [Fact]
        public void ReaderFaultsGiveTheirCodes()
        {
            // No lines give ERRSLE, and an empty or OFF tag field gives ERRLEE. A third field of
            // RAW instead of T0 or T1 gives ERRPNS.
            Assert.Equal("ERRSLE", Read());
            Assert.Equal("ERRLEE", Read("OMNIKEY 5421 0||T1", "OMNIKEY 5421 1||T1"));
            Assert.Equal("ERRLEE", Read("OMNIKEY 5421 0||T1", "OMNIKEY 5421 1|OFF|T1"));
            Assert.Equal("ERRPNS", Read("OMNIKEY 5421 0||T1", "OMNIKEY 5421 1|04A1B2C3|RAW"));
        }

        [Fact]
        public void OneReaderNameIsAnsweredAsNoReader()
        {
            // A single line, even one carrying a tag, is expected to read as no reader at all.
            Assert.Equal("ERRSLE", Read("OMNIKEY 5421 0|04A1B2C3|T1"));
        }
    }
}
