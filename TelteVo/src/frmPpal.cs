/*
 * Watches one or two PC/SC card readers, reads the credential number of each card presented and
 * reports it over UDP on the local machine as the ASCII text "TAGEXT 01 <number>" or "TAGEXT 02
 * <number>". frmPpal_Load makes sure no other instance runs, creates the send socket and the
 * listening client, starts the receive chain and then calls inicializarLectores.
 * inicializarLectores creates pollers according to how many reader names it finds and starts them
 * through comenzarLectura. Pollers signal card found, card removed and error through handlers on
 * this form. Every error path sends "ERRAPP TELTEVO" and enables timerErrorLector, whose tick
 * calls inicializarLectores again until a reader setup succeeds. A "CERAPP" datagram received on
 * the listening port ends the application.
 */
using System;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.Net.Sockets;
using System.Net;
using Logica_VALVATOR;

namespace TelteVo
{
    public partial class frmPpal : Form
    {
        #region variablesPortSocket
        /// <summary>
        /// Both the send target and the listening endpoint use this loopback address, so messages
        /// only go between processes on this machine.
        /// </summary>
        private static string direccionIP = "127.0.0.1";
        /// <summary>
        /// Destination port for every outgoing datagram, both the TAGEXT reports and the ERRAPP
        /// error notices.
        /// </summary>
        private static int puerto = 10500;
        private static IPAddress direcIP_A_Enviar = IPAddress.Parse(direccionIP);

        /// <summary>
        /// Local port that clienteUDP binds in inicializarVariableGlobales; datosRecibidosUDP reads
        /// the commands that arrive here.
        /// </summary>
        private static int puertoEscuchaUDP = 10600;
        private static IPAddress direcIP_A_Escuchar = IPAddress.Parse(direccionIP);
        private static IPEndPoint endPoint_A_Escuchar = new System.Net.IPEndPoint(direcIP_A_Escuchar, puertoEscuchaUDP);
        #endregion variablesPortSocket

        /// <summary>
        /// Each poller field is null while no reader is assigned to it; liberarPollers detaches the
        /// handlers and clears both before inicializarLectores creates new ones.
        /// </summary>
        private CardPolling _pollingCredencialesLector1;
        private CardPolling _pollingCredencialesLector2;

        /// <summary>
        /// The found-card handlers for both readers connect and read through this one object.
        /// inicializarLectores replaces it with a new instance right after the serial-number
        /// lookup.
        /// </summary>
        private LectorPcsc _lectorPCSC = new LectorPcsc();
        /// <summary>
        /// Filled from obtenerNroSerie at each initialization; a value of 2 turns on
        /// FlagLectoresInvertidos.
        /// </summary>
        private int NroSerieLectorA = 0;
        private int NroSerieLectorB = 0;
        /// <summary>
        /// When true, the found-card handlers swap the channel numbers, so a card on reader 1 is
        /// reported as 02 and a card on reader 2 as 01. The constructor sets it to false,
        /// inicializarLectores can only set it to true, and the button toggles it.
        /// </summary>
        private bool FlagLectoresInvertidos;
        /// <summary>
        /// Created once in inicializarVariableGlobales and used without Connect, so each SendTo
        /// names its own destination.
        /// </summary>
        Socket socket_envio;
        IPEndPoint endPoint_A_Enviar;
        /// <summary>
        /// Shared by every sender: each one overwrites it with its own ASCII message just before
        /// SendTo.
        /// </summary>
        byte[] bufferAEnviar;
        ArchLog objLogicaArchLog = new ArchLog();
        /// <summary>
        /// Relative file name passed to every GrabarLog call in this form.
        /// </summary>
        string archivoLog = "errores_TelteVo.log";
        /// <summary>
        /// Stored upper-cased; it is passed to obtenerNroSerie, and the value "U" is the only one
        /// that gets a poller when exactly one reader name is found.
        /// </summary>
        string TipoLectorACS;
        UdpClient clienteUDP;
        /// <summary>
        /// Last command received over UDP, with every CR LF pair already removed.
        /// </summary>
        static string msjRecibido;

