// Client of the electronic-invoice authorisation web service (wsfev1, SOAP 1.1, document/literal):
// the two operations the program calls, FECompUltimoAutorizado and FECAESolicitar, and the message
// types they carry. The address comes from the setting RenraVex_wsfev1_Service.
namespace RenraVex.wsfev1 {
    using System.Web.Services;
    using System.Web.Services.Protocols;
    using System.Xml.Serialization;

    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [WebServiceBindingAttribute(Name="ServiceSoap", Namespace="http://ar.gov.afip.dif.FEV1/")]
    public partial class Service : SoapHttpClientProtocol {

        /// <summary>
        /// Each new client copies the address from the setting when it is constructed; setting Url
        /// afterwards redirects only that instance.
        /// </summary>
        public Service() {
            this.Url = global::RenraVex.Properties.Settings.Default.RenraVex_wsfev1_Service;
        }

        /// <summary>
        /// Invoke serializes the array in order as children of a FECAESolicitar element in the FEV1
        /// namespace and sends it with this SOAPAction. It returns the deserialized response
        /// children, of which results[0] is the FECAESolicitarResult. A SOAP fault surfaces as a
        /// SoapException, not as a return value.
        /// </summary>
        [SoapDocumentMethodAttribute("http://ar.gov.afip.dif.FEV1/FECAESolicitar", RequestNamespace="http://ar.gov.afip.dif.FEV1/", ResponseNamespace="http://ar.gov.afip.dif.FEV1/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=SoapParameterStyle.Wrapped)]
        public FECAEResponse FECAESolicitar(FEAuthRequest Auth, FECAERequest FeCAEReq) {
            object[] results = this.Invoke("FECAESolicitar", new object[] { Auth, FeCAEReq });
            return ((FECAEResponse)(results[0]));
        }

        /// <summary>
        /// The object array lists Auth, PtoVta and CbteTipo in parameter order, because Invoke maps
        /// them by position onto the request elements.
        /// </summary>
        [SoapDocumentMethodAttribute("http://ar.gov.afip.dif.FEV1/FECompUltimoAutorizado", RequestNamespace="http://ar.gov.afip.dif.FEV1/", ResponseNamespace="http://ar.gov.afip.dif.FEV1/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=SoapParameterStyle.Wrapped)]
        public FERecuperaLastCbteResponse FECompUltimoAutorizado(FEAuthRequest Auth, int PtoVta, int CbteTipo) {
            object[] results = this.Invoke("FECompUltimoAutorizado", new object[] { Auth, PtoVta, CbteTipo });
            return ((FERecuperaLastCbteResponse)(results[0]));
        }
    }

    /// <summary>
    /// Credentials of one call: Token and Sign from an access ticket, and the issuer's CUIT as a
    /// number. It has the same shape as ClsFEXAuthRequest, but it is a separate type in another XML
    /// namespace, so one cannot be passed for the other.
    /// </summary>
    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://ar.gov.afip.dif.FEV1/")]
    public class FEAuthRequest {
        public string Token { get; set; }
        public string Sign { get; set; }
        public long Cuit { get; set; }
    }

    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://ar.gov.afip.dif.FEV1/")]
    public class FECAERequest {
        public FECAECabRequest FeCabReq { get; set; }
        /// <summary>
        /// Written as a FeDetReq wrapper with one FECAEDetRequest element per item; null items are
        /// left out rather than written as nil.
        /// </summary>
        [XmlArrayItemAttribute(IsNullable=false)]
        public FECAEDetRequest[] FeDetReq { get; set; }
    }

    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://ar.gov.afip.dif.FEV1/")]
    public class FECAECabRequest {
        /// <summary>
        /// CantReg is written as set; nothing in this class derives it from FeDetReq.Length, so the
        /// caller keeps the two consistent.
        /// </summary>
        public int CantReg { get; set; }
        public int PtoVta { get; set; }
        public int CbteTipo { get; set; }
    }

    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://ar.gov.afip.dif.FEV1/")]
    public class FECAEDetRequest {
        public int Concepto { get; set; }
        public int DocTipo { get; set; }
        public long DocNro { get; set; }
        /// <summary>
        /// CbteDesde and CbteHasta are long here, while FERecuperaLastCbteResponse.CbteNro is an
        /// int.
        /// </summary>
        public long CbteDesde { get; set; }
        public long CbteHasta { get; set; }
        /// <summary>
        /// Dates are plain strings, so the serializer writes exactly what the caller set and
        /// applies no date format.
        /// </summary>
        public string CbteFch { get; set; }
        /// <summary>
        /// Amounts are doubles written through XmlConvert with invariant culture: 121.0 goes out as
        /// 121 and 21.5 as 21.5, never with a comma.
        /// </summary>
        public double ImpTotal { get; set; }
        public double ImpTotConc { get; set; }
        public double ImpNeto { get; set; }
        public double ImpOpEx { get; set; }
        public double ImpTrib { get; set; }
        public double ImpIVA { get; set; }
        public string FchServDesde { get; set; }
        public string FchServHasta { get; set; }
        public string FchVtoPago { get; set; }
        public string MonId { get; set; }
        public double MonCotiz { get; set; }
        /// <summary>
        /// These lists are optional; a null array leaves its element out of the request entirely.
        /// </summary>
        [XmlArrayItemAttribute(IsNullable=false)]
        public CbteAsoc[] CbtesAsoc { get; set; }
        [XmlArrayItemAttribute(IsNullable=false)]
        public Tributo[] Tributos { get; set; }
        /// <summary>
        /// The property is named Iva, but each item inside it is written as an AlicIva element.
        /// </summary>
        [XmlArrayItemAttribute("AlicIva", IsNullable=false)]
        public AlicIva[] Iva { get; set; }
        [XmlArrayItemAttribute(IsNullable=false)]
        public Opcional[] Opcionales { get; set; }
    }

    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://ar.gov.afip.dif.FEV1/")]
    public class CbteAsoc {
        public int Tipo { get; set; }
        public int PtoVta { get; set; }
        public long Nro { get; set; }
        /// <summary>
        /// Cuit is a string in this type, unlike the long Cuit of FEAuthRequest and
        /// FECAECabResponse.
        /// </summary>
        public string Cuit { get; set; }
        public string CbteFch { get; set; }
    }

    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://ar.gov.afip.dif.FEV1/")]
    public class Tributo {
        /// <summary>
        /// Id is a short, so codes above 32767 cannot be represented.
        /// </summary>
        public short Id { get; set; }
        public string Desc { get; set; }
        public double BaseImp { get; set; }
        public double Alic { get; set; }
        public double Importe { get; set; }
    }

    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://ar.gov.afip.dif.FEV1/")]
    public class AlicIva {
        public int Id { get; set; }
        public double BaseImp { get; set; }
        public double Importe { get; set; }
    }

    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://ar.gov.afip.dif.FEV1/")]
    public class Opcional {
        public string Id { get; set; }
        public string Valor { get; set; }
    }

    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://ar.gov.afip.dif.FEV1/")]
    public class FECAEResponse {
        /// <summary>
        /// Any of the four members stays null when the reply omits it, so readers check for null
        /// before indexing.
        /// </summary>
        public FECAECabResponse FeCabResp { get; set; }
        [XmlArrayItemAttribute(IsNullable=false)]
        public FECAEDetResponse[] FeDetResp { get; set; }
        [XmlArrayItemAttribute(IsNullable=false)]
        public Evt[] Events { get; set; }
        [XmlArrayItemAttribute(IsNullable=false)]
        public Err[] Errors { get; set; }
    }

    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://ar.gov.afip.dif.FEV1/")]
    public class FECAECabResponse {
        public long Cuit { get; set; }
        public int PtoVta { get; set; }
        public int CbteTipo { get; set; }
        public string FchProceso { get; set; }
        public int CantReg { get; set; }
        /// <summary>
        /// Resultado is kept as the raw string from the service; its values are not checked here.
        /// </summary>
        public string Resultado { get; set; }
        public string Reproceso { get; set; }
    }

    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://ar.gov.afip.dif.FEV1/")]
    public class FECAEDetResponse {
        /// <summary>
        /// Value-type fields such as Concepto or CbteDesde read as 0 when the element is absent
        /// from the reply.
        /// </summary>
        public int Concepto { get; set; }
        public int DocTipo { get; set; }
        public long DocNro { get; set; }
        public long CbteDesde { get; set; }
        public long CbteHasta { get; set; }
        public string CbteFch { get; set; }
        public string Resultado { get; set; }
        [XmlArrayItemAttribute(IsNullable=false)]
        public Obs[] Observaciones { get; set; }
        /// <summary>
        /// The CAE and its expiry date come back as unparsed strings.
        /// </summary>
        public string CAE { get; set; }
        public string CAEFchVto { get; set; }
    }

    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://ar.gov.afip.dif.FEV1/")]
    public class FERecuperaLastCbteResponse {
        public int PtoVta { get; set; }
        public int CbteTipo { get; set; }
        /// <summary>
        /// The number the service returns for the given PtoVta and CbteTipo; when the element is
        /// absent it reads as 0.
        /// </summary>
        public int CbteNro { get; set; }
        [XmlArrayItemAttribute(IsNullable=false)]
        public Err[] Errors { get; set; }
        [XmlArrayItemAttribute(IsNullable=false)]
        public Evt[] Events { get; set; }
    }

    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://ar.gov.afip.dif.FEV1/")]
    public class Obs {
        /// <summary>
        /// Obs, Err and Evt share the Code/Msg shape but are distinct XML types, so none can be
        /// assigned to another.
        /// </summary>
        public int Code { get; set; }
        public string Msg { get; set; }
    }

    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://ar.gov.afip.dif.FEV1/")]
    public class Err {
        public int Code { get; set; }
        public string Msg { get; set; }
    }

    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://ar.gov.afip.dif.FEV1/")]
    public class Evt {
        public int Code { get; set; }
        public string Msg { get; set; }
    }
}
