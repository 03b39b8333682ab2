/*
 * Holds one voucher's fields as plain get/set properties with no validation. TraerCbte fills it
 * from a Cbtes row joined to Cbtes_Tipos.
 */
using System;

namespace RenraVex
{
    /// <summary>
    /// Unset members keep .NET defaults: 0 for the ints, null for the strings and DateTime.MinValue
    /// for Fecha. This is the object TraerCbte returns when no row is found.
    /// </summary>
    public class Entidad_Cbtes
    {
        private int id_Trans;
        private int id_Estado_Cbte;
        private string id_Tipo_Cbte;
        private int comprobante_Nro;
        private int id_Sucursal;
        /// <summary>
        /// Filled from Cbtes_Tipos rather than from the voucher row itself; it is trimmed and is
        /// empty when the database value is null.
        /// </summary>
        private string id_Tributario;
        private DateTime fecha;
    
        public int Id_Trans
        {
            get { return id_Trans; }
            set { id_Trans = value; }
        }

        public int Id_Estado_Cbte
        {
            get { return id_Estado_Cbte; }
            set { id_Estado_Cbte = value; }
        }

        public string Id_Tipo_Cbte
        {
            get { return id_Tipo_Cbte; }
            set { id_Tipo_Cbte = value; }
        }

        public int Comprobante_Nro
        {
            get { return comprobante_Nro; }
            set { comprobante_Nro = value; }
        }

        public int Id_Sucursal
        {
            get { return id_Sucursal; }
            set { id_Sucursal = value; }
        }

        public string Id_Tributario
        {
            get { return id_Tributario; }
            set { id_Tributario = value; }
        }

        public DateTime Fecha
        {
            get { return fecha; }
            set { fecha = value; }
        }
    }
}
