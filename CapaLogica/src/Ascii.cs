/*
 * Encodes strings to ASCII bytes for the printer command frames.
 */
using System.Text;

namespace CapaLogica
{
    public class Ascii
    {
        public byte[] convertirAsciiAByte(string pCadena)
        {
            byte[] buffer = ASCIIEncoding.ASCII.GetBytes(pCadena);

            return buffer;
        }
    }
}
