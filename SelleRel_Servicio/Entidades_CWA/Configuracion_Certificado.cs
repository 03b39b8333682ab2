namespace Entidades_CWA
{
    /// <summary>
    /// The certificate configuration of the taxpayer who requests access tickets: the CUIT (0 when
    /// no certificate was loaded), the web service it is for ('C': delivery notes), the approval
    /// type ('P' production, else homologation) and the certificate itself (PKCS#12 bytes and
    /// their password).
    /// </summary>
    public class Configuracion_Certificado
    {
        private long cuit;
        private char webService;
        private char tipoAprobacion;
        private byte[] certificado;
        private string password_Certificado;

        public long Cuit
        {
            get { return cuit; }
            set { cuit = value; }
        }
        public char WebService
        {
            get { return webService; }
            set { webService = value; }
        }
        public char TipoAprobacion
        {
            get { return tipoAprobacion; }
            set { tipoAprobacion = value; }
        }
        public byte[] Certificado
        {
            get { return certificado; }
            set { certificado = value; }
        }
        public string Password_Certificado
        {
            get { return password_Certificado; }
            set { password_Certificado = value; }
        }
    }
}
