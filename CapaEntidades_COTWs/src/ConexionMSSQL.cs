/*
 * Groups the five strings that describe an MSSQL connection: instance, working database, master
 * database, user and password. The properties only store and return these values, and this class
 * builds no connection string and validates nothing.
 */
namespace CapaEntidades_COTWs
{
    public class ConexionMSSQL
    {
        private string instancia;
        private string baseDatos;
        /// <summary>
        /// BaseDatosMaster is kept apart from BaseDatos, and setting one never changes the other.
        /// </summary>
        private string baseDatosMaster;
        private string usuario;
        private string password;

        public string Instancia
        {
            get { return instancia; }
            set { instancia = value; }
        }
        public string BaseDatos
        {
            get { return baseDatos; }
            set { baseDatos = value; }
        }
        public string BaseDatosMaster
        {
            get { return baseDatosMaster; }
            set { baseDatosMaster = value; }
        }
        public string Usuario
        {
            get { return usuario; }
            set { usuario = value; }
        }
        public string Password
        {
            get { return password; }
            set { password = value; }
        }
    }
}
