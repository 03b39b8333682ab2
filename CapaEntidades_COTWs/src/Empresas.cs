namespace CapaEntidades_COTWs
{
    /// <summary>
    /// The company that issues the delivery notes, as read from the master database. Its four
    /// fields go into the 01 and 02 records of the COT file.
    /// </summary>
    public class Empresas
    {
        private string cuit;
        private string razon_Social;
        private string direccion;
        private string cp;

        public string Cuit
        {
            get { return cuit; }
            set { cuit = value; }
        }
        public string Razon_Social
        {
            get { return razon_Social; }
            set { razon_Social = value; }
        }
        public string Direccion
        {
            get { return direccion; }
            set { direccion = value; }
        }
        public string Cp
        {
            get { return cp; }
            set { cp = value; }
        }
    }
}
