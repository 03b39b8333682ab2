/*
 * Reads a contactless card's identifier through PC/SC and returns it as a hex string, or returns a
 * CodErrores name as text when it cannot. leerCredencial opens a system-scope context, connects to
 * the second listed reader, and chooses the T0 or T1 protocol header. It then sends a GET DATA
 * request and converts the reply with respuestaBufferAString. verificarErrores runs after each
 * reader call, so any failed status jumps to the catch that returns ERRLEE.
 */
using System;
using PCSC;
using PCSC.Monitoring;
using CapaEntidades;

namespace CapaLogica
{
    public class Omnkey521
    {
        /// <summary>
        /// Turns any PC/SC status other than Success into a PCSCException, which leerCredencial
        /// maps to ERRLEE.
        /// </summary>
        public void verificarErrores(SCardError err)
        {
            if(err != SCardError.Success)
            {
                throw new PCSCException(err, SCardHelper.StringifyError(err));
            }
        }

        public string respuestaBufferAString(byte[] pBuffer)
        {
            string num_credencial = "";

            // BitConverter renders the whole buffer as "AA-BB-CC-...". The first 11 characters
            // hold the first four bytes, and removing the dashes leaves an eight-digit hex
            // credential such as "AABBCCDD".
            num_credencial = BitConverter.ToString(pBuffer);
            num_credencial = num_credencial.Substring(0, 11);
            num_credencial = num_credencial.Replace("-", "");

            return num_credencial;
        }

        public string leerCredencial()
        {
            string num_credencial = "";

            /*Establecer PCSC*/
            try
            {
                var context = new SCardContext();

                //establecer conexion
                context.Establish(SCardScope.System);

                //traer lector
                var readerNames = context.GetReaders();

                if (readerNames.Length <= 1)
                {
                    return CodErrores.ERRSLE.ToString();
                }
                else
                {
                    var isoReader = new SCardReader(context);

                    // Index 1 is the second reader name, the contactless slot of the Omnikey 5421;
                    // a list of fewer than two names is answered ERRSLE above.
                    var sc = isoReader.Connect(readerNames[1], SCardShareMode.Shared, SCardProtocol.T0 | SCardProtocol.T1);
                    verificarErrores(sc);
                    var activeProtocol = isoReader.ActiveProtocol;

                    IntPtr mifare_803_ProtocolInfo;

                    // T0 and T1 each need their own protocol control header for Transmit, and any
                    // other active protocol returns ERRPNS without sending anything.
                    switch (activeProtocol)
                    {
                        case SCardProtocol.T0: mifare_803_ProtocolInfo = SCardPCI.T0;
                            break;
                        case SCardProtocol.T1: mifare_803_ProtocolInfo = SCardPCI.T1;
                            break;
                        default:
                            return CodErrores.ERRPNS.ToString();
                    }
                    
                    var receiveBuffer = new byte[256];

                    /*HEX FF = 255, HEX CA = 202*/
                    var transmitBuffer = new byte[] { 0xFF, 0xCA, 0x00, 0x00, 0x00 };

                    // This is the PC/SC GET DATA command (class FF, instruction CA, P1 and P2 both
                    // 00), which asks for the card UID. The final 00 requests the full length.
                    sc = isoReader.Transmit(mifare_803_ProtocolInfo, transmitBuffer, ref receiveBuffer);
                    verificarErrores(sc);

                    num_credencial = respuestaBufferAString(receiveBuffer);

                    context.Release();
                }
            }
            catch(PCSCException)
            {
                return CodErrores.ERRLEE.ToString();
            }

            return num_credencial;
        }
    }
}
