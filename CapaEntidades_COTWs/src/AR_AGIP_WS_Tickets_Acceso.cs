/*
 * Holds one record of paired request and response ticket ids, generation and expiry times, sign
 * and token strings, an approval type character, a numeric Cuit and the requesting PC and Windows
 * user names. Every property reads or writes its private field directly, with no checks or derived
 * values, so the properties can be assigned in any order.
 */
using System;

namespace CapaEntidades_COTWs
{
    public class AR_AGIP_WS_Tickets_Acceso
    {
        private uint id_Ticket_Peticion;
        private uint id_Ticket_Respuesta;
        /// <summary>
        /// Both dates are DateTime.MinValue until set, and nothing here requires Fecha_Expiracion
        /// to be later than Fecha_Generacion.
        /// </summary>
        private DateTime fecha_Generacion;
        private DateTime fecha_Expiracion;
        private string sign;
        private string token;
        /// <summary>
        /// This field is the '\0' character until assigned, and any char is accepted.
        /// </summary>
        private char tipoAprobacion;
        private long cuit;
        private string pC_Peticion;
        private string usuWin_Peticion;

        public uint Id_Ticket_Peticion
        {
            get { return id_Ticket_Peticion; }
            set { id_Ticket_Peticion = value; }
        }
        public uint Id_Ticket_Respuesta
        {
            get { return id_Ticket_Respuesta; }
            set { id_Ticket_Respuesta = value; }
        }
        public DateTime Fecha_Generacion
        {
            get { return fecha_Generacion; }
            set { fecha_Generacion = value; }
        }
        public DateTime Fecha_Expiracion
        {
            get { return fecha_Expiracion; }
            set { fecha_Expiracion = value; }
        }
        public string Sign
        {
            get { return sign; }
            set { sign = value; }
        }
        public string Token
        {
            get { return token; }
            set { token = value; }
        }
        public char TipoAprobacion
        {
            get { return tipoAprobacion; }
            set { tipoAprobacion = value; }
        }
        public long Cuit
        {
            get { return cuit; }
            set { cuit = value; }
        }
        public string PC_Peticion
        {
            get { return pC_Peticion; }
            set { pC_Peticion = value; }
        }
        public string UsuWin_Peticion
        {
            get { return usuWin_Peticion; }
            set { usuWin_Peticion = value; }
        }
    }
}
