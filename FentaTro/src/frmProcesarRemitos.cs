/*
 * Runs a polling loop that sends pending remittances to a validation web service and records each
 * answer in the database. On load, the form writes SQL Server connection strings built from the
 * arguments into the application config, reads the service parameters and the company data, and
 * for AGIP validation also needs an active access ticket. The timer is started only when all of
 * these succeed. Every ten seconds the timer rereads the pending remittances, shows them in the
 * grid and, if there are any, passes them to procesarRemitosPendientesAprobacion. That method
 * builds a COT file per remittance, sends it, and marks it approved or annulled. Approved and
 * rejected remittances accumulate in two lists that the counter labels open in a separate window.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using System.Windows.Forms;
using CapaEntidades_COTWs;
// CapaLogica_COTWs is named in full below: its Cbtes, Empresas, WebServiceCOT and AR_AGIP_WS_Tickets_Acceso would clash with the entities.


namespace FentaTro
{
    public partial class frmProcesarRemitos : Form
    {
        /// <summary>
        /// The constructor replaces this instance with the entity built in Main.
        /// </summary>
        ConexionMSSQL ObjEntidadConexionMSSQL = new ConexionMSSQL();
        System.Configuration.Configuration config = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);
        /// <summary>
        /// Filled by obtenerDatosEmpresa and passed to every COT file generation.
        /// </summary>
        Empresas ObjEntidadEmpresa = new Empresas();
        /// <summary>
        /// Holds the URL, validation type and credentials sent with every remittance.
        /// cargarConfiguraciones sets the URL and type, plus user and password for ARBA, and
        /// obtenerTicketAccesoAGIPActivo adds sign and token for AGIP.
        /// </summary>
        WebServiceCOT ObjEntidadWSCOT = new WebServiceCOT();
        AR_AGIP_WS_Tickets_Acceso ObjTicketAccesoAGIP = new AR_AGIP_WS_Tickets_Acceso();

        /// <summary>
        /// Entries are appended as remittances are processed and none are removed here, so the
        /// windows opened from the counter labels show everything handled since the form started.
        /// </summary>
        List<Cbtes> ObjLista_Cbtes_Aprobados = new List<Cbtes>();
        List<Cbtes> ObjLista_Cbtes_Anulados = new List<Cbtes>();

        /// <summary>
        /// Set from the COT_Impr_Remito parameter; when true, each approved remittance is also
        /// added through Cbtes_Procesos.
        /// </summary>
        bool Flag_Genera_Cbtes_Procesos = false;
        
        int Id_Empresa;

        /// <summary>
        /// CantRemitosPendAprob is overwritten on each poll, while the approved and annulled counts
        /// only grow, in step with the two lists.
        /// </summary>
        int CantRemitosPendAprob = 0;
        int CantRemitosAprobados = 0;
        int CantRemitosAnulados = 0;

        public frmProcesarRemitos(int pId_Empresa, ConexionMSSQL pObjEntidadConexionMSSQL)
        {
            Id_Empresa = pId_Empresa;
            ObjEntidadConexionMSSQL = pObjEntidadConexionMSSQL;

            InitializeComponent();
        }

        private void frmProcesarRemitos_Load(object sender, EventArgs e)
        {
            this.Text = Application.ProductName + " - " + Application.ProductVersion;

            try
            {
                // The connection strings are saved before inicializar runs its parameter, company
                // and ticket reads, and the timer is enabled only if both steps return true.
                if (actualizarCadenaConexion())
                {
                    if (inicializar())
                    {
                        timerCargarRemitosPendientesAprob.Enabled = true;
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception closes the form. A false return instead leaves the timer off, and
                // inicializar closes the form itself in some of those cases.
                MessageBox.Show(ex.Message);
                Close();
            }
        }

        private void timerCargarRemitosPendientesAprob_Tick(object sender, EventArgs e)
        {
            cargarRemitosPendientesAprobacion();
        }

        private void lblCantRemitosAprobados_Click(object sender, EventArgs e)
        {
            // The approved list is shown in a non-modal window only when at least one remittance
            // has been approved.
            if (CantRemitosAprobados > 0)
            {
                frmCbtes_Procesados ObjVtnCbtes_Proc = new frmCbtes_Procesados("APROBADOS", ObjLista_Cbtes_Aprobados);
                ObjVtnCbtes_Proc.Show();
            }
        }

        private void lblCantRemitosRechazados_Click(object sender, EventArgs e)
        {
            // Same as the approved label, using the rejected list and its count.
            if (CantRemitosAnulados > 0)
            {
                frmCbtes_Procesados ObjVtnCbtes_Proc = new frmCbtes_Procesados("RECHAZADOS", ObjLista_Cbtes_Anulados);
                ObjVtnCbtes_Proc.Show();
            }
        }

        private void btnCerrar_Click(object sender, EventArgs e)
        {
            Close();
        }

        bool inicializar()
        {
            bool Flag_Inicializado = false;

            try
            {
                if (cargarConfiguraciones())
                {
                    if (obtenerDatosEmpresa(Id_Empresa))
                    {
                        // The type is shown before it is checked, so it stays visible even when
                        // initialization fails.
                        lblTipoValidacion.Text = ObjEntidadWSCOT.TipoValidacion;

                        //Debemos contar con un ticket de AGIP Activo por que llamaremos al WebService de AGIP
                        if (ObjEntidadWSCOT.TipoValidacion == "AGIP")
                        {
                            if (obtenerTicketAccesoAGIPActivo())
                            {
                                Flag_Inicializado = true;
                            }
                            else
                            {
                                MessageBox.Show("NO HAY NIGÚN TICKET DE ACCESO DE AGIP AL WEBSERVICE ACTIVO.");
                            }
                        }

                        // ARBA needs no ticket. Any type other than AGIP or ARBA leaves
                        // Flag_Inicializado false without a message or closing the form.
                        if (ObjEntidadWSCOT.TipoValidacion == "ARBA")
                        {
                            Flag_Inicializado = true;
                        }
                    }
                    else
                    {
                        MessageBox.Show("NO SE PUDIERON CARGAR CORRECTAMENTE LOS DATOS DE LA EMPRESA. Id_Empresa: " + Id_Empresa.ToString());
                        // The form is closed here, but false is still returned, so the Load
                        // handler does not start the timer.
                        Close();
                    }
                }
                else
                {
                    MessageBox.Show("NO SE PUDIERON CARGAR CORRECTAMENTE LAS CONFIGURACIONES");
                    Close();
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("Aplicación: FentaTro. Método: inicializar(). Detalle: " + ex.Message, "EXCEPCIÓN!");
                Close();
            }

            return Flag_Inicializado;
        }

        private bool obtenerTicketAccesoAGIPActivo()
        { 
            bool Flag_Activo = false;
            CapaLogica_COTWs.AR_AGIP_WS_Tickets_Acceso BLAR_AGIP_WS_Tickets_Acceso = new CapaLogica_COTWs.AR_AGIP_WS_Tickets_Acceso();

            try
            {
                ObjTicketAccesoAGIP = BLAR_AGIP_WS_Tickets_Acceso.TraerTicketActivo();

                // The ticket counts as active when Id_Ticket_Respuesta is nonzero; zero is taken
                // as no ticket.
                if (ObjTicketAccesoAGIP.Id_Ticket_Respuesta != 0)
                {
                    Flag_Activo = true;
                    lblTicketAccesoWSTag.Visible = true;
                    lblTicketAccesoWS.Visible = true;
                    lblTicketAccesoWS.Text = "SI. Vence: " + ObjTicketAccesoAGIP.Fecha_Expiracion.ToString("dd/MM/yyyy HH:mm");
                    // Sign and token are copied into the service entity only here, during
                    // initialization, so every AGIP request uses the ticket read at startup.
                    ObjEntidadWSCOT.Sign = ObjTicketAccesoAGIP.Sign;
                    ObjEntidadWSCOT.Token = ObjTicketAccesoAGIP.Token;
                }
                else
                {
                    Flag_Activo = false;
                    lblTicketAccesoWSTag.Visible = true;
                    lblTicketAccesoWS.Visible = true;
                    lblTicketAccesoWS.Text = "NO. VERIFIQUE QUE EL SERVICIO DE WINDOWS: SelleRel este funcionado.";
                }
            }
            catch (Exception ex)
            {
                // After an exception the flag stays false.
                MessageBox.Show(ex.Message);
            }

            return Flag_Activo;
        }

        bool actualizarCadenaConexion()
        {
            bool actualizarCadenaExitosamente = false;

            //Servidor_BaseDatos
            string strConexionSQL = "Server=" + ObjEntidadConexionMSSQL.Instancia
                                        + ";DataBase=" + ObjEntidadConexionMSSQL.BaseDatos
                                        + ";User Id=" + ObjEntidadConexionMSSQL.Usuario
                                        + ";Password=" + ObjEntidadConexionMSSQL.Password;

            // This string matches the first in server, user and password and differs only in the
            // database, which is the master database name from the fourth argument.
            string strConexionSQLMaster = "Server=" + ObjEntidadConexionMSSQL.Instancia
                                        + ";DataBase=" + ObjEntidadConexionMSSQL.BaseDatosMaster
                                        + ";User Id=" + ObjEntidadConexionMSSQL.Usuario
                                        + ";Password=" + ObjEntidadConexionMSSQL.Password;

            try
            {
                //Actualizamos la info de la conexion en el archivo de configuración
                System.Configuration.Configuration Objconfig = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);

                // The config file must already hold entries named strSQL and strSQLMaster. A
                // missing name makes the indexer return null, and the resulting exception is
                // caught and reported, so the method returns false.
                Objconfig.ConnectionStrings.ConnectionStrings["strSQL"].ConnectionString = strConexionSQL;
                Objconfig.ConnectionStrings.ConnectionStrings["strSQLMaster"].ConnectionString = strConexionSQLMaster;

                // Modified mode writes only the changed settings back to the executable's config
                // file.
                Objconfig.Save(ConfigurationSaveMode.Modified);
                // The data layer reads the strings through ConfigurationManager, which keeps the
                // file as first loaded: reload the section so it sees the values just saved.
                ConfigurationManager.RefreshSection("connectionStrings");
                actualizarCadenaExitosamente = true;
            }
            catch (Exception ex)
            {
                MessageBox.Show("EXCEPCION GRAL: VENTANA: frmProcesarRemitos. CLASE: Cbtes. METODO: actualizarCadenaConexion(). DETALLE:" + ex.Message);
            }

            return actualizarCadenaExitosamente;
        }

        bool cargarConfiguraciones()
        {           
            bool ConfiguracionesCargadasConExito = false;

            CapaLogica_COTWs.xParametros BLxParam = new CapaLogica_COTWs.xParametros();

            try
            {
                // Only a value that converts to 1 turns the flag on. A value that fails to convert
                // throws, and then the whole method returns false.
                if (Convert.ToInt32(BLxParam.CF_xParam("COT_Impr_Remito")) == 1)
                {
                    Flag_Genera_Cbtes_Procesos = true;
                }

                ObjEntidadWSCOT.URL = BLxParam.CF_xParam("COT_WS_ServidorPOST");
                ObjEntidadWSCOT.TipoValidacion = BLxParam.CF_xParam("COT_Tipo_Validacion");

                // User and password are read only for ARBA, while AGIP gets its sign and token
                // from the access ticket.
                if (ObjEntidadWSCOT.TipoValidacion == "ARBA")
                {
                    ObjEntidadWSCOT.User = BLxParam.CF_xParam("COT_ARBA_User");
                    ObjEntidadWSCOT.Password = BLxParam.CF_xParam("COT_ARBA_Password");
                }

                // Success needs a non-empty URL and type, and then either AGIP, or ARBA with a
                // non-empty user and password. For example, ARBA with an empty password returns
                // false even when the URL is set.
                if (ObjEntidadWSCOT.URL != "" && ObjEntidadWSCOT.URL != null &&
                    ObjEntidadWSCOT.TipoValidacion != "" && ObjEntidadWSCOT.TipoValidacion != null)
                {
                    if (ObjEntidadWSCOT.TipoValidacion == "AGIP")
                    {
                        ConfiguracionesCargadasConExito = true;
                    }

                    if (ObjEntidadWSCOT.TipoValidacion == "ARBA" &&
                        ObjEntidadWSCOT.User != "" && ObjEntidadWSCOT.User != null &&
                        ObjEntidadWSCOT.Password != "" && ObjEntidadWSCOT.Password != null)
                    {
                        ConfiguracionesCargadasConExito = true;
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("Aplicación: FentaTro. Método: cargarConfiguraciones(). Detalle: " + ex.Message, "EXCEPCIÓN!");
            }

            return ConfiguracionesCargadasConExito;
        }

        bool obtenerDatosEmpresa(int pId_Empresa)
        {
            bool DatosDeEmpresaCargados = false;

            CapaLogica_COTWs.Empresas BLEmpresas = new CapaLogica_COTWs.Empresas();

            try
            {
                ObjEntidadEmpresa = BLEmpresas.ObtenerDatosEmpresa(pId_Empresa);

                // Razon_Social, Direccion, Cuit and Cp must all be non-null and non-empty, so a
                // single blank field makes initialization fail.
                if (ObjEntidadEmpresa.Razon_Social != null && ObjEntidadEmpresa.Razon_Social != "" &&
                    ObjEntidadEmpresa.Direccion != null && ObjEntidadEmpresa.Direccion != "" &&
                    ObjEntidadEmpresa.Cuit != null && ObjEntidadEmpresa.Cuit != "" &&
                    ObjEntidadEmpresa.Cp != null && ObjEntidadEmpresa.Cp != "")
                {
                    DatosDeEmpresaCargados = true;
                }
                else
                {
                    DatosDeEmpresaCargados = false;
                }
            }
            catch (Exception ex)
            {
                // After an exception the result stays false.
                MessageBox.Show(ex.Message);
            }

            return DatosDeEmpresaCargados;
        }

        void cargarRemitosPendientesAprobacion()
        {
            CapaLogica_COTWs.Cbtes BLCbtes = new CapaLogica_COTWs.Cbtes();
            List<Cbtes> ObjItemsRemitosPendAprob = new List<Cbtes>();

            try
            {
                // The full pending list is reread on every tick and becomes the grid's new data
                // source.
                ObjItemsRemitosPendAprob = BLCbtes.TraerTodosRemitosPendientesAprobacion();

                //Cargamos las estadisticas
                CantRemitosPendAprob = ObjItemsRemitosPendAprob.Count();
                lblCantRemitosPendientesAprob.Text = CantRemitosPendAprob.ToString();

                //Cargamos lo que se seleccionará
                dgvRemitosPendienteAprobacion.DataSource = ObjItemsRemitosPendAprob;
                // The form is repainted before the batch starts, because processing runs on the UI
                // thread and would otherwise delay the new count and grid from appearing.
                this.Refresh();

                if (CantRemitosPendAprob > 0)
                {
                    procesarRemitosPendientesAprobacion(ObjItemsRemitosPendAprob);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }


        void procesarRemitosPendientesAprobacion(List<Cbtes> pObjListaCbtes)
        {
            CapaLogica_COTWs.ArchivoCOT BLArchivoCOT = new CapaLogica_COTWs.ArchivoCOT();
            CapaLogica_COTWs.WebServiceCOT BLWebServiceCOT = new CapaLogica_COTWs.WebServiceCOT();
            CapaLogica_COTWs.Cbtes BLCbtes = new CapaLogica_COTWs.Cbtes();
            CapaEntidades_COTWs.Respuesta_WSCOT Respuesta = new CapaEntidades_COTWs.Respuesta_WSCOT();
            CapaLogica_COTWs.Cbtes_Procesos BLCbtes_Procesos = new CapaLogica_COTWs.Cbtes_Procesos();

            string ArchivoCOTJustificacion = "";

            // The timer is stopped for the whole batch and restarted after the last remittance.
            timerCargarRemitosPendientesAprob.Enabled = false;

            foreach (Cbtes ItemRemitoPendAprob in pObjListaCbtes)
            {
                ArchivoCOTJustificacion = "";

                ArchivoCOTJustificacion = BLArchivoCOT.generarArchivoCOT(ItemRemitoPendAprob, ObjEntidadEmpresa);
                // The generated text is stored on the remittance even when it is empty. An empty
                // result skips the remittance: it is not sent, updated or counted.
                ItemRemitoPendAprob.Arch_Enviado = ArchivoCOTJustificacion;

                if (ArchivoCOTJustificacion != "")
                {
                    // Flag_AprobacionExitosa picks the branch: true leads to the approval update,
                    // and anything else to the annulment update.
                    Respuesta = BLWebServiceCOT.EnviarRemitoAAprobar(ObjEntidadWSCOT, ArchivoCOTJustificacion);

                    if (Respuesta.Flag_AprobacionExitosa)
                    {
                        // The COT number from the answer is stored as text before the database
                        // update, so ActualizarRemitoAprobado receives it with the remittance.
                        ItemRemitoPendAprob.Nro_Auto_Trib = Respuesta.Remito_COT.ToString();

                        BLCbtes.ActualizarRemitoAprobado(ItemRemitoPendAprob);
                        
                        // The counter and the list change together, so the label matches the list
                        // it opens.
                        CantRemitosAprobados++;
                        ObjLista_Cbtes_Aprobados.Add(ItemRemitoPendAprob);

                        lblCantRemitosAprobados.Text = CantRemitosAprobados.ToString();

                        if (Flag_Genera_Cbtes_Procesos)
                        {
                            BLCbtes_Procesos.Agregar(ItemRemitoPendAprob);
                        }
                    }
                    else
                    {
                        // The error type, code and message from the answer are joined into
                        // Observacion, which ActualizarRemitoAnulado receives with the remittance.
                        string msg = "ANULADO POR ARBA. Cod. Tipo de Error: " + Respuesta.Error_TipoError + ". Codigo de Error: " + Respuesta.Error_CodigoError + ". Mensaje de Error: " + Respuesta.Error_MensajeError;
                        
                        ItemRemitoPendAprob.Observacion = msg;

                        BLCbtes.ActualizarRemitoAnulado(ItemRemitoPendAprob);

                        CantRemitosAnulados++;
                        ObjLista_Cbtes_Anulados.Add(ItemRemitoPendAprob);

                        lblCantRemitosRechazados.Text = CantRemitosAnulados.ToString();
                    }

                    // The form is repainted after each sent remittance, so the counters change
                    // while the batch is still running.
                    this.Refresh();
                }
            }

            timerCargarRemitosPendientesAprob.Enabled = true;
        }
    }
}
