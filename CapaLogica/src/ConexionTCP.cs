using CapaEntidades;
using System;
using System.Net.Sockets;
using System.Text;

namespace CapaLogica
{
    public class ConexionTCP
    {
        /* Preparación del comando a enviar a la impresora*/
        private EvolisPrimacy objEntidadesEvolisP = new EvolisPrimacy();
        private Ascii objLogicaAscii = new Ascii();

        public string enviarComando(string pDireccionIP, int pPuerto, string pComando)
        {
            string mensajeRespuesta = "";

            Socket socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);

            /*Creación del arreglo de byte del comando a enviar*/
            byte[] buffer = objLogicaAscii.convertirAsciiAByte(pComando);

            /*Seteado del inicio y fin de comando con STX Y ETX*/
            buffer[0] = objEntidadesEvolisP.inicioCmd;
            // The first and last bytes of the command are overwritten rather than added, so
            // pComando must carry placeholder characters at both ends. An empty command throws
            // IndexOutOfRangeException here, before the try.
            buffer[pComando.Length - 1] = objEntidadesEvolisP.finCmd;

            try
            {
                /*Conexión a la dirección IP e iniciar comunicación*/
                socket.Connect(pDireccionIP, pPuerto);
                socket.Send(buffer);
                // Closing the send side tells the printer the command is complete before the reply
                // is read.
                socket.Shutdown(SocketShutdown.Send);
            }
            catch (Exception)
            {
                // The send-error text doubles as a flag that the finally block checks, so a failed
                // send never attempts a receive.
                mensajeRespuesta = CodErrores.ERRSND.ToString();
                
            }
            finally
            {
                if (mensajeRespuesta != CodErrores.ERRSND.ToString())
                {
                    // On success the reply is read from the same socket, which recibirRespuesta
                    // then closes.
                    mensajeRespuesta = recibirRespuesta(socket);

                    /*funcion para la recepcion de los datos*/
                }
            }

            return mensajeRespuesta;
        }

        public string recibirRespuesta(Socket pSocket)
        {
            string strRespuesta = "";

            byte[] buffer = new byte[512];

            try
            {
                // A single Receive call reads at most 512 bytes; a reply arriving in several
                // segments is returned only in part.
                int bytesRecibidos = pSocket.Receive(buffer, 512, SocketFlags.None);
                // Only the bytes actually received are decoded.
                strRespuesta = Encoding.ASCII.GetString(buffer, 0, bytesRecibidos);
                pSocket.Shutdown(SocketShutdown.Both);
            }
            catch (SocketException)
            {
                strRespuesta = CodErrores.ERRREC.ToString();
                
            }
            finally
            {
                // The socket is closed here whether or not the receive succeeded.
                pSocket.Close();
            }

            return strRespuesta;
        }

        
    }
}
