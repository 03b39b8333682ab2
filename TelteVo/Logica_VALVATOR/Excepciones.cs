using System;
using PCSC;

namespace Logica_VALVATOR
{
    /// <summary>
    /// A PC/SC call failed (no service, unknown or unavailable reader, card gone...).
    /// </summary>
    public class PcscException : Exception
    {
        public SCardError error;

        public PcscException(SCardError pError, string pMensaje) : base(pMensaje + " (" + pError + ")")
        {
            error = pError;
        }
    }

    /// <summary>
    /// The card answered a command with a status word other than 90 00.
    /// </summary>
    public class CardException : Exception
    {
        public int statusWord;

        public CardException(int pStatusWord, string pMensaje) : base(pMensaje + " (SW " + pStatusWord.ToString("X4") + ")")
        {
            statusWord = pStatusWord;
        }
    }
}
