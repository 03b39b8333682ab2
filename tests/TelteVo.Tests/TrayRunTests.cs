/*
 * Runs TelteVo.exe under mono against a file-based reader simulation and acts as its UDP peer,
 * checking the messages it sends when cards appear, readers fail, or a close command arrives. Each
 * test gets a fresh temporary folder holding the readers file, and the PCSC_READERS variable tells
 * the run where that file is. Tests write the readers file before Start, wait for the run to come
 * up, then rewrite the file and read datagrams on loopback port 10500. Dispose kills a run that is
 * still alive, frees the port and deletes the folder.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using Xunit;

// TelteVo allows one copy of itself and binds fixed UDP ports, so the runs go one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace TelteVo.Tests
{
    /// <summary>
    /// TelteVo started as its README says (under Xvfb), against two simulated ACS readers of the
    /// PC/SC stand-in; the test is its UDP peer (listens on 10500, sends to 10600).
    /// </summary>
    public class TrayRunTests : IDisposable
    {
        /// <summary>
        /// A unique folder per test instance, also used as the run's working directory.
        /// </summary>
        private readonly string dir = Path.Combine(Path.GetTempPath(), "teltevo-" + Guid.NewGuid().ToString("N"));
        private readonly string readers;
        /// <summary>
        /// Binding happens in the constructor and Dispose closes it, so with parallel runs disabled
        /// only one test holds port 10500 at a time.
        /// </summary>
        private readonly UdpClient peer = new UdpClient(new IPEndPoint(IPAddress.Loopback, 10500));
        private Process run;

        public TrayRunTests()
        {
            Directory.CreateDirectory(dir);
            readers = Path.Combine(dir, "readers.txt");
            // A Receive that gets no datagram within 15 seconds throws SocketException.
            peer.Client.ReceiveTimeout = 15000;
        }

        public void Dispose()
        {
            // run is null when a test fails before Start.
            if (run != null && !run.HasExited) run.Kill();
            peer.Close();
            try { Directory.Delete(dir, true); } catch (IOException) { }
        }

        /// <summary>Writes the readers (cards and serials of reader 1 and 2) in one step.</summary>
        private void Readers(string card1, string card2, int serial1 = 1, int serial2 = 2)
        {
            // One line per reader slot, with name, card, protocol and serial separated by "|"; an
            // empty card field means no card, and the tests write "OFF" to simulate a failed
            // reader.
            File.WriteAllLines(readers + ".new", new[] {
                "ACS ACR1252 1S CL Reader PICC 0|" + card1 + "|T1|" + serial1, "ACS ACR1252 1S CL Reader SAM 0||T0|" + serial1,
                "ACS ACR1252 1S CL Reader PICC 1|" + card2 + "|T1|" + serial2, "ACS ACR1252 1S CL Reader SAM 1||T0|" + serial2 });
            // The new content goes to a side file and then replaces or becomes the readers file,
            // so the file changes in one step.
            if (File.Exists(readers)) File.Replace(readers + ".new", readers, null);
            else File.Move(readers + ".new", readers);
        }

        private void Start()
        {
            // The path is quoted so an output folder with spaces stays one argument.
            var psi = new ProcessStartInfo("mono", "\"" + Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "TelteVo.exe") + "\"")
            { WorkingDirectory = dir, UseShellExecute = false };
            psi.EnvironmentVariables["PCSC_READERS"] = readers;
            run = Process.Start(psi);
        }

        private string Receive()
        {
            var from = new IPEndPoint(IPAddress.Any, 0);
            // Decodes the whole datagram as ASCII; it blocks until the ReceiveTimeout set on the
            // socket.
            return Encoding.ASCII.GetString(peer.Receive(ref from));
        }

        [Fact]
        public void CardOnEachReaderIsReportedWithItsReaderNumber()
        {
            Readers("", "");
            Start();
            // The first card appears only after a three-second pause, so the run starts with both
            // readers empty.
            System.Threading.Thread.Sleep(3000);
            Readers("04A1B2C3", "");
            // Message format is TAGEXT, the two-digit reader number, then the card UID.
            Assert.Equal("TAGEXT 01 04A1B2C3", Receive());
            Readers("", "0455667788AABB");
            Assert.Equal("TAGEXT 02 0455667788AABB", Receive());
        }

        [Fact]
        public void ReadersWithSwappedSerialsReportSwappedNumbers()
        {
            // Slot 0 carries serial 2, so a card there must be reported as reader 02: the number
            // follows the serial, not the slot.
            Readers("", "", 2, 1);
            Start();
            System.Threading.Thread.Sleep(3000);
            Readers("04A1B2C3", "", 2, 1);
            Assert.Equal("TAGEXT 02 04A1B2C3", Receive());
        }

        [Fact]
        public void ReaderFailureIsReportedAndReadingResumesWhenItIsBack()
        {
            Readers("", "");
            Start();
            System.Threading.Thread.Sleep(3000);
            Readers("", "OFF");
            Assert.Equal("ERRAPP TELTEVO", Receive());
            Readers("", "04CAFE01");
            string next;
            // Error messages repeated while the reader was off are skipped until the card report
            // arrives.
            while ((next = Receive()) == "ERRAPP TELTEVO") { }
            Assert.Equal("TAGEXT 02 04CAFE01", next);
        }

        [Fact]
        public void AfterAReaderFailureEachCardIsReportedOnce()
        {
            Readers("", "");
            Start();
            System.Threading.Thread.Sleep(3000);
            Readers("OFF", "");
            Assert.Equal("ERRAPP TELTEVO", Receive());
            Readers("", "");
            // Four seconds with both readers empty and working before the card appears.
            System.Threading.Thread.Sleep(4000);
            Readers("", "04CAFE01");
            string next;
            while ((next = Receive()) == "ERRAPP TELTEVO") { }
            Assert.Equal("TAGEXT 02 04CAFE01", next);
            // With the shorter timeout, any second datagram within two seconds makes the next
            // assertion fail, so it checks the card is reported once.
            peer.Client.ReceiveTimeout = 2000;
            Assert.Throws<SocketException>(() => Receive());
        }

        [Fact]
        public void CloseCommandEndsTheProgram()
        {
            Readers("", "");
            Start();
            System.Threading.Thread.Sleep(3000);
            // The close command ends with CRLF and goes to the run's port 10600.
            byte[] close = Encoding.ASCII.GetBytes("CERAPP\r\n");
            peer.Send(close, close.Length, new IPEndPoint(IPAddress.Loopback, 10600));
            // The run must exit within ten seconds and with exit code 0.
            Assert.True(run.WaitForExit(10000), "TelteVo did not close");
            Assert.Equal(0, run.ExitCode);
        }
    }
}