        //* Metodos de la aplicacion.
        #region decladados varios

        public frmPpal(string pTipoLectorACS)
        {
            // ToUpper makes "u" and "U" behave the same in the later comparison with "U".
            TipoLectorACS = pTipoLectorACS.ToUpper();
            FlagLectoresInvertidos = false;
            InitializeComponent();
        }

        /// <summary>
        /// Must run before any message is sent. Both the default branch of inicializarLectores and
        /// manejarError call socket_envio.SendTo. frmPpal_Load calls it once, before
        /// inicializarLectores.
        /// </summary>
        private void inicializarVariableGlobales()
        {
            socket_envio = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
            endPoint_A_Enviar = new IPEndPoint(direcIP_A_Enviar, puerto);
            clienteUDP = new UdpClient(endPoint_A_Escuchar);
        }

        //ok
        private void frmPpal_Load(object sender, EventArgs e)
        {
            // Replaces the designer title with the product name and version taken from the
            // assembly.
            this.Text = Application.ProductName + " Versión: " + Application.ProductVersion;
            // When another process with the same name is already running, the form closes before
            // any socket is bound or any reader is touched.
            if (aplicacionYaAbierta() == true)
            {
                this.Close();
            }
            else
            {
                inicializarVariableGlobales();
                // One call is enough. Each datosRecibidosUDP callback starts the next receive, so
                // listening continues for as long as the chain is not broken.
                clienteUDP.BeginReceive(new AsyncCallback(datosRecibidosUDP), clienteUDP);
                // The bool result is ignored here; failures are handled inside through
                // manejarError and the retry timer.
                inicializarLectores();
                
                // Index 0 holds the program path, so args[1] is the first real argument.
                string[] args = System.Environment.GetCommandLineArgs();
                if (args.Length > 1)
                {
                    // Contains is case-sensitive, so a first argument such as "/MIN" or "U" starts
                    // the form minimized, while "/min" does not. Being minimized is the state
                    // frmPpal_Resize reacts to by hiding the window into the tray.
                    if (args[1].Contains("M") || args[1].Contains("U"))
                    {
                        WindowState = FormWindowState.Minimized;
                    }
                }
            }
        }

        /// <summary>
        /// The process list includes the current process, so a count above one means another
        /// process with the same name is running. Matching is by name only, so any other program
        /// with that executable name also counts.
        /// </summary>
        private static bool aplicacionYaAbierta()
        {
            string NombreProceso = System.Diagnostics.Process.GetCurrentProcess().ProcessName;
            System.Diagnostics.Process[] instanciasDelProceso;

            instanciasDelProceso = System.Diagnostics.Process.GetProcessesByName(NombreProceso);

            if (instanciasDelProceso.Length > 1)
            {
                //ya exist otro proceso abierto del mismo nombre
                return true;
            }
            else
            {
                //no exist otro proceso abierto, por lo tanto corre el nuevo
                return false;
            }
        }

