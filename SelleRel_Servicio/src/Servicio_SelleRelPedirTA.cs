using System;
using System.ComponentModel;
using System.Configuration;
using System.Diagnostics;
using System.ServiceProcess;
using System.Timers;
using Logica_CWA;

namespace SelleRel_Servicio
{
    // Servicio que solicita de forma automática los tickets de acceso necesarios para que la aplicación de WebServices funcione.
    internal class Servicio_SelleRelPedirTA : ServiceBase
    {
        #region Constantes
        // Constantes asociadas a los servidores (dirección web) donde se publican
        // los servicios (WebServices) a utilizar. Cada constante asociada a
        // WebService se aloja en un servidor.
        // The settings of the same names in the .config file take their place when present.
        private static readonly String SERVIDOR_WSAA_PRODUCCION = ConfigurationManager.AppSettings["SERVIDOR_WSAA_PRODUCCION"] ?? "https://lb.agip.gob.ar/claveciudad/webservice/LoginWS?wsdl";
        private static readonly String SERVIDOR_WSAA_HOMOLOGACION = ConfigurationManager.AppSettings["SERVIDOR_WSAA_HOMOLOGACION"] ?? "https://hml.agip.gob.ar/claveciudad/webservice/LoginWS?wsdl";
        #endregion

        #region Declaraciones de variables globales
        private System.Timers.Timer ObjTimer = null;
        private Logica_CWA.Internet objLogicaInternet = new Logica_CWA.Internet();
        private Entidades_CWA.Configuracion_Certificado objEntidadesConfiguracionCertificado = new Entidades_CWA.Configuracion_Certificado();
        private Logica_CWA.Configuracion_Certificado objLogicaConfiguracionCertificado = new Logica_CWA.Configuracion_Certificado();
        private System.ComponentModel.IContainer components = null;
        #endregion

        public Servicio_SelleRelPedirTA()
        {
            InitializeComponent();
        }

        protected override void OnStart(string[] args)
        {
            EventLog.WriteEntry("Se inicia el servicio de windows SelleRel_Servicio.");
            // No ticket is requested at start; the first check runs one interval after the service
            // starts.
            inicializarTimer();
        }

        protected override void OnStop()
        {
            EventLog.WriteEntry("Se finaliza el servicio de windows SelleRel_Servicio.");
        }

        // Inicializar parámetros del control Timer.
        private void inicializarTimer()
        {
            ObjTimer = new System.Timers.Timer();
            // Interval in milliseconds: 60000 ms = 60 s, so at most one ticket check runs per
            // minute.
            ObjTimer.Interval = 60000; // 1 minuto
            ObjTimer.Elapsed += new ElapsedEventHandler(ObjTimer_Tick);
            ObjTimer.Enabled = true;
            ObjTimer.Start();
        }

        // Evento tick del control de Timer.
        // Efectúa el pedido de Ticket de Acceso.
        private void ObjTimer_Tick(Object sender, ElapsedEventArgs e)
        {
            // System.Timers.Timer raises Elapsed on a pool thread, so without this a slow request
            // could overlap the next tick.
            ObjTimer.Enabled = false;   // Anular temporalmente el timer, mientras se procesa el pedido de TA.

            try
            {
                pedirTicketAcceso();
            }
            finally
            {
                ObjTimer.Enabled = true;    // Activar nuevamente el Timer.
            }
        }

