// Stand-in for the card printer (a device that cannot be had here). It listens on 127.0.0.1 and
// speaks the protocol the card programs use: one TCP connection per command, the command framed as
// ESC + command + CR, then one text reply. It keeps the printer's state and answers from it:
//   Rlr;p     status: OK (ready), CARD (printing), CONTACTLESS (a card waits at the contactless station)
//   Sic       takes a card from the feeder to the contactless station (FEEDER EMPTY when none is left)
//   Se        ends a print sequence (prints the card) and ejects the card inside
//   St        prints a test card and ejects it
//   Ss        opens a print sequence; Wcb;k clears the bitmap; Wt;x;y;font;size;text writes text
//   P...      settings (ribbon, justification, rotation...): kept
// Every card in the feeder has its UID. With a reader file (see stubs/PCSC) the card at the
// contactless station is put on the reader slot inside the printer, and taken off when it leaves.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace EvolisPrinter
{
    public class PrinterStandIn
    {
        private readonly object gate = new object();
        private readonly Queue<string> feeder = new Queue<string>();
        private readonly Dictionary<string, string> settings = new Dictionary<string, string>();
        private TcpListener listener;
        private Thread thread;
        private DateTime busyUntil = DateTime.MinValue;
        private bool sequenceOpen;
        private readonly StringBuilder bitmap = new StringBuilder();

        public int BusyMilliseconds = 3000;
        public string ReaderFile;
        public int ReaderSlot = 1;
        public TextWriter Log = TextWriter.Null;

        public string CardInside { get; private set; }
        public int CardsPrinted { get; private set; }
        public int Port { get { return ((IPEndPoint)listener.LocalEndpoint).Port; } }
        public List<string> Received { get; private set; }

        public PrinterStandIn(IEnumerable<string> cardUids)
        {
            foreach (string uid in cardUids) feeder.Enqueue(uid);
            Received = new List<string>();
        }

        public int CardsInFeeder { get { lock (gate) return feeder.Count; } }

        public void Start(int port)
        {
            listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            thread = new Thread(Serve) { IsBackground = true, Name = "PrinterStandIn" };
            thread.Start();
        }

        public void Stop()
        {
            listener.Stop();
        }

        private void Serve()
        {
            while (true)
            {
                TcpClient client;
                try { client = listener.AcceptTcpClient(); }
                catch (SocketException) { return; }
                catch (ObjectDisposedException) { return; }
                using (client)
                {
                    try
                    {
                        NetworkStream stream = client.GetStream();
                        var data = new MemoryStream();
                        var buffer = new byte[512];
                        int n;
                        // The client closes its sending side after the command.
                        while ((n = stream.Read(buffer, 0, buffer.Length)) > 0)
                        {
                            data.Write(buffer, 0, n);
                            if (buffer[n - 1] == 0x0D) break;
                        }
                        string reply = Execute(data.ToArray());
                        byte[] answer = Encoding.ASCII.GetBytes(reply);
                        stream.Write(answer, 0, answer.Length);
                    }
                    catch (IOException) { }
                }
            }
        }

        /// <summary>Runs one framed command (ESC + command + CR) and gives the printer's reply.</summary>
        public string Execute(byte[] frame)
        {
            if (frame.Length < 2 || frame[0] != 0x1B || frame[frame.Length - 1] != 0x0D)
                return Reply("?", "ERROR FRAME");
            string command = Encoding.ASCII.GetString(frame, 1, frame.Length - 2);
            lock (gate)
            {
                Received.Add(command);
                string[] parts = command.Split(';');
                switch (parts[0])
                {
                    case "Rlr":
                        if (DateTime.Now < busyUntil) return Reply(command, "CARD");
                        if (CardInside != null) return Reply(command, "CONTACTLESS");
                        return Reply(command, "OK");
                    case "Sic":
                        if (CardInside == null)
                        {
                            if (feeder.Count == 0) return Reply(command, "FEEDER EMPTY");
                            CardInside = feeder.Dequeue();
                            PutOnReader(CardInside);
                        }
                        return Reply(command, "OK");
                    case "St":
                        if (!PrintCard("TEST")) return Reply(command, "FEEDER EMPTY");
                        return Reply(command, "OK");
                    case "Ss":
                        sequenceOpen = true;
                        bitmap.Length = 0;
                        return Reply(command, "OK");
                    case "Wcb":
                        bitmap.Length = 0;
                        return Reply(command, "OK");
                    case "Wt":
                        if (!sequenceOpen || parts.Length < 6) return Reply(command, "ERROR SEQUENCE");
                        bitmap.Append(string.Join(";", parts, 5, parts.Length - 5));
                        return Reply(command, "OK");
                    case "Se":
                        if (sequenceOpen)
                        {
                            sequenceOpen = false;
                            if (!PrintCard(bitmap.ToString())) return Reply(command, "FEEDER EMPTY");
                        }
                        else if (CardInside != null)
                        {
                            Eject();
                        }
                        return Reply(command, "OK");
                    default:
                        if (command.StartsWith("P") && parts.Length > 1)
                        {
                            settings[parts[0]] = command;
                            return Reply(command, "OK");
                        }
                        return Reply(command, "ERROR CDE UNKNOWN");
                }
            }
        }

        private bool PrintCard(string text)
        {
            if (CardInside == null)
            {
                if (feeder.Count == 0) return false;
                CardInside = feeder.Dequeue();
            }
            CardsPrinted++;
            Log.WriteLine("printed card {0}: {1}", CardInside, text);
            busyUntil = DateTime.Now.AddMilliseconds(BusyMilliseconds);
            Eject();
            return true;
        }

        private void Eject()
        {
            Log.WriteLine("ejected card {0}", CardInside);
            CardInside = null;
            PutOnReader("");
        }

        private string Reply(string command, string reply)
        {
            Log.WriteLine("{0:HH:mm:ss.fff} <- {1,-22} -> {2,-14} feeder {3}, inside {4}, printed {5}",
                DateTime.Now, command, reply, feeder.Count, CardInside ?? "-", CardsPrinted);
            return reply;
        }

        /// <summary>Writes the card's UID (or none) into the reader slot of the reader file.</summary>
        private void PutOnReader(string uid)
        {
            if (ReaderFile == null) return;
            var lines = new List<string>(File.ReadAllLines(ReaderFile));
            int slot = -1;
            for (int i = 0; i < lines.Count; i++)
            {
                if (lines[i].Trim().Length == 0 || lines[i].TrimStart().StartsWith("#")) continue;
                if (++slot != ReaderSlot) continue;
                string[] f = lines[i].Split('|');
                if (f.Length < 2) Array.Resize(ref f, 2);
                f[1] = uid;
                lines[i] = string.Join("|", f);
            }
            // Replaced whole (written aside, then renamed) so the reader never sees it half written.
            File.WriteAllLines(ReaderFile + ".new", lines.ToArray());
            File.Replace(ReaderFile + ".new", ReaderFile, null);
        }
    }
}
