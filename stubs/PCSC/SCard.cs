// Stand-in for the PC/SC wrapper package "PCSC" (context, reader, errors, protocols), written from
// the calls the card programs make. It works on the simulated readers of SimulatedReaders.cs.
using System;
using System.Collections.Generic;

namespace PCSC
{
    /// <summary>
    /// Imitates the PC/SC context, reader and error types over the readers in SimulatedReaders,
    /// which every call reads afresh. Establish only sets a flag that GetReaders and Connect check.
    /// Connect records the card it found, so Transmit answers RemovedCard once the file shows
    /// another card or none. No PC/SC service is ever called, and no command reaches a card.
    /// </summary>
    public enum SCardError : long
    {
        Success = 0,
        InternalError = 0x80100001,
        InvalidHandle = 0x80100003,
        InvalidParameter = 0x80100004,
        UnknownReader = 0x80100009,
        SharingViolation = 0x8010000B,
        NoSmartcard = 0x8010000C,
        ProtocolMismatch = 0x8010000F,
        NotReady = 0x80100010,
        InsufficientBuffer = 0x80100008,
        ReaderUnavailable = 0x80100017,
        NoService = 0x8010001D,
        NoReadersAvailable = 0x8010002E,
        UnsupportedFeature = 0x80100022,
        RemovedCard = 0x80100069,
    }

    public enum SCardScope { User = 0, Terminal = 1, System = 2 }

    public enum SCardShareMode { Exclusive = 1, Shared = 2, Direct = 3 }

    [Flags]
    public enum SCardProtocol { Unset = 0, T0 = 1, T1 = 2, Raw = 4, Any = T0 | T1 }

    public enum SCardReaderDisposition { Leave = 0, Reset = 1, Unpower = 2, Eject = 3 }

    /// <summary>Protocol control information handed to Transmit; the value names the protocol.</summary>
    public static class SCardPCI
    {
        public static readonly IntPtr T0 = new IntPtr((int)SCardProtocol.T0);
        public static readonly IntPtr T1 = new IntPtr((int)SCardProtocol.T1);
        public static readonly IntPtr Raw = new IntPtr((int)SCardProtocol.Raw);
    }

    public static class SCardHelper
    {
        public static string StringifyError(SCardError error)
        {
            switch (error)
            {
                case SCardError.Success: return "No error.";
                case SCardError.UnknownReader: return "The specified reader name is not recognized.";
                case SCardError.NoSmartcard: return "The operation requires a smart card, but no smart card is currently in the device.";
                case SCardError.ProtocolMismatch: return "The requested protocols are incompatible with the protocol currently in use with the smart card.";
                case SCardError.ReaderUnavailable: return "The specified reader is not currently available for use.";
                case SCardError.NoReadersAvailable: return "Cannot find a smart card reader.";
                case SCardError.InvalidHandle: return "The supplied handle was invalid.";
                case SCardError.RemovedCard: return "The smart card has been removed, so that further communication is not possible.";
                case SCardError.InsufficientBuffer: return "The data buffer to receive returned data is too small for the returned data.";
                case SCardError.UnsupportedFeature: return "This smart card does not support the requested feature.";
                default: return "PC/SC error " + error + ".";
            }
        }
    }

    public class PCSCException : Exception
    {
        public SCardError SCardError { get; private set; }

        public PCSCException(SCardError error, string message) : base(message)
        {
            SCardError = error;
        }

        public PCSCException(SCardError error) : this(error, SCardHelper.StringifyError(error)) { }
    }

    public class SCardContext : IDisposable
    {
        private bool established;

        /// <summary>
        /// Only sets a flag and ignores the scope. The real wrapper asks the PC/SC service for a
        /// context and throws if it gets none, but this never fails.
        /// </summary>
        public void Establish(SCardScope scope)
        {
            established = true;
        }

        public bool IsValid()
        {
            return established;
        }

        /// <summary>Names of the attached readers, in the order the system lists them (none: empty).</summary>
        public string[] GetReaders()
        {
            if (!established) throw new PCSCException(SCardError.InvalidHandle);
            var names = new List<string>();
            foreach (var r in SimulatedReaders.Load()) names.Add(r.Name);
            return names.ToArray();
        }

        public void Release()
        {
            established = false;
        }

        public void Dispose()
        {
            Release();
        }
    }

    public class SCardReader : IDisposable
    {
        private readonly SCardContext context;
        private string connectedCard;

        public SCardReader(SCardContext context)
        {
            this.context = context;
        }

        public string ReaderName { get; private set; }
        public SCardProtocol ActiveProtocol { get; private set; }
        public bool IsConnected { get { return ReaderName != null; } }