        // Pedido de Ticket de Acceso.
        private void pedirTicketAcceso()
        {
            // Obtener el Número de CUIT del responsable
            objEntidadesConfiguracionCertificado = objLogicaConfiguracionCertificado.TraerConfiguracion();

            // The configuration is read again on every tick, so certificate changes apply without
            // restarting the service. A CUIT of 0 means no certificate is loaded; only the log
            // entry is written.
            if (objEntidadesConfiguracionCertificado.Cuit != 0)
            {
                Entidades_CWA.Tickets_Acceso objEntidadesTicketsAcceso = new Entidades_CWA.Tickets_Acceso();
                Logica_CWA.Tickets_Acceso objLogicaTicketsAcceso = new Logica_CWA.Tickets_Acceso();
                // An Id_Ticket_Peticion of 0 means there is no active ticket. Only then is a new
                // one requested, so a valid ticket is never replaced early.
                objEntidadesTicketsAcceso = objLogicaTicketsAcceso.TraerTicketActivo();

                // Los Ticket de Acceso son independientes por cada CUIT (Contribuyente) y por cada WebService,
                // por tal motivo se realizan y almacenan por la siguiente clave: CUIT + WebService.

                // ACTUALIZAR TICKETS DE ACCESO.

                if (objEntidadesTicketsAcceso.Id_Ticket_Peticion == 0)   // No existe TA activo.
                {
                    Entidades_CWA.CertificadosX509 objEntidadesCertificadosX509 = new Entidades_CWA.CertificadosX509();
                    Logica_CWA.CertificadosX509 objLogicaCertificadosX509 = new Logica_CWA.CertificadosX509();

                    // For any other WebService value, IdServicioNegocio is left at the entity's
                    // default.
                    if (objEntidadesConfiguracionCertificado.WebService =='C') // REMITOS ELECTRONICOS - ARBA   
                    {
                        objEntidadesCertificadosX509.IdServicioNegocio = "arba_remito_elec";
                    }
                   
                    // Any value other than 'P' selects the homologation server.
                    if (objEntidadesConfiguracionCertificado.TipoAprobacion == 'P') // Producción para AGIP
                    {
                        objEntidadesCertificadosX509.UrlWsaaWsdl = SERVIDOR_WSAA_PRODUCCION;                      
                    }
                    else // AGIP Homologación. 
                    {
                        objEntidadesCertificadosX509.UrlWsaaWsdl = SERVIDOR_WSAA_HOMOLOGACION;                        
                    }

                    Logica_CWA.Tickets objLogicaTickets = new Logica_CWA.Tickets();
                    // The request number is taken before the call so the ticket request carries
                    // it.
                    uint proxNroPeticion = objLogicaTicketsAcceso.DevolverProxNroPeticion();
                    // The returned entity replaces the one read above. CUIT, approval type,
                    // machine and user are filled in afterwards because the call does not set
                    // them.
                    objEntidadesTicketsAcceso = objLogicaTickets.Gestionar_TA(objEntidadesCertificadosX509, proxNroPeticion);

                    // Guardo el Tercero que genera la petición.
                    objEntidadesTicketsAcceso.Cuit = objEntidadesConfiguracionCertificado.Cuit;
                    // Guardo la Aprobacion (Producción o Homologación) que genera la petición.
                    objEntidadesTicketsAcceso.TipoAprobacion = objEntidadesConfiguracionCertificado.TipoAprobacion;
                    // Guardo el Equipo que genera el pedido. 
                    objEntidadesTicketsAcceso.PC_Peticion = Environment.MachineName;
                    // Guardo el Usuario/Persona que genera la petición.
                    objEntidadesTicketsAcceso.UsuWin_Peticion = Environment.UserName;

                    // A null Sign means the request did not produce a ticket. Nothing is saved, so
                    // the next tick tries again.
                    if (objEntidadesTicketsAcceso.Sign != null) // Si el pedido se genero de manera exitoso, guardar TA.
                    {
                        Logica_CWA.Tickets_Acceso objControladoraTicketsAcceso = new Logica_CWA.Tickets_Acceso();

                        objControladoraTicketsAcceso.Agregar(objEntidadesTicketsAcceso);

                        EventLog.WriteEntry("Se pidio un nuevo Ticket de Acceso a AGIP.");

                    }
                }
            }
            else
                EventLog.WriteEntry("Para utilizar el programa primero debe cargar el certificado desde Configuracion -> Certificado");
        }

        // Clean up any resources being used.
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
                components.Dispose();

            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            
            this.components = new System.ComponentModel.Container();
            this.ServiceName = "Servicio_SelleRelPedirTA";

        }

        #endregion
    }
}