        //ok
        private bool inicializarLectores()
        {
            // The serial lookup runs on the old LectorPcsc object before the reader list is read;
            // a result of 2 means the reader order is treated as inverted.
            NroSerieLectorA = _lectorPCSC.obtenerNroSerie(true,"", TipoLectorACS);
                                               
            if (NroSerieLectorA == 2)
            {
                FlagLectoresInvertidos = true;
            }

            // Disconnects and then replaces the object, so later connections start from a new
            // instance.
            _lectorPCSC.desconectarCredencialLector();
            _lectorPCSC = new LectorPcsc();

            bool retorno = false;
            try
            {
                //buscar listado lectores acs
                string[] lectoresEncontrados = _lectorPCSC.obtenerListadoLectores();

                // On a retry triggered by the timer, the old pollers are stopped and their
                // handlers detached first, so the same handler is not attached twice.
                liberarPollers();

                // Branches on the number of reader names. One name creates a poller only for type
                // "U". Two names poll just the first one. Four names poll the first two. Any other
                // count, including 0 and 3, is reported as no reader.
                switch (lectoresEncontrados.Length)
                {
                    case 1:
                        // With one name and any other type, no poller is created and the timer
                        // keeps its current state; comenzarLectura then returns at its null check.
                        if (TipoLectorACS == "U")
                        {
                            _pollingCredencialesLector1 = new CardPolling();
                            _pollingCredencialesLector1.OnCardFound += pollingCredencial_credencialEncontrada_Lect1;
                            _pollingCredencialesLector1.OnCardRemoved += pollingCredencial_credencialRemovida_Lect1;
                            _pollingCredencialesLector1.OnError += pollingCredencial_error_Lect1;
                            txtLector1.Text = lectoresEncontrados[0];
                            txtLector2.Text = "No se encuentra ningún Lector";
                            _pollingCredencialesLector1.add(txtLector1.Text);
                            gbLogs.Visible = false;
                            // Disabling the timer here is what ends the retry loop started by
                            // manejarError or by a poller error handler.
                            timerErrorLector.Enabled = false;
                        }
                        break;
                    case 2:
                        _pollingCredencialesLector1 = new CardPolling();
                        _pollingCredencialesLector1.OnCardFound += pollingCredencial_credencialEncontrada_Lect1;
                        _pollingCredencialesLector1.OnCardRemoved += pollingCredencial_credencialRemovida_Lect1;
                        _pollingCredencialesLector1.OnError += pollingCredencial_error_Lect1;
                        txtLector1.Text = lectoresEncontrados[0];
                        txtLector2.Text = "No se encuentra ningún Lector";
                        _pollingCredencialesLector1.add(txtLector1.Text);
                        gbLogs.Visible = false;
                        timerErrorLector.Enabled = false;
                        break;
                    case 4:
                        _pollingCredencialesLector1 = new CardPolling();
                        _pollingCredencialesLector2 = new CardPolling();

                        _pollingCredencialesLector1.OnCardFound += pollingCredencial_credencialEncontrada_Lect1;
                        _pollingCredencialesLector2.OnCardFound += pollingCredencial_credencialEncontrada_Lect2;
                        _pollingCredencialesLector1.OnCardRemoved += pollingCredencial_credencialRemovida_Lect1;
                        _pollingCredencialesLector2.OnCardRemoved += pollingCredencial_credencialRemovida_Lect2;
                        _pollingCredencialesLector1.OnError += pollingCredencial_error_Lect1;
                        _pollingCredencialesLector2.OnError += pollingCredencial_error_Lect2;
                        txtLector1.Text = lectoresEncontrados[0];
                        txtLector2.Text = lectoresEncontrados[1];
                        _pollingCredencialesLector1.add(txtLector1.Text);
                        _pollingCredencialesLector2.add(txtLector2.Text);
                        gbLogs.Visible = false;
                        timerErrorLector.Enabled = false;
                        // The swap button is shown only in the four-name case, where two readers
                        // are polled.
                        btnInvertirLectores.Visible = true;
                        break;

                    default:
                        txtLector1.Text = "No se encuentra ningún Lector";
                        txtLector2.Text = "No se encuentra ningún Lector";
                        // This branch does not touch timerErrorLector. During a retry the timer
                        // stays enabled and keeps retrying every 2500 ms; on the first load it
                        // stays disabled.
                        bufferAEnviar = Encoding.ASCII.GetBytes("ERRAPP TELTEVO");
                        socket_envio.SendTo(bufferAEnviar, endPoint_A_Enviar);
                        break;
                }

                // A non-empty list reaches comenzarLectura even when no poller was created, for
                // example with three names; the null check there makes that call do nothing.
                if (lectoresEncontrados.Length > 0)
                {
                    txtEstadoPrograma.Text = "Haga clic en Leer.";
                    retorno = true;
                    comenzarLectura();
                }

            }
            //ok
            catch (PcscException pcscEx)
            {
                // Each catch logs only the message text and then calls manejarError with the full
                // exception text, which also enables the retry timer.
                objLogicaArchLog.GrabarLog(archivoLog, pcscEx.Message);
                manejarError("EXCEPCION (PcscException): inicializarLectores() Cód. " + pcscEx);
            }
            //ok
            catch (CardException cardEx)
            {
                objLogicaArchLog.GrabarLog(archivoLog, cardEx.Message);
                manejarError("EXCEPCION (CardException): inicializarLectores() Cód. " + cardEx);
            }
            //ok
            catch (Exception ex)
            {
                objLogicaArchLog.GrabarLog(archivoLog, ex.Message);
                manejarError("EXCEPCION (generalException): inicializarLectores() Cód. " + ex);
            }

            return retorno;
        }

