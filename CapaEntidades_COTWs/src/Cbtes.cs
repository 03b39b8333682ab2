/*
 * Carries the header data of one comprobante record: transaction, client and branch ids, date,
 * delivery and recipient text, an observation, a Nro_Auto_Trib string, sent and response file
 * names and a comprobante number. Its properties pass values straight to and from private fields,
 * so values come back unchanged and no field depends on another.
 */
using System;

namespace CapaEntidades_COTWs
{
    public class Cbtes
    {
        /// <summary>
        /// The int fields are 0 and the string fields are null until set, so a new instance cannot
        /// be told apart from one explicitly given those values.
        /// </summary>
        private int id_Trans;
        private DateTime fecha;
        private string cbte_Descrip;
        private int id_Cliente;
        private string destinatario;
        private string direccion_Entrega;
        private string persona_Recibe;
        private string observacion;
        private string nro_Auto_Trib;
        /// <summary>
        /// Id_Sucursal and Sucursal_Nro are separate fields with no link kept between them, so
        /// setting one leaves the other as it was.
        /// </summary>
        private int id_Sucursal;
        private int sucursal_Nro;
        /// <summary>
        /// Arch_Enviado and Arch_Rta are stored as given, with no check that the names are
        /// non-empty.
        /// </summary>
        private string arch_Enviado;
        private string arch_Rta;
        private int comprobante_Nro;

        public int Id_Trans
        {
            get { return id_Trans; }
            set { id_Trans = value; }
        }
        public DateTime Fecha
        {
            get { return fecha; }
            set { fecha = value; }
        }
        public string Cbte_Descrip
        {
            get { return cbte_Descrip; }
            set { cbte_Descrip = value; }
        }
        public int Id_Cliente
        {
            get { return id_Cliente; }
            set { id_Cliente = value; }
        }
        public string Destinatario
        {
            get { return destinatario; }
            set { destinatario = value; }
        }
        public string Direccion_Entrega
        {
            get { return direccion_Entrega; }
            set { direccion_Entrega = value; }
        }
        public string Persona_Recibe
        {
            get { return persona_Recibe; }
            set { persona_Recibe = value; }
        }
        public string Observacion
        {
            get { return observacion; }
            set { observacion = value; }
        }
        public string Nro_Auto_Trib
        {
            get { return nro_Auto_Trib; }
            set { nro_Auto_Trib = value; }
        }
        public int Id_Sucursal
        {
            get { return id_Sucursal; }
            set { id_Sucursal = value; }
        }
        public int Sucursal_Nro
        {
            get { return sucursal_Nro; }
            set { sucursal_Nro = value; }
        }
        public string Arch_Enviado
        {
            get { return arch_Enviado; }
            set { arch_Enviado = value; }
        }
        public string Arch_Rta
        {
            get { return arch_Rta; }
            set { arch_Rta = value; }
        }
        public int Comprobante_Nro
        {
            get { return comprobante_Nro; }
            set { comprobante_Nro = value; }
        }
    }
}
