// The missing rest of the export-invoice web-service proxy: the client class and the types the
// other classes of this proxy and Form1 use. Form1 only creates the client and the ticket object;
// no operation of this service is called, so the client carries none, and the error and event
// types, only held by the response classes, carry no members.
namespace RenraVex.AFIP_WsFExV1_Produccion {

    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Web.Services.WebServiceBindingAttribute(Name="ServiceSoap", Namespace="http://ar.gov.afip.dif.fexv1/")]
    public partial class Service : System.Web.Services.Protocols.SoapHttpClientProtocol {

        public Service() {
            this.Url = global::RenraVex.Properties.Settings.Default.RenraVex_AFIP_WsFExV1_Produccion_Service;
        }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://ar.gov.afip.dif.fexv1/")]
    public class ClsFEXAuthRequest {

        public string Token { get; set; }

        public string Sign { get; set; }

        public long Cuit { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://ar.gov.afip.dif.fexv1/")]
    public class ClsFEXErr {
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://ar.gov.afip.dif.fexv1/")]
    public class ClsFEXEvents {
    }
}
