// Stand-in for the PC/SC service and its card readers (the PCSC wrapper package is not served here).
// The readers are simulated from a small text file: the path comes from the environment variable
// PCSC_READERS, else "pcsc-readers.txt" in the current directory; no file means no readers.
// The file is read again on every call, so a test or start script puts a card on a reader, takes it
// away or breaks the reader by rewriting the file. One reader per line, fields separated by '|':
//
//   reader name | card | protocol | serial
//
//   card      the card's UID in hex (e.g. 04A1B2C3); empty = no card; OFF = the reader fails
//   protocol  T0, T1 (default) or RAW: the protocol the card answers with
//   serial    the number kept in the reader's own memory (0..255, default 0)
//
// Lines starting with '#' are comments. Change the file by replacing it whole (write a new file,
// then rename it over the old one, as `sed -i` does), so that no reader sees it half written.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace PCSC
{
    internal class SimulatedReader
    {
        public string Name;
        public string Card;
        public SCardProtocol Protocol = SCardProtocol.T1;
        public int Serial;

        public bool Off { get { return string.Equals(Card, "OFF", StringComparison.OrdinalIgnoreCase); } }
        public bool HasCard { get { return !Off && Card.Length > 0; } }

        public byte[] Uid()
        {
            var uid = new byte[Card.Length / 2];
            for (int i = 0; i < uid.Length; i++)
                uid[i] = byte.Parse(Card.Substring(2 * i, 2), NumberStyles.HexNumber);
            return uid;
        }

        /// <summary>ATR of a contactless storage card as PC/SC part 3 builds it (MIFARE Classic 1K).</summary>
        public byte[] Atr()
        {
            return new byte[] { 0x3B, 0x8F, 0x80, 0x01, 0x80, 0x4F, 0x0C, 0xA0, 0x00, 0x00, 0x03, 0x06,
                                0x03, 0x00, 0x01, 0x00, 0x00, 0x00, 0x00, 0x6A };
        }
    }

    internal static class SimulatedReaders
    {
        private static readonly object gate = new object();

        public static string FilePath
        {
            get
            {
                string path = Environment.GetEnvironmentVariable("PCSC_READERS");
                return string.IsNullOrEmpty(path) ? Path.Combine(Environment.CurrentDirectory, "pcsc-readers.txt") : path;
            }
        }

        public static List<SimulatedReader> Load()
        {
            var readers = new List<SimulatedReader>();
            string[] lines;
            lock (gate)
            {
                if (!File.Exists(FilePath)) return readers;
                try { lines = File.ReadAllLines(FilePath); }
                catch (IOException) { return readers; }
            }
            foreach (string raw in lines)
            {
                string line = raw.Trim();
                if (line.Length == 0 || line.StartsWith("#")) continue;
                string[] f = line.Split('|');
                var r = new SimulatedReader { Name = f[0].Trim(), Card = f.Length > 1 ? f[1].Trim() : "" };
                if (f.Length > 2 && f[2].Trim().Length > 0)
                    r.Protocol = (SCardProtocol)Enum.Parse(typeof(SCardProtocol), f[2].Trim(), true);
                if (f.Length > 3 && f[3].Trim().Length > 0) r.Serial = int.Parse(f[3].Trim());
                readers.Add(r);
            }
            return readers;
        }

        public static SimulatedReader Find(string name)
        {
            foreach (var r in Load())
                if (r.Name == name) return r;
            return null;
        }

        /// <summary>Replaces the file in one step (write aside, then rename), so that a reader never
        /// sees it half written. Whoever changes the reader file should do the same.</summary>
        public static void WriteWhole(string path, string text)
        {
            string aside = path + ".new";
            File.WriteAllText(aside, text);
            File.Replace(aside, path, null);
        }

        /// <summary>Writes a reader's serial back into the file (the reader's own memory).</summary>
        public static void SaveSerial(string name, int serial)
        {
            lock (gate)
            {
                var sb = new StringBuilder();
                foreach (string raw in File.ReadAllLines(FilePath))
                {
                    string[] f = raw.Split('|');
                    if (!raw.TrimStart().StartsWith("#") && f[0].Trim() == name)
                    {
                        sb.Append(f[0].Trim()).Append('|').Append(f.Length > 1 ? f[1].Trim() : "").Append('|')
                          .Append(f.Length > 2 ? f[2].Trim() : "").Append('|').Append(serial).Append('\n');
                    }
                    else sb.Append(raw).Append('\n');
                }
                WriteWhole(FilePath, sb.ToString());
            }
        }
    }
}
