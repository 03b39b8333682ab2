namespace CapaEntidades_COTWs
{
    /// <summary>
    /// Where and how the COT file is posted: the service URL, the validation type (ARBA or AGIP)
    /// and the credentials that type sends (User/Password for ARBA, Sign/Token for AGIP).
    /// </summary>
    public class WebServiceCOT
    {
        private string uRL;
        private string tipoValidacion;
        private string user;
        private string password;
        private string sign;
        private string token;

        public string URL
        {
            get { return uRL; }
            set { uRL = value; }
        }
        public string TipoValidacion
        {
            get { return tipoValidacion; }
            set { tipoValidacion = value; }
        }
        public string User
        {
            get { return user; }
            set { user = value; }
        }
        public string Password
        {
            get { return password; }
            set { password = value; }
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
    }
}
