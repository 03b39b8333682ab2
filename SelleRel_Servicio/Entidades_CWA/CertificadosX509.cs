namespace Entidades_CWA
{
    /// <summary>
    /// What an access-ticket request is for: the business service it names and the address (WSDL)
    /// of the login web service that issues the ticket.
    /// </summary>
    public class CertificadosX509
    {
        private string idServicioNegocio;
        private string urlWsaaWsdl;

        public string IdServicioNegocio
        {
            get { return idServicioNegocio; }
            set { idServicioNegocio = value; }
        }
        public string UrlWsaaWsdl
        {
            get { return urlWsaaWsdl; }
            set { urlWsaaWsdl = value; }
        }
    }
}