        /// <summary>
        /// Detaches each poller's three handlers, stops it if it is busy and clears the field,
        /// leaving both fields null for inicializarLectores to fill again.
        /// </summary>
        private void liberarPollers()
        {
            if (_pollingCredencialesLector1 != null)
            {
                _pollingCredencialesLector1.OnCardFound -= pollingCredencial_credencialEncontrada_Lect1;
                _pollingCredencialesLector1.OnCardRemoved -= pollingCredencial_credencialRemovida_Lect1;
                _pollingCredencialesLector1.OnError -= pollingCredencial_error_Lect1;
                if (_pollingCredencialesLector1.isBusy()) { _pollingCredencialesLector1.stop(); }
                _pollingCredencialesLector1 = null;
            }
            if (_pollingCredencialesLector2 != null)
            {
                _pollingCredencialesLector2.OnCardFound -= pollingCredencial_credencialEncontrada_Lect2;
                _pollingCredencialesLector2.OnCardRemoved -= pollingCredencial_credencialRemovida_Lect2;
                _pollingCredencialesLector2.OnError -= pollingCredencial_error_Lect2;
                if (_pollingCredencialesLector2.isBusy()) { _pollingCredencialesLector2.stop(); }
                _pollingCredencialesLector2 = null;
            }
        }
        #endregion

        #region metodosLectura
        // ok
        private void comenzarLectura()
        {
            // Works as a toggle for each poller: a busy poller is stopped and an idle one is
            // started. Right after inicializarLectores the pollers are new, so this call starts
            // them.
            try
            {
                if (_pollingCredencialesLector1 == null)
                {
                    return;
                }
                if (_pollingCredencialesLector1.isBusy())
                {
                    _pollingCredencialesLector1.stop();
                }
                else
                {
                    // Stores the reader-1 name in _lectorPCSC before poller 1 starts; the reader-2
                    // branch does not do this.
                    _lectorPCSC.nombreLector = txtLector1.Text;
                    _pollingCredencialesLector1.start(txtLector1.Text);
                }

                // Poller 2 is toggled independently of poller 1 and exists only in the four-name
                // case.
                if (_pollingCredencialesLector2 != null)
                {
                    if (_pollingCredencialesLector2.isBusy())
                    { _pollingCredencialesLector2.stop(); }
                    else
                    { _pollingCredencialesLector2.start(txtLector2.Text); }
                }

            }
            //ok
            catch (PcscException pcscEx)
            {
                objLogicaArchLog.GrabarLog(archivoLog, pcscEx.Message);
                manejarError("EXCEPCION (PcscException): comenzarLectura() Cód. " + pcscEx);
            }
            //ok
            catch (CardException cardEx)
            {
                objLogicaArchLog.GrabarLog(archivoLog, cardEx.Message);
                manejarError("EXCEPCION (CardException): comenzarLectura() Cód. " + cardEx);
            }
            //ok
            catch (Exception ex)
            {
                objLogicaArchLog.GrabarLog(archivoLog, ex.Message);
                manejarError("EXCEPCION (generalException): comenzarLectura() Cód. " + ex);
            }
        }

