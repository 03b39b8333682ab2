namespace RenraVex.AFIP_WsFExV1_Produccion {
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.6.1064.2")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://ar.gov.afip.dif.fexv1/")]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    public class ClsFEXGetCMPR {
        
        private long idField;
        
        private string fecha_cbteField;
        
        private short cbte_tipoField;
        
        private short punto_vtaField;
        
        private long cbte_nroField;
        
        private short tipo_expoField;
        
        private string permiso_existenteField;
        
        private Permiso[] permisosField;
        
        private short dst_cmpField;
        
        private string clienteField;
        
        private long cuit_pais_clienteField;
        
        private string domicilio_clienteField;
        
        private string id_impositivoField;
        
        private string moneda_IdField;
        
        private decimal moneda_ctzField;
        
        private string obs_comercialesField;
        
        private decimal imp_totalField;
        
        private string obsField;
        
        private Cmp_asoc[] cmps_asocField;
        
        private string forma_pagoField;
        
        private string incotermsField;
        
        private string incoterms_DsField;
        
        private short idioma_cbteField;
        
        private Item[] itemsField;
        
        private string fecha_cbte_caeField;
        
        private string fch_venc_CaeField;
        
        private string caeField;
        
        private string resultadoField;
        
        private string motivos_ObsField;
        
        public long Id {
            get {
                return this.idField;
            }
            set {
                this.idField = value;
            }
        }
        
        public string Fecha_cbte {
            get {
                return this.fecha_cbteField;
            }
            set {
                this.fecha_cbteField = value;
            }
        }
        
        public short Cbte_tipo {
            get {
                return this.cbte_tipoField;
            }
            set {
                this.cbte_tipoField = value;
            }
        }
        
        public short Punto_vta {
            get {
                return this.punto_vtaField;
            }
            set {
                this.punto_vtaField = value;
            }
        }
        
        public long Cbte_nro {
            get {
                return this.cbte_nroField;
            }
            set {
                this.cbte_nroField = value;
            }
        }
        
        public short Tipo_expo {
            get {
                return this.tipo_expoField;
            }
            set {
                this.tipo_expoField = value;
            }
        }
        
        public string Permiso_existente {
            get {
                return this.permiso_existenteField;
            }
            set {
                this.permiso_existenteField = value;
            }
        }
        
        public Permiso[] Permisos {
            get {
                return this.permisosField;
            }
            set {
                this.permisosField = value;
            }
        }
        
        public short Dst_cmp {
            get {
                return this.dst_cmpField;
            }
            set {
                this.dst_cmpField = value;
            }
        }
        
        public string Cliente {
            get {
                return this.clienteField;
            }
            set {
                this.clienteField = value;
            }
        }
        
        public long Cuit_pais_cliente {
            get {
                return this.cuit_pais_clienteField;
            }
            set {
                this.cuit_pais_clienteField = value;
            }
        }
        
        public string Domicilio_cliente {
            get {
                return this.domicilio_clienteField;
            }
            set {
                this.domicilio_clienteField = value;
            }
        }
        
        public string Id_impositivo {
            get {
                return this.id_impositivoField;
            }
            set {
                this.id_impositivoField = value;
            }
        }
        
        public string Moneda_Id {
            get {
                return this.moneda_IdField;
            }
            set {
                this.moneda_IdField = value;
            }
        }
        
        public decimal Moneda_ctz {
            get {
                return this.moneda_ctzField;
            }
            set {
                this.moneda_ctzField = value;
            }
        }
        
        public string Obs_comerciales {
            get {
                return this.obs_comercialesField;
            }
            set {
                this.obs_comercialesField = value;
            }
        }
        
        public decimal Imp_total {
            get {
                return this.imp_totalField;
            }
            set {
                this.imp_totalField = value;
            }
        }
        
        public string Obs {
            get {
                return this.obsField;
            }
            set {
                this.obsField = value;
            }
        }
        
        public Cmp_asoc[] Cmps_asoc {
            get {
                return this.cmps_asocField;
            }
            set {
                this.cmps_asocField = value;
            }
        }
        
        public string Forma_pago {
            get {
                return this.forma_pagoField;
            }
            set {
                this.forma_pagoField = value;
            }
        }
        
        public string Incoterms {
            get {
                return this.incotermsField;
            }
            set {
                this.incotermsField = value;
            }
        }
        
        public string Incoterms_Ds {
            get {
                return this.incoterms_DsField;
            }
            set {
                this.incoterms_DsField = value;
            }
        }
        
        public short Idioma_cbte {
            get {
                return this.idioma_cbteField;
            }
            set {
                this.idioma_cbteField = value;
            }
        }
        
        public Item[] Items {
            get {
                return this.itemsField;
            }
            set {
                this.itemsField = value;
            }
        }
        
        public string Fecha_cbte_cae {
            get {
                return this.fecha_cbte_caeField;
            }
            set {
                this.fecha_cbte_caeField = value;
            }
        }
        
        public string Fch_venc_Cae {
            get {
                return this.fch_venc_CaeField;
            }
            set {
                this.fch_venc_CaeField = value;
            }
        }
        
        public string Cae {
            get {
                return this.caeField;
            }
            set {
                this.caeField = value;
            }
        }
        
        public string Resultado {
            get {
                return this.resultadoField;
            }
            set {
                this.resultadoField = value;
            }
        }
        
        public string Motivos_Obs {
            get {
                return this.motivos_ObsField;
            }
            set {
                this.motivos_ObsField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.6.1064.2")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://ar.gov.afip.dif.fexv1/")]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    public class Permiso {
        
        private string id_permisoField;
        
        private int dst_mercField;
        
        public string Id_permiso {
            get {
                return this.id_permisoField;
            }
            set {
                this.id_permisoField = value;
            }
        }
        
        public int Dst_merc {
            get {
                return this.dst_mercField;
            }
            set {
                this.dst_mercField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.6.1064.2")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://ar.gov.afip.dif.fexv1/")]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    public class Cmp_asoc {
        
        private short cbte_tipoField;
        
        private short cbte_punto_vtaField;
        
        private long cbte_nroField;
        
        private long cbte_cuitField;
        
        public short Cbte_tipo {
            get {
                return this.cbte_tipoField;
            }
            set {
                this.cbte_tipoField = value;
            }
        }
        
        public short Cbte_punto_vta {
            get {
                return this.cbte_punto_vtaField;
            }
            set {
                this.cbte_punto_vtaField = value;
            }
        }
        
        public long Cbte_nro {
            get {
                return this.cbte_nroField;
            }
            set {
                this.cbte_nroField = value;
            }
        }
        
        public long Cbte_cuit {
            get {
                return this.cbte_cuitField;
            }
            set {
                this.cbte_cuitField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.6.1064.2")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://ar.gov.afip.dif.fexv1/")]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    public class Item {
        
        private string pro_codigoField;
        
        private string pro_dsField;
        
        private decimal pro_qtyField;
        
        private int pro_umedField;
        
        private decimal pro_precio_uniField;
        
        private decimal pro_bonificacionField;
        
        private decimal pro_total_itemField;
        
        public string Pro_codigo {
            get {
                return this.pro_codigoField;
            }
            set {
                this.pro_codigoField = value;
            }
        }
        
        public string Pro_ds {
            get {
                return this.pro_dsField;
            }
            set {
                this.pro_dsField = value;
            }
        }
        
        public decimal Pro_qty {
            get {
                return this.pro_qtyField;
            }
            set {
                this.pro_qtyField = value;
            }
        }
        
        public int Pro_umed {
            get {
                return this.pro_umedField;
            }
            set {
                this.pro_umedField = value;
            }
        }
        
        public decimal Pro_precio_uni {
            get {
                return this.pro_precio_uniField;
            }
            set {
                this.pro_precio_uniField = value;
            }
        }
        
        public decimal Pro_bonificacion {
            get {
                return this.pro_bonificacionField;
            }
            set {
                this.pro_bonificacionField = value;
            }
        }
        
        public decimal Pro_total_item {
            get {
                return this.pro_total_itemField;
            }
            set {
                this.pro_total_itemField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.6.1064.2")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://ar.gov.afip.dif.fexv1/")]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    public class FEXGetCMPResponse {
        
        private ClsFEXGetCMPR fEXResultGetField;
        
        private ClsFEXErr fEXErrField;
        
        private ClsFEXEvents fEXEventsField;
        
        public ClsFEXGetCMPR FEXResultGet {
            get {
                return this.fEXResultGetField;
            }
            set {
                this.fEXResultGetField = value;
            }
        }
        
        public ClsFEXErr FEXErr {
            get {
                return this.fEXErrField;
            }
            set {
                this.fEXErrField = value;
            }
        }
        
        public ClsFEXEvents FEXEvents {
            get {
                return this.fEXEventsField;
            }
            set {
                this.fEXEventsField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.6.1064.2")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://ar.gov.afip.dif.fexv1/")]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    public class ClsFEXGetCMP {
        
        private short cbte_tipoField;
        
        private short punto_vtaField;
        
        private long cbte_nroField;
        
        public short Cbte_tipo {
            get {
                return this.cbte_tipoField;
            }
            set {
                this.cbte_tipoField = value;
            }
        }
        
        public short Punto_vta {
            get {
                return this.punto_vtaField;
            }
            set {
                this.punto_vtaField = value;
            }
        }
        
        public long Cbte_nro {
            get {
                return this.cbte_nroField;
            }
            set {
                this.cbte_nroField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.6.1064.2")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://ar.gov.afip.dif.fexv1/")]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    public class ClsFEXOutAuthorize {
        
        private long idField;
        
        private long cuitField;
        
        private short cbte_tipoField;
        
        private short punto_vtaField;
        
        private long cbte_nroField;
        
        private string caeField;
        
        private string fch_venc_CaeField;
        
        private string fch_cbteField;
        
        private string resultadoField;
        
        private string reprocesoField;
        
        private string motivos_ObsField;
        
        public long Id {
            get {
                return this.idField;
            }
            set {
                this.idField = value;
            }
        }
        
        public long Cuit {
            get {
                return this.cuitField;
            }
            set {
                this.cuitField = value;
            }
        }
        
        public short Cbte_tipo {
            get {
                return this.cbte_tipoField;
            }
            set {
                this.cbte_tipoField = value;
            }
        }
        
        public short Punto_vta {
            get {
                return this.punto_vtaField;
            }
            set {
                this.punto_vtaField = value;
            }
        }
        
        public long Cbte_nro {
            get {
                return this.cbte_nroField;
            }
            set {
                this.cbte_nroField = value;
            }
        }
        
        public string Cae {
            get {
                return this.caeField;
            }
            set {
                this.caeField = value;
            }
        }
        
        public string Fch_venc_Cae {
            get {
                return this.fch_venc_CaeField;
            }
            set {
                this.fch_venc_CaeField = value;
            }
        }
        
        public string Fch_cbte {
            get {
                return this.fch_cbteField;
            }
            set {
                this.fch_cbteField = value;
            }
        }
        
        public string Resultado {
            get {
                return this.resultadoField;
            }
            set {
                this.resultadoField = value;
            }
        }
        
        public string Reproceso {
            get {
                return this.reprocesoField;
            }
            set {
                this.reprocesoField = value;
            }
        }
        
        public string Motivos_Obs {
            get {
                return this.motivos_ObsField;
            }
            set {
                this.motivos_ObsField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.6.1064.2")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://ar.gov.afip.dif.fexv1/")]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    public class FEXResponseAuthorize {
        
        private ClsFEXOutAuthorize fEXResultAuthField;
        
        private ClsFEXErr fEXErrField;
        
        private ClsFEXEvents fEXEventsField;
        
        public ClsFEXOutAuthorize FEXResultAuth {
            get {
                return this.fEXResultAuthField;
            }
            set {
                this.fEXResultAuthField = value;
            }
        }
        
        public ClsFEXErr FEXErr {
            get {
                return this.fEXErrField;
            }
            set {
                this.fEXErrField = value;
            }
        }
        
        public ClsFEXEvents FEXEvents {
            get {
                return this.fEXEventsField;
            }
            set {
                this.fEXEventsField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.6.1064.2")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://ar.gov.afip.dif.fexv1/")]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    public class ClsFEXRequest {
        
        private long idField;
        
        private string fecha_cbteField;
        
        private short cbte_TipoField;
        
        private short punto_vtaField;
        
        private long cbte_nroField;
        
        private short tipo_expoField;
        
        private string permiso_existenteField;
        
        private Permiso[] permisosField;
        
        private short dst_cmpField;
        
        private string clienteField;
        
        private long cuit_pais_clienteField;
        
        private string domicilio_clienteField;
        
        private string id_impositivoField;
        
        private string moneda_IdField;
        
        private decimal moneda_ctzField;
        
        private string obs_comercialesField;
        
        private decimal imp_totalField;
        
        private string obsField;
        
        private Cmp_asoc[] cmps_asocField;
        
        private string forma_pagoField;
        
        private string incotermsField;
        
        private string incoterms_DsField;
        
        private short idioma_cbteField;
        
        private Item[] itemsField;
        
        public long Id {
            get {
                return this.idField;
            }
            set {
                this.idField = value;
            }
        }
        
        public string Fecha_cbte {
            get {
                return this.fecha_cbteField;
            }
            set {
                this.fecha_cbteField = value;
            }
        }
        
        public short Cbte_Tipo {
            get {
                return this.cbte_TipoField;
            }
            set {
                this.cbte_TipoField = value;
            }
        }
        
        public short Punto_vta {
            get {
                return this.punto_vtaField;
            }
            set {
                this.punto_vtaField = value;
            }
        }
        
        public long Cbte_nro {
            get {
                return this.cbte_nroField;
            }
            set {
                this.cbte_nroField = value;
            }
        }
        
        public short Tipo_expo {
            get {
                return this.tipo_expoField;
            }
            set {
                this.tipo_expoField = value;
            }
        }
        
        public string Permiso_existente {
            get {
                return this.permiso_existenteField;
            }
            set {
                this.permiso_existenteField = value;
            }
        }
        
        public Permiso[] Permisos {
            get {
                return this.permisosField;
            }
            set {
                this.permisosField = value;
            }
        }
        
        public short Dst_cmp {
            get {
                return this.dst_cmpField;
            }
            set {
                this.dst_cmpField = value;
            }
        }
        
        public string Cliente {
            get {
                return this.clienteField;
            }
            set {
                this.clienteField = value;
            }
        }
        
        public long Cuit_pais_cliente {
            get {
                return this.cuit_pais_clienteField;
            }
            set {
                this.cuit_pais_clienteField = value;
            }
        }
        
        public string Domicilio_cliente {
            get {
                return this.domicilio_clienteField;
            }
            set {
                this.domicilio_clienteField = value;
            }
        }
        
        public string Id_impositivo {
            get {
                return this.id_impositivoField;
            }
            set {
                this.id_impositivoField = value;
            }
        }
        
        public string Moneda_Id {
            get {
                return this.moneda_IdField;
            }
            set {
                this.moneda_IdField = value;
            }
        }
        
        public decimal Moneda_ctz {
            get {
                return this.moneda_ctzField;
            }
            set {
                this.moneda_ctzField = value;
            }
        }
        
        public string Obs_comerciales {
            get {
                return this.obs_comercialesField;
            }
            set {
                this.obs_comercialesField = value;
            }
        }
        
        public decimal Imp_total {
            get {
                return this.imp_totalField;
            }
            set {
                this.imp_totalField = value;
            }
        }
        
        public string Obs {
            get {
                return this.obsField;
            }
            set {
                this.obsField = value;
            }
        }
        
        public Cmp_asoc[] Cmps_asoc {
            get {
                return this.cmps_asocField;
            }
            set {
                this.cmps_asocField = value;
            }
        }
        
        public string Forma_pago {
            get {
                return this.forma_pagoField;
            }
            set {
                this.forma_pagoField = value;
            }
        }
        
        public string Incoterms {
            get {
                return this.incotermsField;
            }
            set {
                this.incotermsField = value;
            }
        }
        
        public string Incoterms_Ds {
            get {
                return this.incoterms_DsField;
            }
            set {
                this.incoterms_DsField = value;
            }
        }
        
        public short Idioma_cbte {
            get {
                return this.idioma_cbteField;
            }
            set {
                this.idioma_cbteField = value;
            }
        }
        
        public Item[] Items {
            get {
                return this.itemsField;
            }
            set {
                this.itemsField = value;
            }
        }
    }
}