        public SCardError Connect(string readerName, SCardShareMode mode, SCardProtocol preferredProtocol)
        {
            if (!context.IsValid()) return SCardError.InvalidHandle;
            var r = SimulatedReaders.Find(readerName);
            if (r == null) return SCardError.UnknownReader;
            if (r.Off) return SCardError.ReaderUnavailable;
            if (mode == SCardShareMode.Direct)
            {
                ActiveProtocol = SCardProtocol.Unset;
            }
            else
            {
                if (!r.HasCard) return SCardError.NoSmartcard;
                if (r.Protocol != SCardProtocol.Raw && (r.Protocol & preferredProtocol) == 0) return SCardError.ProtocolMismatch;
                ActiveProtocol = r.Protocol;
                connectedCard = r.Card;
            }
            ReaderName = readerName;
            return SCardError.Success;
        }

        /// <summary>
        /// The disposition is ignored, so the simulated card is not reset, unpowered or ejected,
        /// whereas a PC/SC disconnect acts on it.
        /// </summary>
        public SCardError Disconnect(SCardReaderDisposition disposition)
        {
            if (ReaderName == null) return SCardError.InvalidHandle;
            ReaderName = null;
            connectedCard = null;
            ActiveProtocol = SCardProtocol.Unset;
            return SCardError.Success;
        }

        /// <summary>Sends an APDU to the card. Answers the Get Data command for the card's UID
        /// (FF CA 00 00 Le); any other command is answered 6D 00.</summary>
        public SCardError Transmit(IntPtr sendPci, byte[] sendBuffer, ref byte[] receiveBuffer)
        {
            SimulatedReader r;
            SCardError err = Current(out r, true);
            if (err != SCardError.Success) return err;
            if (sendPci.ToInt64() != (long)ActiveProtocol) return SCardError.InvalidParameter;
            byte[] answer;
            // Only the UID Get Data command is recognised, and P2 and Le are not checked. Every
            // other command gets 6D 00, where a real card or reader answers each command in its
            // own way.
            if (sendBuffer.Length >= 5 && sendBuffer[0] == 0xFF && sendBuffer[1] == 0xCA && sendBuffer[2] == 0)
            {
                byte[] data = r.Uid();
                answer = new byte[data.Length + 2];
                Array.Copy(data, answer, data.Length);
                answer[data.Length] = 0x90;
                answer[data.Length + 1] = 0x00;
            }
            else
            {
                answer = new byte[] { 0x6D, 0x00 };
            }
            return Answer(answer, ref receiveBuffer);
        }

        /// <summary>Control codes of the reader's escape channel (SCARD_CTL_CODE(3500)) as pcsc-lite and
        /// Windows number them.</summary>
        public const int EscapeCodeLite = 0x42000000 + 3500;
        public const int EscapeCodeWindows = (0x31 << 16) | (3500 << 2);

        /// <summary>Escape commands to the reader itself. The simulated reader keeps one byte of its own
        /// memory, its serial: E0 00 00 F0 00 reads it, E0 00 00 F1 01 nn writes it; both answer
        /// E1 00 00 00 01 nn.</summary>
        public SCardError Control(IntPtr controlCode, byte[] sendBuffer, ref byte[] receiveBuffer)
        {
            SimulatedReader r;
            SCardError err = Current(out r, false);
            if (err != SCardError.Success) return err;
            long code = controlCode.ToInt64();
            if (code != EscapeCodeLite && code != EscapeCodeWindows) return SCardError.UnsupportedFeature;
            if (sendBuffer.Length < 5 || sendBuffer[0] != 0xE0) return SCardError.InvalidParameter;
            if (sendBuffer[3] == 0xF1 && sendBuffer.Length >= 6)
            {
                r.Serial = sendBuffer[5];
                SimulatedReaders.SaveSerial(r.Name, r.Serial);
            }
            else if (sendBuffer[3] != 0xF0)
            {
                return SCardError.InvalidParameter;
            }
            return Answer(new byte[] { 0xE1, 0x00, 0x00, 0x00, 0x01, (byte)r.Serial }, ref receiveBuffer);
        }

        private SCardError Current(out SimulatedReader r, bool needCard)
        {
            r = null;
            if (ReaderName == null) return SCardError.InvalidHandle;
            r = SimulatedReaders.Find(ReaderName);
            if (r == null) return SCardError.UnknownReader;
            if (r.Off) return SCardError.ReaderUnavailable;
            if (needCard && (!r.HasCard || r.Card != connectedCard)) return SCardError.RemovedCard;
            return SCardError.Success;
        }

        private static SCardError Answer(byte[] answer, ref byte[] receiveBuffer)
        {
            if (receiveBuffer == null || receiveBuffer.Length < answer.Length) return SCardError.InsufficientBuffer;
            Array.Copy(answer, receiveBuffer, answer.Length);
            // Like the wrapper, the buffer is cut to the bytes received.
            Array.Resize(ref receiveBuffer, answer.Length);
            return SCardError.Success;
        }

        public void Dispose()
        {
            if (ReaderName != null) Disconnect(SCardReaderDisposition.Leave);
        }
    }
}