        //Metodo para lectura de Tags
        //ok
        private void pollingCredencial_credencialEncontrada_Lect1(object sender, CardPollingEventArg e)
        {
            // Marks reader 1 as active, connects _lectorPCSC to that reader, shows the ATR from
            // the event, reads the credential from block 0x00 and shows it. If the shown text is
            // not empty, it sends one TAGEXT datagram. With FlagLectoresInvertidos false and the
            // text "A1B2C3D4", the datagram is "TAGEXT 01 A1B2C3D4".
            try
            {
                rbLector1.Checked = true;
                rbLector2.Checked = false;

                //ok
                byte nro_bloque_a_leer = 0x00;
                txtEstadoPrograma.Text = "Credencial en Lector 1 detectada";

                _lectorPCSC.conectarCredencialLector(txtLector1.Text);

                //obtener y mostrar el mensaje ATR
                txtMsgHexa.Text = Helper.byteAsString(e.atr, true);

                byte[] nroCredencial;

                CardSelector cardSelector = new CardSelector();
                cardSelector.pcscReader = _lectorPCSC;

                // The credential is read from block 0x00 through the object that was just
                // connected to reader 1.
                nroCredencial = _lectorPCSC.obtenerNroCredencial(nro_bloque_a_leer);
                txtCredencialLeida.Text = Helper.byteAsString(nroCredencial, false);
                // An empty credential text sends nothing, so that reading leaves no trace on the
                // UDP side.
                if (txtCredencialLeida.Text != "")
                {
                    if (FlagLectoresInvertidos)
                    {
                        bufferAEnviar = Encoding.ASCII.GetBytes("TAGEXT 02 " + txtCredencialLeida.Text);
                    }
                    else
                    {
                        bufferAEnviar = Encoding.ASCII.GetBytes("TAGEXT 01 " + txtCredencialLeida.Text);
                    }
                    socket_envio.SendTo(bufferAEnviar, endPoint_A_Enviar);
                }
            }
            catch (PcscException pcscEx)
            {
                objLogicaArchLog.GrabarLog(archivoLog, pcscEx.Message);
                manejarError("EXCEPCION (PcscException): pollingCredencial_credencialEncontrada_Lect1 Cód. " + pcscEx);
            }
            catch (CardException cardEx)
            {
                objLogicaArchLog.GrabarLog(archivoLog, cardEx.Message);
                manejarError("EXCEPCION (CardException): pollingCredencial_credencialEncontrada_Lect1 Cód. " + cardEx);
            }
            catch (Exception ex)
            {
                objLogicaArchLog.GrabarLog(archivoLog, ex.Message);
                manejarError("EXCEPCION (Gral): pollingCredencial_credencialEncontrada_Lect1 Cód. " + ex);
            }
        }

        // ok
        private void pollingCredencial_credencialEncontrada_Lect2(object sender, CardPollingEventArg e)
        {
            // Same flow as the reader-1 handler, with reader 2's name and radio button. With
            // FlagLectoresInvertidos true and the text "A1B2C3D4", the datagram is "TAGEXT 01
            // A1B2C3D4".
            try
            {
                rbLector1.Checked = false;
                rbLector2.Checked = true;

                byte nro_bloque_a_leer = 0x00;
                txtEstadoPrograma.Text = "Credencial en Lector 2 detectada";

                // Connects the shared _lectorPCSC to reader 2, so the following read comes from
                // the card on that reader.
                _lectorPCSC.conectarCredencialLector(txtLector2.Text);

                //obtener y mostrar el mensaje ATR
                txtMsgHexa.Text = Helper.byteAsString(e.atr, true);

                byte[] nroCredencial;

                CardSelector cardSelector = new CardSelector();
                cardSelector.pcscReader = _lectorPCSC;

                nroCredencial = _lectorPCSC.obtenerNroCredencial(nro_bloque_a_leer);
                txtCredencialLeida.Text = Helper.byteAsString(nroCredencial, false);
                // Only a non-empty credential text is reported; reader 2 normally uses channel 02,
                // or 01 when the flag is set.
                if (txtCredencialLeida.Text != "")
                {
                    if (FlagLectoresInvertidos)
                    {
                        bufferAEnviar = Encoding.ASCII.GetBytes("TAGEXT 01 " + txtCredencialLeida.Text);
                    }
                    else
                    {
                        bufferAEnviar = Encoding.ASCII.GetBytes("TAGEXT 02 " + txtCredencialLeida.Text);
                    }
                    socket_envio.SendTo(bufferAEnviar, endPoint_A_Enviar);
                }
            }
            catch (PcscException pcscEx)
            {
                objLogicaArchLog.GrabarLog(archivoLog, pcscEx.Message);
                manejarError("EXCEPCION (PcscException): pollingCredencial_credencialEncontrada_Lect2 Cód. " + pcscEx);
            }
            catch (CardException cardEx)
            {
                objLogicaArchLog.GrabarLog(archivoLog, cardEx.Message);
                manejarError("EXCEPCION (CardException): pollingCredencial_credencialEncontrada_Lect2 Cód. " + cardEx);
            }
            catch (Exception ex)
            {
                objLogicaArchLog.GrabarLog(archivoLog, ex.Message);
                manejarError("EXCEPCION (Gral): pollingCredencial_credencialEncontrada_Lect2 Cód. " + ex);
            }

        }

