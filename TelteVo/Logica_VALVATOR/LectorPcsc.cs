using System;
using System.Collections.Generic;
using PCSC;

namespace Logica_VALVATOR
{
    /// <summary>
    /// An ACS contactless reader over PC/SC: the reader list, the reader's serial number (kept in the
    /// reader's own memory, reached through its escape channel) and the card on the reader.
    /// </summary>
    public class LectorPcsc
    {
        public string nombreLector = "";

        private SCardContext contexto;
        private SCardReader lector;

        // Escape commands to the reader: read and write its serial number (one byte).
        private static readonly byte[] cmdLeerNroSerie = { 0xE0, 0x00, 0x00, 0xF0, 0x00 };
        private static readonly byte[] cmdGrabarNroSerie = { 0xE0, 0x00, 0x00, 0xF1, 0x01, 0x00 };

        /// <summary>
        /// SCARD_CTL_CODE(3500), the escape channel, as pcsc-lite and Windows number it.
        /// </summary>
        private static IntPtr codigoEscape()
        {
            bool unix = Environment.OSVersion.Platform == PlatformID.Unix || Environment.OSVersion.Platform == PlatformID.MacOSX;
            return new IntPtr(unix ? 0x42000000 + 3500 : (0x31 << 16) | (3500 << 2));
        }

        /// <summary>
        /// Names of the ACS readers, contactless (PICC) slots first, so that with two readers the
        /// first two names are the two contactless slots.
        /// </summary>
        public string[] obtenerListadoLectores()
        {
            SCardContext ctx = new SCardContext();
            try
            {
                ctx.Establish(SCardScope.System);
                List<string> picc = new List<string>();
                List<string> otros = new List<string>();
                foreach (string nombre in ctx.GetReaders())
                {
                    if (!nombre.StartsWith("ACS")) continue;
                    if (nombre.Contains("PICC")) picc.Add(nombre);
                    else otros.Add(nombre);
                }
                picc.AddRange(otros);
                return picc.ToArray();
            }
            catch (PCSCException ex)
            {
                throw new PcscException(ex.SCardError, "No se pudo obtener el listado de lectores");
            }
            finally
            {
                ctx.Release();
            }
        }

        /// <summary>
        /// Serial number written in the reader (pLector, or the first ACS reader when empty); the
        /// reader becomes nombreLector. 0 when there is no reader or it cannot be read. The reader
        /// type and the IU-code flag do not change how the serial is read.
        /// </summary>
        public int obtenerNroSerie(bool pBorrarIUCode, string pLector, string pTipo)
        {
            try
            {
                if (pLector == "")
                {
                    string[] lectores = obtenerListadoLectores();
                    if (lectores.Length == 0) return 0;
                    pLector = lectores[0];
                }
                nombreLector = pLector;
                byte[] respuesta = escape(cmdLeerNroSerie);
                return respuesta[respuesta.Length - 1];
            }
            catch (PcscException)
            {
                return 0;
            }
        }

        /// <summary>
        /// Writes pNroSerie into nombreLector's memory; true when the reader confirms it.
        /// </summary>
        public bool grabarNroSerie(int pNroSerie, bool pBorrarIUCode)
        {
            try
            {
                if (nombreLector == "")
                {
                    string[] lectores = obtenerListadoLectores();
                    if (lectores.Length == 0) return false;
                    nombreLector = lectores[0];
                }
                byte[] comando = (byte[])cmdGrabarNroSerie.Clone();
                comando[5] = (byte)pNroSerie;
                byte[] respuesta = escape(comando);
                return respuesta[respuesta.Length - 1] == pNroSerie;
            }
            catch (PcscException)
            {
                return false;
            }
        }

        private byte[] escape(byte[] pComando)
        {
            SCardContext ctx = new SCardContext();
            ctx.Establish(SCardScope.System);
            SCardReader directo = new SCardReader(ctx);
            try
            {
                verificar(directo.Connect(nombreLector, SCardShareMode.Direct, SCardProtocol.Unset), "No se pudo conectar al lector " + nombreLector);
                byte[] respuesta = new byte[64];
                verificar(directo.Control(codigoEscape(), pComando, ref respuesta), "El lector no respondio al comando");
                if (respuesta.Length < 6 || respuesta[0] != 0xE1)
                    throw new PcscException(SCardError.InternalError, "Respuesta del lector invalida");
                return respuesta;
            }
            finally
            {
                if (directo.IsConnected) directo.Disconnect(SCardReaderDisposition.Leave);
                ctx.Release();
            }
        }

        /// <summary>
        /// Connects to the card on pLector (replacing any earlier connection).
        /// </summary>
        public void conectarCredencialLector(string pLector)
        {
            desconectarCredencialLector();
            contexto = new SCardContext();
            contexto.Establish(SCardScope.System);
            lector = new SCardReader(contexto);
            verificar(lector.Connect(pLector, SCardShareMode.Shared, SCardProtocol.T0 | SCardProtocol.T1), "No se pudo conectar a la credencial en " + pLector);
            nombreLector = pLector;
        }

        public void desconectarCredencialLector()
        {
            if (lector != null && lector.IsConnected)
            {
                lector.Disconnect(SCardReaderDisposition.Leave);
            }
            if (contexto != null)
            {
                contexto.Release();
            }
            lector = null;
            contexto = null;
        }

        /// <summary>
        /// Get Data (FF CA P1 00 00) on the connected card: P1 = 0 gives the card's UID.
        /// </summary>
        public byte[] obtenerNroCredencial(byte pBloque)
        {
            if (lector == null || !lector.IsConnected)
                throw new PcscException(SCardError.InvalidHandle, "No hay credencial conectada");
            byte[] comando = { 0xFF, 0xCA, pBloque, 0x00, 0x00 };
            byte[] respuesta = new byte[258];
            IntPtr pci = lector.ActiveProtocol == SCardProtocol.T0 ? SCardPCI.T0 : SCardPCI.T1;
            verificar(lector.Transmit(pci, comando, ref respuesta), "No se pudo leer la credencial");
            int sw = respuesta.Length >= 2 ? (respuesta[respuesta.Length - 2] << 8) | respuesta[respuesta.Length - 1] : 0;
            if (sw != 0x9000)
                throw new CardException(sw, "La credencial rechazo la lectura");
            byte[] datos = new byte[respuesta.Length - 2];
            Array.Copy(respuesta, datos, datos.Length);
            return datos;
        }

        private static void verificar(SCardError pError, string pMensaje)
        {
            if (pError != SCardError.Success)
                throw new PcscException(pError, pMensaje + ": " + SCardHelper.StringifyError(pError));
        }
    }
}
