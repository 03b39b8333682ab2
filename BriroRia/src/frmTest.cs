/*
 * Runs a card printer test panel and an unattended load-and-read job: settings come from the
 * application config, commands go to the printer over TCP through ConexionTCP (load can also go
 * through the native Pebble calls when USB is selected), the card is read through Omnkey521, and
 * results or error codes are written to the response file through ArchivoIni.GrabarIni. Load
 * decides the mode: with a /LOAD-style first argument and complete settings, it shrinks the window
 * and starts the status timer. Each tick checks the status, and a ready printer triggers
 * cargarYLeerCredencial, which ends by closing the form. The text box txtRTAImpresora is both the
 * display and the value the error checks read back. The busy counter and the response file path
 * are fields shared by these methods, and the timer is disabled before any message box so that a
 * tick does not run the sequence again.
 */
using System;
using System.Configuration;
using System.Drawing;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace BriroRia
{
    public partial class frmTest : Form
    {
        /// <summary>
        /// Consecutive busy status polls; reset to 0 on a ready reply. At 15 the job gives up: the
        /// first poll runs at once and later ones every 4000 ms, so the 15th comes about 14 × 4 s =
        /// 56 s after start.
        /// </summary>
        private int contadorErrores;
        /// <summary>
        /// Source of every command string sent to the printer (load, eject, status, test print and
        /// the print-by-command sequence).
        /// </summary>
        CapaEntidades.EvolisPrimacy objEntidadesEvolisP = new CapaEntidades.EvolisPrimacy();
        /// <summary>
        /// Maps error text to a CodErrores value and a description, and writes the response file;
        /// used on every error path and on the success path.
        /// </summary>
        CapaLogica.ArchivoIni objLogicaArchIni = new CapaLogica.ArchivoIni();
        /// <summary>
        /// Response file path, filled in Load from the ArchivoIni setting and passed as the first
        /// argument to every GrabarIni call.
        /// </summary>
        string archivoRespuesta = "";
        /// <summary>
        /// Importa funciones de la DLL Pebble Primacy Windows (iomem.dll)
        /// </summary>
        /// <param name="printerName"> Nombre de la impresora</param>
        [DllImport("iomem.dll", EntryPoint = "_OpenPebble@4", CharSet = CharSet.Ansi, SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        public static extern IntPtr OpenPebble(string printerName);

        /// <summary>
        /// Called with 5000 in cargarCredencial after the handle is opened and before the write.
        /// </summary>
        [DllImport("iomem.dll", EntryPoint = "_SetTimeout@4", CharSet = CharSet.Ansi, SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        public static extern bool SetTimeout(Int32 timeout);

        /// <summary>
        /// The third argument receives the command's character count in cargarCredencial.
        /// </summary>
        [DllImport("iomem.dll", EntryPoint = "_WritePebble@12", CharSet = CharSet.Ansi, SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        public static extern bool WritePebble(IntPtr printerHandle, string escapeCommand, Int32 neededMore);

        /// <summary>
        /// The caller allocates the 512-byte answer buffer and passes that size; answerSize is
        /// filled through the ref parameter.
        /// </summary>
        [DllImport("iomem.dll", EntryPoint = "_ReadPebble@16", CharSet = CharSet.Ansi, SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        public static extern bool ReadPebble(IntPtr printerHandle, IntPtr answer, Int32 bufferSize, ref UInt32 answerSize);

        /// <summary>
        /// cargarCredencial calls this once the handle opened, whether the write or read succeeded
        /// or not.
        /// </summary>
        [DllImport("iomem.dll", EntryPoint = "_ClosePebble@4", CharSet = CharSet.Ansi, SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        public static extern bool ClosePebble(IntPtr printerHandle);

        public frmTest()
        {
            InitializeComponent();
        }

        private void frmTest_Load(object sender, EventArgs e)
        {
            // Replaces the designer title with the product name and version.
            this.Text = Application.ProductName + " - " + Application.ProductVersion;
            // Both IP boxes get the same setting; only txtIPImpresora is read when sending
            // commands and when saving the configuration.
            mTxtIPImpresora.Text = System.Configuration.ConfigurationManager.AppSettings["IPImpresora"];
            txtIPImpresora.Text = System.Configuration.ConfigurationManager.AppSettings["IPImpresora"];
            txtPuertoImpresora.Text = System.Configuration.ConfigurationManager.AppSettings["PuertoImpresora"];
            // Any value other than exactly "TCP", including a missing key, selects USB; otherwise
            // the designer default (TCP checked) stays. Checking rbUSB raises CheckedChanged,
            // which swaps the visible connection fields.
            if (System.Configuration.ConfigurationManager.AppSettings["TipoConexion"] != "TCP")
            {
                rbUSB.Checked = true;
            }
            // The path is kept in the field for GrabarIni and also shown so it can be edited and
            // saved.
            archivoRespuesta = System.Configuration.ConfigurationManager.AppSettings["ArchivoIni"];
            txtArchivoIni.Text = archivoRespuesta;

            //CREO ARREGLO para capturar parametros de llamada desde el sistema
            string[] args = Environment.GetCommandLineArgs();
            //CARGA DATOS DIRECTO DESDE LINEA DE COMANDOS 
            if (args.Length > 1)
            {
                // Element 0 of GetCommandLineArgs is the program itself, so this branch means at
                // least one argument was given; polling needs both the port and the response file
                // set.
                if ((txtPuertoImpresora.Text != "") && (txtArchivoIni.Text != ""))
                {
                    // The test is a case-sensitive substring check, so "/LOAD", "/load" or "/Load"
                    // anywhere in the first argument qualifies; "/LoAd" or any other argument
                    // leaves the full form open without polling.
                    if (args[1].Contains("/LOAD") || args[1].Contains("/load") || args[1].Contains("/Load"))
                    {
                        // Cuts the height to 82 so roughly the top status row stays in view during
                        // the unattended job.
                        this.Size = new System.Drawing.Size(617, 82);
                        try
                        {
                            timerImpresoraOcupada.Enabled = true;
                            // Runs the first status poll at once instead of waiting a full timer
                            // interval.
                            // The designer already wires the Tick handler, so it is not added again here.
                            timerImpresoraOcupada_Tick(null, null);
                        }
                        catch (Exception ex)
                        {
                            // Only the immediate first poll runs inside this try. Later ticks
                            // raised by the timer run outside it, so polling stops before the box.
                            timerImpresoraOcupada.Enabled = false;
                            // The exception text is shown and the form closed; nothing is written
                            // to the response file on this path.
                            MessageBox.Show("EXCEPCIÓN: " + ex);
                            Close();
                        }
                    }
                }
                else
                {
                    // Started with arguments but without port or response file: the job cannot
                    // report, so it explains and closes, and return skips the rest of Load.
                    System.Windows.Forms.MessageBox.Show("ERROR:\n Primero debe configurar\n la aplicación BriroRia.\n Para hacerlo iniciar la aplicación\n desde la carpeta\n c:\\Sistemas\\TalviVex\\ERP\\");
                    Close();
                    return;
                }
            }
            else
            {
                // No arguments and complete settings: the form stays open as the interactive test
                // panel.
                if ((txtPuertoImpresora.Text != "") && (txtArchivoIni.Text != ""))
                {
                    return;
                }
                else
                {
                    System.Windows.Forms.MessageBox.Show("ERROR:\n Primero debe configurar\n la aplicación BriroRia.\n Para hacerlo iniciar la aplicación\n desde la carpeta\n c:\\Sistemas\\TalviVex\\ERP\\");
                    // Incomplete settings without arguments: the credential buttons are hidden but
                    // the form stays open so the parameters can be entered and saved.
                    btnCargarCredencial.Visible = false;
                    btnLeerCredencial.Visible = false;
                    btnExpulsarCredencial.Visible = false;
                    btnGrabarIni.Visible = false;
                    
                }

            }

        }
     
        //Envía comando a la impresora para cargar la credencial a imprimir.
        private void btnCargarCredencial_Click(object sender, EventArgs e)
        {
            cargarCredencial();
        }

        private void btnLeerCredencial_Click(object sender, EventArgs e)
        {
            // The label is changed before the read so the reply shows under "Credencial Leida:";
            // leerCredencial may close the form when it returns an error code.
            CapaLogica.Omnkey521 objLogicaOmnkey = new CapaLogica.Omnkey521();
            lblRTAImpresora.Text = "Credencial Leida:";
            txtRTAImpresora.Text = leerCredencial();
            // Refresh repaints at once, since the handler blocks the UI thread until the reply
            // arrives.
            lblRTAImpresora.Refresh();
            txtRTAImpresora.Refresh();
        }

        private void btnExpulsarCredencial_Click(object sender, EventArgs e)
        {
            expulsarCredencial();
        }

        private void btnGrabarIni_Click(object sender, EventArgs e)
        {
            // "Guardar Respuesta" runs the full load, read and record sequence, which closes the
            // form whatever the outcome.
            cargarYLeerCredencial();
        }

        private void btnImprimirTestCmd_Click(object sender, EventArgs e)
        {
            imprimirCredencialTextCmd();
        }

        private void btnImprimirTest_Click(object sender, EventArgs e)
        {
            imprimirCredencialTest();
        }

        private void btnTest_Click(object sender, EventArgs e)
        {
            ejecutarTest();
        }

        private void btnImprStatus_Click(object sender, EventArgs e)
        {
            // The returned flag is dropped here; the reply is only shown in the text box.
            leerEstadoImpresora();
        }

        private void btnGrabarConfig_Click(object sender, EventArgs e)
        {
            // The four keys must already exist in appSettings, because the Settings indexer
            // returns null for a missing key.
            System.Configuration.Configuration config = System.Configuration.ConfigurationManager.OpenExeConfiguration(System.Windows.Forms.Application.ExecutablePath);
            config.AppSettings.Settings["IPImpresora"].Value = this.txtIPImpresora.Text;
            config.AppSettings.Settings["PuertoImpresora"].Value = this.txtPuertoImpresora.Text;
            // TipoConexion is always saved as "TCP", whichever radio button is selected.
            config.AppSettings.Settings["TipoConexion"].Value = "TCP";
            config.AppSettings.Settings["ArchivoIni"].Value = txtArchivoIni.Text;
            config.Save();
            // Load is where these settings are read, so the message asks for a restart and the
            // form closes.
            System.Windows.Forms.MessageBox.Show("Configuración Guardada.\n Volver a Iniciar el programa.");
            Close();
        }

        private void btnCerrar_Click(object sender, EventArgs e)
        {
            Close();
        }

        /// <summary>
        /// USB hides the IP and port fields and shows the printer name, which is what OpenPebble
        /// receives.
        /// </summary>
        private void rbUSB_CheckedChanged(object sender, EventArgs e)
        {
            if (rbUSB.Checked)
            {
                lblIPImpresora.Visible = false;
                mTxtIPImpresora.Visible = false;
                txtIPImpresora.Visible = false;
                lblPuertoImpresora.Visible = false;
                txtPuertoImpresora.Visible = false;
                lblNombreImpresora.Visible = true;
                txtNombImpresora.Visible = true;
            }
            else
            {
                lblIPImpresora.Visible = true;
                mTxtIPImpresora.Visible = true;
                txtIPImpresora.Visible = true;
                lblPuertoImpresora.Visible = true;
                txtPuertoImpresora.Visible = true;
                lblNombreImpresora.Visible = false;
                txtNombImpresora.Visible = false;
            }
        }

        private void rbTCP_CheckedChanged(object sender, EventArgs e)
        {
            // This handler also tests rbUSB.Checked, so both handlers set the same visibility from
            // the same state; a change of selection raises CheckedChanged on both buttons and the
            // layout ends up matching the selected one.
            if (rbUSB.Checked)
            {
                lblIPImpresora.Visible = false;
                mTxtIPImpresora.Visible = false;
                txtIPImpresora.Visible = false;
                lblPuertoImpresora.Visible = false;
                txtPuertoImpresora.Visible = false;
                lblNombreImpresora.Visible = true;
                txtNombImpresora.Visible = true;
            }
            else
            {
                lblIPImpresora.Visible = true;
                mTxtIPImpresora.Visible = true;
                txtIPImpresora.Visible = true;
                lblPuertoImpresora.Visible = true;
                txtPuertoImpresora.Visible = true;
                lblNombreImpresora.Visible = false;
                txtNombImpresora.Visible = false;
            }
        }

        public void enviarComandoTCP(string pComando)
        {
            CapaLogica.ConexionTCP objConexionTCP = new CapaLogica.ConexionTCP();
            string comandoRTA = "";

            // Convert.ToInt32 throws FormatException for an empty or non-numeric port; callers
            // running under cargarYLeerCredencial or ejecutarTest catch it there.
            comandoRTA = objConexionTCP.enviarComando(txtIPImpresora.Text, Convert.ToInt32(txtPuertoImpresora.Text), pComando);

            lblRTAImpresora.Text = "Respuesta Recibida:";
            txtRTAImpresora.Text = comandoRTA;
            lblRTAImpresora.Refresh();
            txtRTAImpresora.Refresh();

            // Only the exact reply "OK" counts as success; an empty reply or any other text goes
            // down the error path. The value checked is read back from the text box.
            if (txtRTAImpresora.Text != "OK") 
            {
                CapaEntidades.CodErrores codError;
                string codErrorTxt = "";
                string descError = "";
                codErrorTxt = txtRTAImpresora.Text;

                //LLEVO ERROR FEEDER EMPTY A ERRBVA
                if (codErrorTxt == "FEEDER EMPTY") {
                    codErrorTxt = "ERRBVA";
                }
                
                // Texts other than "FEEDER EMPTY" are passed to the lookup exactly as the printer
                // returned them.
                codError = objLogicaArchIni.devolverCodError(codErrorTxt);
                descError = objLogicaArchIni.devolverDescripcionError(codError);
                // On error the fourth field is the literal "AABBCCDD", the same value used on
                // every error path; on success cargarYLeerCredencial writes the card data there
                // instead.
                objLogicaArchIni.GrabarIni(archivoRespuesta, codErrorTxt, descError, "AABBCCDD");
                // As on the busy path, load-mode polling stops before the box, which would run it again.
                timerImpresoraOcupada.Enabled = false;
                MessageBox.Show("Hubo un Error, se guardó el error en el archivo: " + archivoRespuesta);
                // Close returns to the caller; cargarYLeerCredencial stops there, other callers
                // carry on with their remaining steps, such as the rest of a command sequence.
                Close();
            }
            
        }

        /// <summary>
        /// With TCP the command goes through enviarComandoTCP. Otherwise it runs the native
        /// sequence: open by name, set the timeout, write, read up to 512 bytes, show the reply and
        /// close the handle.
        /// </summary>
        private void cargarCredencial()
        {
            string comando = objEntidadesEvolisP.cmdCargarCred;
            lblRTAImpresora.Text = "Comando Enviado:";
            txtRTAImpresora.Text = comando;
            lblRTAImpresora.Refresh();
            txtRTAImpresora.Refresh();

            if (rbTCP.Checked)
            {
                enviarComandoTCP(comando);
            }
            else 
            {
                // The printer name comes from txtNombImpresora, whose designer default is "Evolis
                // Primacy".
                IntPtr printerHandle = OpenPebble(txtNombImpresora.Text);

                if (printerHandle != IntPtr.Zero)
                {
                    SetTimeout(5000);

                        // A failed write skips the read entirely but still reaches ClosePebble.
                        Boolean ret = WritePebble(printerHandle, comando, comando.Length);
                        if (!ret)
                        {
                            txtRTAImpresora.Text = "ERROR: Al escribir datos en la impresora";
                            txtRTAImpresora.Refresh();
                        }
                        else
                        {
                            // The unmanaged buffer is freed after the read whichever way the read
                            // went.
                            IntPtr answer = Marshal.AllocHGlobal(512);
                            if (!((answer).Equals(IntPtr.Zero)))
                            {
                                UInt32 answerSize = new UInt32();
                                answerSize = 0;

                                    ret = ReadPebble(printerHandle, answer, 512, ref answerSize);
                                    if (!ret)
                                    {
                                        txtRTAImpresora.Text = "ERROR: Al leer datos desde la impresora";
                                        txtRTAImpresora.Refresh();
                                    }
                                    else
                                    {
                                        // PtrToStringAnsi reads up to the first zero byte;
                                        // answerSize is not used to trim the text.
                                        String answerStr = Marshal.PtrToStringAnsi(answer);
                                        txtRTAImpresora.Text = answerStr;
                                        txtRTAImpresora.Refresh();
                                    }
                                Marshal.FreeHGlobal(answer);
                            }
                        }

                        
                    ClosePebble(printerHandle);
                }
                else
                {
                    // A zero handle means nothing was opened, so no write, read or close is
                    // attempted.
                    txtRTAImpresora.Text = "ERROR: Al Abrir el Pebble";
                    txtRTAImpresora.Refresh();
                }
            }


        }

        /// <summary>
        /// The command is always shown, but it is only sent when TCP is selected; with USB nothing
        /// reaches the printer.
        /// </summary>
        private void expulsarCredencial()
        {
            string comando = objEntidadesEvolisP.cmdExpulsarCred;
            lblRTAImpresora.Text = "Comando Enviado:";
            txtRTAImpresora.Text = comando;
            lblRTAImpresora.Refresh();
            txtRTAImpresora.Refresh();

            if (rbTCP.Checked)
            {
                enviarComandoTCP(comando);
            }
        }

        /// <summary>
        /// Returns true only for the exact TCP reply "OK"; any other reply, and the USB case (which
        /// sends nothing), give false. Nothing is written to the response file here; the timer
        /// records ERROCU after 15 busy polls.
        /// </summary>
        private Boolean leerEstadoImpresora()
        {
            Boolean retorno = false;
            string comando = objEntidadesEvolisP.cmdLeerImpresoraStatus;
            lblRTAImpresora.Text = "Comando Enviado:";
            txtRTAImpresora.Text = comando;
            lblRTAImpresora.Refresh();
            txtRTAImpresora.Refresh();

            if (rbTCP.Checked)
            {
                CapaLogica.ConexionTCP objConexionTCP = new CapaLogica.ConexionTCP();
                string comandoRTA = "";

                // As in enviarComandoTCP, an empty or non-numeric port throws here. During the
                // first load-mode poll the catch in Load shows the exception; on later timer ticks
                // nothing here catches it.
                comandoRTA = objConexionTCP.enviarComando(txtIPImpresora.Text, Convert.ToInt32(txtPuertoImpresora.Text), comando);

                lblRTAImpresora.Text = "Respuesta Recibida:";
                txtRTAImpresora.Text = comandoRTA;
                lblRTAImpresora.Refresh();
                txtRTAImpresora.Refresh();

                if (txtRTAImpresora.Text != "OK")
                {
                    retorno = false;
                    CapaEntidades.CodErrores codError;
                    string codErrorTxt = "";
                    string descError = "";
                    codErrorTxt = txtRTAImpresora.Text;

                    //LLEVO ERROR CARD, SMART o CONTACTLESS A ERROCU
                    if ((codErrorTxt == "CARD") || (codErrorTxt == "SMART") || (codErrorTxt == "CONTACTLESS"))
                    {
                        codErrorTxt = "ERROCU";
                    }

                    codError = objLogicaArchIni.devolverCodError(codErrorTxt);
                    descError = objLogicaArchIni.devolverDescripcionError(codError);
                }
                else
                {
                    retorno = true;
                }

            }
            return retorno;
        }

        /// <summary>
        /// Error results are recognised by enum name text, e.g. CodErrores.ERRSLE.ToString()
        /// gives "ERRSLE". On ERRLEE, ERRSLE or ERRPNS, the error is recorded, the card ejected and the
        /// form closed. The result string is still returned to the caller.
        /// </summary>
        private string leerCredencial()
        {
            string retorno = "";

            // Omnkey521.leerCredencial returns either the card data or one of the error code names
            // checked below.
            CapaLogica.Omnkey521 objOmnkey521 = new CapaLogica.Omnkey521();
            retorno = objOmnkey521.leerCredencial();

            //TRATAMIENTO DE ERRORES EN LECTURA DE LA CREDENCIAL
            if ((retorno == CapaEntidades.CodErrores.ERRSLE.ToString()) ||
                (retorno == CapaEntidades.CodErrores.ERRPNS.ToString()) ||
                (retorno == CapaEntidades.CodErrores.ERRLEE.ToString()))
            {
                CapaEntidades.CodErrores codError;
                string codErrorTxt = "";
                string descError = "";
                codErrorTxt = retorno;
                codError = objLogicaArchIni.devolverCodError(codErrorTxt);
                descError = objLogicaArchIni.devolverDescripcionError(codError);
                // Recorded first, then polling stopped before the message box, then the eject. If
                // the eject's TCP reply is not "OK", enviarComandoTCP records its own error and
                // closes as well.
                objLogicaArchIni.GrabarIni(archivoRespuesta, codErrorTxt, descError, "AABBCCDD");
                timerImpresoraOcupada.Enabled = false;
                MessageBox.Show("Hubo un Error, se guardó el error en el archivo: " + archivoRespuesta + ". Se expulsa Credencial.");
                expulsarCredencial();
                Close();
            }

            return retorno;
        }

        /// <summary>
        /// Runs load, read and record in order, and always ends by closing the form through
        /// finally.
        /// </summary>
        private void cargarYLeerCredencial()
        {
            try
            {
               
                cargarCredencial();
                // If a failed load reply made enviarComandoTCP close and dispose the form, the
                // read is skipped.
                if (IsDisposed) return;
                // leerCredencial has already recorded and closed on ERRSLE, ERRPNS and ERRLEE;
                // when that Close disposed the form, the next check stops before a second record.
                string retorno = leerCredencial();
                if (IsDisposed) return;
                if ((retorno == CapaEntidades.CodErrores.ERRSLE.ToString()) ||
                    (retorno == CapaEntidades.CodErrores.ERRLEE.ToString()))
                     
                {
                    CapaEntidades.CodErrores codError;
                    string codErrorTxt = "";
                    string descError = "";
                    codErrorTxt = retorno;
                    codError = objLogicaArchIni.devolverCodError(codErrorTxt);
                    descError = objLogicaArchIni.devolverDescripcionError(codError);
                    objLogicaArchIni.GrabarIni(archivoRespuesta, codErrorTxt, descError, "AABBCCDD");
                    MessageBox.Show("Hubo un Error, se guardó el error en el archivo: " + archivoRespuesta + ". Se expulsa Credencial.");
                    expulsarCredencial();
                    Close();
                }
                else
                {

                    // Any result other than ERRSLE or ERRLEE is written with code "0",
                    // description "0" and the result itself as the fourth field.
                    objLogicaArchIni.GrabarIni(archivoRespuesta, "0", "0", retorno);
                }
            }

            catch (Exception ex)
            {
                // An exception, such as a bad port number, is only shown; nothing is written to
                // the response file on this path.
                MessageBox.Show("Excepción: " + ex);
            }
            finally
            { 
                // Runs after success, the error branch, an exception or an early return, so the
                // caller never sees the form open afterwards.
                Close(); 
            }
                
        }

        private void imprimirCredencialTest()
        {
            string comando = objEntidadesEvolisP.cmdImprimirCredTest;
            lblRTAImpresora.Text = "Comando Enviado:";
            txtRTAImpresora.Text = comando;
            lblRTAImpresora.Refresh();
            txtRTAImpresora.Refresh();

            // Like the eject, the test print is only sent when TCP is selected.
            if (rbTCP.Checked)
            {
                enviarComandoTCP(comando);
            }
        }

        private void ejecutarTest()
        {
            
            try
            {
                // Three rounds (i = 0, 1, 2) of load, read, print-by-command and eject; the read
                // result is discarded and a step that closes the form does not stop the loop.
                for (int i = 0; i <= 2; i++)
                {
                    cargarCredencial();
                    leerCredencial();
                    imprimirCredencialTextCmd();
                    expulsarCredencial();
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("Se produjo la excepción: " + ex);
            }
        }

        /// <summary>
        /// Sends seven commands in a fixed order: ribbon type, justification, rotation, clear
        /// bitmap, start sequence, print text, eject. Each is sent only with TCP, and a non-"OK"
        /// reply records and closes without stopping the remaining sends.
        /// </summary>
        private void imprimirCredencialTextCmd()
        {
            string comando = "";

            comando = objEntidadesEvolisP.cmdConfigTipoCinta;
            lblRTAImpresora.Text = "Comando Enviado:";
            txtRTAImpresora.Text = comando;
            lblRTAImpresora.Refresh();
            txtRTAImpresora.Refresh();

            if (rbTCP.Checked)
            {
                enviarComandoTCP(comando);
            }

            comando = objEntidadesEvolisP.cmdConfigTipoJustificacion;
            lblRTAImpresora.Text = "Comando Enviado:";
            txtRTAImpresora.Text = comando;
            lblRTAImpresora.Refresh();
            txtRTAImpresora.Refresh();

            if (rbTCP.Checked)
            {
                enviarComandoTCP(comando);
            }

            comando = objEntidadesEvolisP.cmdConfigTipoRotacion;
            lblRTAImpresora.Text = "Comando Enviado:";
            txtRTAImpresora.Text = comando;
            lblRTAImpresora.Refresh();
            txtRTAImpresora.Refresh();

            if (rbTCP.Checked)
            {
                enviarComandoTCP(comando);
            }

            comando = objEntidadesEvolisP.cmdLimpiaBitmap;
            lblRTAImpresora.Text = "Comando Enviado:";
            txtRTAImpresora.Text = comando;
            lblRTAImpresora.Refresh();
            txtRTAImpresora.Refresh();
            if (rbTCP.Checked)
            {
                enviarComandoTCP(comando);
            }

            comando = objEntidadesEvolisP.cmdIniciaSecuencia;
            lblRTAImpresora.Text = "Comando Enviado:";
            txtRTAImpresora.Text = comando;
            lblRTAImpresora.Refresh();
            txtRTAImpresora.Refresh();
            if (rbTCP.Checked)
            {
                enviarComandoTCP(comando);
            }

            comando = objEntidadesEvolisP.cmdImprimirTexto;
            lblRTAImpresora.Text = "Comando Enviado:";
            txtRTAImpresora.Text = comando;
            lblRTAImpresora.Refresh();
            txtRTAImpresora.Refresh();
            if (rbTCP.Checked)
            {
                enviarComandoTCP(comando);
            }

            comando = objEntidadesEvolisP.cmdExpulsarCred;
            lblRTAImpresora.Text = "Comando Enviado:";
            txtRTAImpresora.Text = comando;
            lblRTAImpresora.Refresh();
            txtRTAImpresora.Refresh();
            if (rbTCP.Checked)
            {
                enviarComandoTCP(comando);
            }
        }

        /// <summary>
        /// Busy status hides the controls and counts the failure. A ready status resets the counter,
        /// stops polling and runs cargarYLeerCredencial, which always ends by closing the form.
        /// </summary>
        private void timerImpresoraOcupada_Tick(object sender, EventArgs e)
        {
            // Each tick sends one status command over TCP; with USB selected this is always false,
            // so the job counts busy polls until it gives up.
            Boolean estado = leerEstadoImpresora();

            //Significa que la impresora está ocupada
            if (!estado) {
                // Hiding the controls group keeps the test buttons out of reach while the printer
                // is busy.
                gbControles.Visible = false;
                string txtRTA = "";
                // While busy, the status box shows the description mapped from ERROCU.
                txtRTA = objLogicaArchIni.devolverDescripcionError(CapaEntidades.CodErrores.ERROCU);
                txtEstadoImpresora.BackColor = Color.Red;
                txtEstadoImpresora.Text = txtRTA;
                txtEstadoImpresora.Refresh();
                contadorErrores++;
                // The timer is disabled before the message box, so no further tick runs while it
                // is open; the 15th busy poll writes ERROCU and closes.
                if (contadorErrores >= 15)
                {
                    timerImpresoraOcupada.Enabled = false;
                    CapaEntidades.CodErrores codError;
                    string codErrorTxt = "";
                    string descError = "";
                    codErrorTxt = "ERROCU";
                    codError = objLogicaArchIni.devolverCodError(codErrorTxt);
                    descError = objLogicaArchIni.devolverDescripcionError(codError);
                    // The busy timeout is recorded with the same fixed fourth field as the other
                    // error paths.
                    objLogicaArchIni.GrabarIni(archivoRespuesta, codErrorTxt, descError, "AABBCCDD");
                    MessageBox.Show("Hubo un Error, se guardó el error en el archivo: " + archivoRespuesta + ". Se expulsa Credencial.");
                    Close();
                }
            }
            //Significa que la impresora NO está ocupada
            else
            {
                gbControles.Visible = true;
                txtEstadoImpresora.BackColor = Color.Green;
                txtEstadoImpresora.Text = "Lista para imprimir";
                txtEstadoImpresora.Refresh();
                // A ready reply clears the busy count, so only consecutive busy polls count toward
                // the limit of 15.
                contadorErrores = 0;
                // As on the busy path, polling stops first: the sequence's message boxes would run it again.
                timerImpresoraOcupada.Enabled = false;
                // Load, read and record run inside this tick, and the form closes when they
                // finish.
                cargarYLeerCredencial();
            }
        }
    }
}