        //ok
        private void pollingCredencial_credencialRemovida_Lect1(object sender, CardPollingEventArg e)
        {
            // Clears both radio buttons, the ATR and the credential number. Nothing is sent over
            // UDP when a card is removed.
            try
            {
                rbLector1.Checked = false;
                rbLector2.Checked = false;
                txtEstadoPrograma.Text = "Credencial en Lector 1 removida";
                txtMsgHexa.Text = "";
                txtCredencialLeida.Text = "";
            }
            catch (PcscException pcscEx)
            {
                objLogicaArchLog.GrabarLog(archivoLog, pcscEx.Message);
                manejarError("EXCEPCION (PcscException): pollingCredencial_credencialRemovida_Lect1 Cód. " + pcscEx);
            }
            catch (CardException cardEx)
            {
                objLogicaArchLog.GrabarLog(archivoLog, cardEx.Message);
                manejarError("EXCEPCION (CardException): pollingCredencial_credencialRemovida_Lect1 Cód. " + cardEx);
            }
            catch (Exception ex)
            {
                objLogicaArchLog.GrabarLog(archivoLog, ex.Message);
                manejarError("EXCEPCION (Gral): pollingCredencial_credencialRemovida_Lect1 Cód. " + ex);
            }
        }

        //ok
        private void pollingCredencial_credencialRemovida_Lect2(object sender, CardPollingEventArg e)
        {
            try
            {
                // Same clearing as for reader 1; only the status text names reader 2.
                rbLector1.Checked = false;
                rbLector2.Checked = false;
                txtEstadoPrograma.Text = "Credencial en Lector 2 removida";
                txtMsgHexa.Text = "";
                txtCredencialLeida.Text = "";
            }
            catch (PcscException pcscEx)
            {
                objLogicaArchLog.GrabarLog(archivoLog, pcscEx.Message);
                manejarError("EXCEPCION (PcscException): pollingCredencial_credencialRemovida_Lect2 Cód. " + pcscEx);
            }
            catch (CardException cardEx)
            {
                objLogicaArchLog.GrabarLog(archivoLog, cardEx.Message);
                manejarError("EXCEPCION (CardException): pollingCredencial_credencialRemovida_Lect2 Cód. " + cardEx);
            }
            catch (Exception ex)
            {
                objLogicaArchLog.GrabarLog(archivoLog, ex.Message);
                manejarError("EXCEPCION (Gral): pollingCredencial_credencialRemovida_Lect2 Cód. " + ex);
            }
        }

