/*
 * Holds one item line: an int line number, a product id and description, and a decimal quantity,
 * each stored and returned unchanged by its property.
 */
namespace CapaEntidades_COTWs
{
    public class Cbtes_Items
    {
        private int item;
        private string id_Producto;
        private string descripcion_Producto;
        /// <summary>
        /// Cantidad is decimal, so fractional quantities such as 2.5 are kept exactly, and negative
        /// values are not rejected.
        /// </summary>
        private decimal cantidad;

        public int Item
        {
            get { return item; }
            set { item = value; }
        }
        public string Id_Producto
        {
            get { return id_Producto; }
            set { id_Producto = value; }
        }
        public string Descripcion_Producto
        {
            get { return descripcion_Producto; }
            set { descripcion_Producto = value; }
        }
        public decimal Cantidad
        {
            get { return cantidad; }
            set { cantidad = value; }
        }
    }
}
