using System.Text;

namespace Logica_VALVATOR
{
    public static class Helper
    {
        /// <summary>
        /// Bytes as upper-case hex, e.g. "04A1B2C3", or "04 A1 B2 C3" with pEspacios.
        /// </summary>
        public static string byteAsString(byte[] pBytes, bool pEspacios)
        {
            if (pBytes == null) return "";
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < pBytes.Length; i++)
            {
                if (pEspacios && i > 0) sb.Append(' ');
                sb.Append(pBytes[i].ToString("X2"));
            }
            return sb.ToString();
        }
    }
}