        //ok
        private void pollingCredencial_error_Lect1(object sender, CardPollingErrorEventArg e)
        {
            // Stops only poller 1, sends "ERRAPP TELTEVO", shows the log group and enables the
            // timer. After 2500 ms timerErrorLector_Tick calls inicializarLectores, which rebuilds
            // both pollers.
            try
            {
                rbLector1.Checked = true;
                rbLector2.Checked = false;

                // Poller 2, if it exists, keeps running until the retry's liberarPollers stops it.
                _pollingCredencialesLector1.stop();
                txtEstadoPrograma.Text = "Error al Leer en Lector 1.";

                bufferAEnviar = Encoding.ASCII.GetBytes("ERRAPP TELTEVO");
                socket_envio.SendTo(bufferAEnviar, endPoint_A_Enviar);

                txtMsgHexa.Text = "";
                gbLogs.Visible = true;
                timerErrorLector.Enabled = true;
            }
            catch (PcscException pcscEx)
            {
                objLogicaArchLog.GrabarLog(archivoLog, pcscEx.Message);
                manejarError("EXCEPCION (PcscException): pollingCredencial_credencialRemovida_Lect2 Cód. " + pcscEx);
            }
            catch (CardException cardEx)
            {
                objLogicaArchLog.GrabarLog(archivoLog, cardEx.Message);
                manejarError("EXCEPCION (CardException): pollingCredencial_credencialRemovida_Lect2 Cód. " + cardEx);
            }
            catch (Exception ex)
            {
                objLogicaArchLog.GrabarLog(archivoLog, ex.Message);
                manejarError("EXCEPCION (Gral): pollingCredencial_credencialRemovida_Lect2 Cód. " + ex);
            }
        }

        //ok
        private void pollingCredencial_error_Lect2(object sender, CardPollingErrorEventArg e)
        {
            // Mirror of the reader-1 error handler: it stops only poller 2 and starts the same
            // retry path.
            try
            {
                rbLector1.Checked = false;
                rbLector2.Checked = true;

                // Poller 1 keeps running until the retry's liberarPollers stops it.
                _pollingCredencialesLector2.stop();
                txtEstadoPrograma.Text = "Error al Leer en Lector 2.";

                bufferAEnviar = Encoding.ASCII.GetBytes("ERRAPP TELTEVO");
                socket_envio.SendTo(bufferAEnviar, endPoint_A_Enviar);

                txtMsgHexa.Text = "";
                gbLogs.Visible = true;
                timerErrorLector.Enabled = true;            
            }
            catch (PcscException pcscEx)
            {
                objLogicaArchLog.GrabarLog(archivoLog, pcscEx.Message);
                manejarError("EXCEPCION (PcscException): pollingCredencial_credencialRemovida_Lect2 Cód. " + pcscEx);
            }
            catch (CardException cardEx)
            {
                objLogicaArchLog.GrabarLog(archivoLog, cardEx.Message);
                manejarError("EXCEPCION (CardException): pollingCredencial_credencialRemovida_Lect2 Cód. " + cardEx);
            }
            catch (Exception ex)
            {
                objLogicaArchLog.GrabarLog(archivoLog, ex.Message);
                manejarError("EXCEPCION (Gral): pollingCredencial_credencialRemovida_Lect2 Cód. " + ex);
            }
        }
        
        #endregion metodosLectura

        //ok
        private void btnCerrar_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// When the form is minimized it is hidden from the taskbar, so only the tray icon remains,
        /// and a balloon tip is shown with a 1000 ms timeout.
        /// </summary>
        private void frmPpal_Resize(object sender, EventArgs e)
        {
            if (FormWindowState.Minimized == this.WindowState)
            {
                this.Hide();
                notifyIconTray.BalloonTipTitle = "Clever-ACS-ACR1252U Minimizada";
                notifyIconTray.BalloonTipText = "Para restaurar Clever-ACS-ACR1252U hacer clic aquí";
                notifyIconTray.ShowBalloonTip(1000);
            }
        }

        /// <summary>
        /// Undoes frmPpal_Resize: Show makes the hidden form visible, and setting Normal restores
        /// it from the minimized state.
        /// </summary>
        private void notifyIconTray_DoubleClick(object sender, EventArgs e)
        {
            //Mostrar el form
            this.Show();
            //El estado de la ventana es restaurar (normal)
            this.WindowState = FormWindowState.Normal;
        }

