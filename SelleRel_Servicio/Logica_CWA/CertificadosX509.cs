using System;
using System.Security.Cryptography.Pkcs;
using System.Security.Cryptography.X509Certificates;

namespace Logica_CWA
{
    /// <summary>
    /// The taxpayer's certificate: loaded from its configuration, it signs ticket requests as CMS
    /// (PKCS#7 SignedData with the content attached and the signer's certificate included).
    /// </summary>
    public class CertificadosX509
    {
        public X509Certificate2 CargarCertificado(Entidades_CWA.Configuracion_Certificado pConfiguracion)
        {
            if (pConfiguracion.Certificado == null || pConfiguracion.Certificado.Length == 0)
            {
                throw new Exception("No hay un certificado cargado para el CUIT " + pConfiguracion.Cuit + ".");
            }
            return new X509Certificate2(pConfiguracion.Certificado, pConfiguracion.Password_Certificado, X509KeyStorageFlags.Exportable);
        }

        public byte[] FirmarCMS(byte[] pContenido, X509Certificate2 pCertificado)
        {
            SignedCms cms = new SignedCms(new ContentInfo(pContenido));
            CmsSigner firmante = new CmsSigner(pCertificado);
            firmante.IncludeOption = X509IncludeOption.EndCertOnly;
            cms.ComputeSignature(firmante);
            return cms.Encode();
        }
    }
}