        /// <summary>
        /// Same effect as btnCerrar: closes the form.
        /// </summary>
        private void tsmItemCerrar_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Same steps as the tray-icon double click, chosen from the tray context menu.
        /// </summary>
        private void tsmItemRestaurar_Click(object sender, EventArgs e)
        {
            //Mostrar el form
            this.Show();
            //El estado de la ventana es restaurar (normal)
            this.WindowState = FormWindowState.Normal;
        }

        /// <summary>
        /// Runs as the BeginReceive callback, on a thread-pool thread rather than the UI thread. It
        /// decodes the datagram as ASCII, removes every CR LF pair and exits when the result is
        /// exactly "CERAPP". For example, "CERAPP\r\n" becomes "CERAPP" and exits, while "cerapp"
        /// or "CERAPP " does not.
        /// </summary>
        private void datosRecibidosUDP(IAsyncResult ar)
        {
            UdpClient socket = (UdpClient)ar.AsyncState;
            // EndReceive replaces this endpoint's value with the sender's address and port.
            IPEndPoint clientIp = new System.Net.IPEndPoint(System.Net.IPAddress.Parse(direccionIP), 0);
            Byte[] buffRecibidoUDP = socket.EndReceive(ar, ref clientIp);

            try
            {
                msjRecibido = Encoding.ASCII.GetString(buffRecibidoUDP);
                msjRecibido = msjRecibido.Replace("\r\n", string.Empty); // to remove all occurrences of "\r\n" 

                if (msjRecibido == "CERAPP")
                {
                    Application.Exit();
                }
                // Starts the next receive with the same client, keeping the chain going for the
                // next command.
                socket.BeginReceive(new AsyncCallback(datosRecibidosUDP), (UdpClient)ar.AsyncState);
            }
            catch (Exception ex)
            {
                // Only the message is logged. If the failure happens before the BeginReceive call
                // above, no receive is pending and no further commands are read.
                objLogicaArchLog.GrabarLog(archivoLog, ex.Message);
            }
        }

        /// <summary>
        /// Enabled by manejarError or by either poller error handler. It calls inicializarLectores
        /// every 2500 ms until a branch there disables it.
        /// </summary>
        private void timerErrorLector_Tick(object sender, EventArgs e)
        {
            inicializarLectores();
        }

        /// <summary>
        /// Stops poller 1, and poller 2 only when the second box shows a reader name. Any exception
        /// thrown while stopping is logged and does not prevent the finally block.
        /// </summary>
        private void manejarError(string pDescripcionError)
        {
            try
            {
                _pollingCredencialesLector1.stop();
                // Compares with the same text inicializarLectores writes when there is no second
                // reader; in this file poller 2 is created only in the four-name case, where this
                // box holds a reader name.
                if (txtLector2.Text != "No se encuentra ningún Lector")
                {
                    _pollingCredencialesLector2.stop();
                }
            }
            catch (Exception ex)
            {
                objLogicaArchLog.GrabarLog(archivoLog, ex.Message);
            }
            finally
            {
                // Always runs: it shows the description, sends "ERRAPP TELTEVO", shows the log
                // group and starts the retry timer.
                txtEstadoPrograma.Text = pDescripcionError;
                bufferAEnviar = Encoding.ASCII.GetBytes("ERRAPP TELTEVO");
                socket_envio.SendTo(bufferAEnviar, endPoint_A_Enviar);

                txtMsgHexa.Text = "";
                gbLogs.Visible = true;
                timerErrorLector.Enabled = true;
            }
        }

        /// <summary>
        /// Affects only the channel numbers in later TAGEXT messages; it does not reread any card
        /// or restart any poller.
        /// </summary>
        private void btnInvertirLectores_Click(object sender, EventArgs e)
        {
            FlagLectoresInvertidos = !FlagLectoresInvertidos;
        }
    }
}
