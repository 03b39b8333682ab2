/*
 * Runs a timed approval loop: it reads pending vouchers from the SQL database, asks AFIP's wsfev1
 * service for each one's next number and an authorization code, and writes the result back. On
 * each timer tick (every 5 seconds, or 60 after an AFIP server error) timer_Tick reloads the
 * ListView listpend through Cargarlispend, which also moves the loaded vouchers to
 * Program.estado_proc_rece. Comenzar_Click then walks the rows calling Aprobar_Click, which calls
 * Numerar_Click first. The rows are the shared working data, read by fixed subitem index, so the
 * SELECT order in Cargarlispend and the indexes in Aprobar_Click must change together. Four static
 * flags mark a running step so a tick does nothing meanwhile, and Program.errorcode carries
 * failures from step to step.
 */
using System;
using System.Windows.Forms;
using System.IO;
using System.Linq;
using System.Drawing;
using System.Xml.Serialization;
using System.Globalization;
using RenraVex.wsfev1;
using RenraVex.AFIP_WsFExV1_Produccion;
using RenraVex.Properties;


namespace RenraVex
{
    public partial class Form1 : Form
    {
        #region Declaración de Variables
        /// <summary>
        /// Busy markers: 1 while the matching step runs and 0 otherwise. timer_Tick adds the four
        /// and starts work only when the sum is 0. MessageBox.Show runs a modal message loop, so a
        /// tick can arrive in the middle of a step, and these flags keep it from starting a second
        /// pass.
        /// </summary>
        public static int flagCargandoCbtesPendientes =0;
        public static int flagNumerando = 0;
        public static int flagAprobandoCbtes = 0;
        public static int flagProcesandoCbtes = 0;
        /// <summary>
        /// True when the parameter Pausar_RECE_Error is 1. Aprobar_Click reads it after a rejection
        /// to choose between showing a message and toggling the timer, or moving in-process
        /// vouchers back to pending and leaving the timer as it was.
        /// </summary>
        public bool flag_Pausa;
        #endregion

        #region Declaradión de Objetos
        /// <summary>
        /// One WinForms timer for the class. Form1_Load sets it to 5000 ms, hooks timer_Tick and
        /// starts it only after a valid access ticket, and pausar_proceso toggles it. Being a Forms
        /// timer, its ticks run on the UI thread between other UI work, not in parallel with it.
        /// </summary>
        public static Timer timerAplicacion = new Timer();
        /// <summary>
        /// wsfev1 proxy used both for FECompUltimoAutorizado in Numerar_Click and for
        /// FECAESolicitar in Aprobar_Click.
        /// </summary>
        private wsfev1.Service objWSFEV1 = new wsfev1.Service();
        /// <summary>
        /// Credentials sent with each wsfev1 call. Both callers copy Program.token, sign and cuit
        /// into it just before calling, so it always carries the current Program values.
        /// </summary>
        private RenraVex.wsfev1.FEAuthRequest FEAuthRequest = new wsfev1.FEAuthRequest();
        private AFIP_WsFExV1_Produccion.Service objServicio_Exp = new AFIP_WsFExV1_Produccion.Service();
        private ClsFEXAuthRequest objTicketAutorizacion_Exp = new ClsFEXAuthRequest();
        #endregion

        #region Declaración de Variables
        /// <summary>
        /// Set when a rejected response's Errors[0] code is 500, 501 or 502. In that case
        /// Aprobar_Click leaves the voucher untouched instead of annulling it, and slows the timer
        /// to 60 seconds.
        /// </summary>
        public bool Flag_Error_Interno_AFIP = false;
        /// <summary>
        /// Print mode read from the parameter RECE_TipoImpresion. A value of 0 queues a print order
        /// under looser conditions than any other value; see the print block in Aprobar_Click.
        /// </summary>
        public int RECE_TipoImpresion = 0;
        /// <summary>
        /// Session totals shown at the bottom of the form; both start at 0 in Form1_Load, and the
        /// annulled count is also reported when the form closes.
        /// </summary>
        public int cantCbtesAprobados;
        public int cantCbtesAnulados;
        /// <summary>
        /// When false, Cargarlispend excludes nine voucher type codes from the pending query. Those
        /// are the types Aprobar_Click gives credit-invoice options or associated vouchers.
        /// </summary>
        public bool FlagApruebaFacturasCreditoElectronicasMiPyMEs;
        #endregion

        #region Declaración de Objetos - Datos XML
        /// <summary>
        /// Reads configuration values by name, such as Estado_Proc_RECE, Pausar_RECE_Error,
        /// RECE_TipoImpresion, RECE_CBU_Emisor and RECE_Alias_Emisor. It returns them as text that
        /// each caller converts.
        /// </summary>
        XParametros ObjDatosXParametros = new XParametros();
        #endregion



        /// <summary>
        /// Stores the flag before InitializeComponent; it is read only later, when Cargarlispend
        /// builds its query.
        /// </summary>
        public Form1(bool pFlagApruebaFacturasCreditoElectronicasMiPyMEs)
        {
            FlagApruebaFacturasCreditoElectronicasMiPyMEs = pFlagApruebaFacturasCreditoElectronicasMiPyMEs;

            InitializeComponent();
        }

        /// <summary>
        /// Startup order is: read parameters, prepare the list, connect, then validate the AFIP
        /// access ticket. The approval timer starts only if both the connection and the ticket
        /// succeed; a failure at either step leaves the form idle until the user acts.
        /// </summary>
        private void Form1_Load(object sender, EventArgs e)
        {
            cantCbtesAprobados = 0;
            cantCbtesAnulados = 0;

            lblDetalleErrorTit.Visible = false;
            lblDetalleError.Visible = false;

            // Convert.ToInt32 on the parameter text; a non-numeric value throws here, before the
            // timer is set up.
            RECE_TipoImpresion = Convert.ToInt32(ObjDatosXParametros.devolverValorParametro("RECE_TipoImpresion"));

            // Obtener el parámetro QUE INDICA SI EL PROCESO DE APROBACION SE PAUSA CON ERRORES
            if (Convert.ToInt32(ObjDatosXParametros.devolverValorParametro("Pausar_RECE_Error")) == 1)
                flag_Pausa = true;
            else
                flag_Pausa = false;

            // The tick handler is attached here, so Form1_Load is expected to run once; each
            // further attachment to the shared static timer would add another handler.
            timerAplicacion.Interval = 5000;
            timerAplicacion.Tick += new EventHandler(timer_Tick);
            // Builds the column headers before anything is loaded; Cargarlispend clears and
            // rebuilds them on every reload.
            Formatolistpend();
            // Show and the Refresh calls make the status text visible while Conectar and the
            // ticket check run synchronously on the UI thread during Load.
            Show();
            lblEstado.Text = "Conectanto con la base de datos...";
            // Puts the configured company name in the title when one is set; otherwise the
            // designer title stays.
            if (Program.empresa.Trim() != "")
                Text = Program.empresa.Trim() + " - APROBADOR FISCAL - Version: " + Application.ProductVersion;
            Refresh();
            if (Sql.Conectar())
            {
                lblEstado.Text = "Comprobando validez del Ticket de Acceso en AFIP...";
                Refresh();
                // A nonzero return from Program.ticket means no usable access ticket. The timer is
                // then not started, so nothing is processed automatically.
                if (Program.ticket() != 0)
                {
                    MessageBox.Show("No se pudo obtener el ticket de acceso");
                    lblEstado.ForeColor = Color.Red;
                    lblEstado.Text = "No se pudo obtener el Ticket de Acceso.";
                    Refresh();
                }
                else
                {
                    lblEstado.Text = "Ticket de Acceso de AFIP validado";
                    // Shows the ticket expiry in the dd/MM/yyyy HH:mm pattern.
                    lblFechaExpiracionTicket.Text = Program.expiration.ToString("dd/MM/yyyy HH:mm");
                    Refresh();
                    // From here on timer_Tick drives the whole cycle without user action.
                    timerAplicacion.Start();
                }
            }
        }

        #region timer_Tick()
        /// <summary>
        /// Runs a full reload-and-approve pass only when no step is running; otherwise the tick is
        /// skipped and the next one tries again.
        /// </summary>
        private void timer_Tick(object sender, EventArgs e)
        {
            if (flagCargandoCbtesPendientes + flagNumerando + flagAprobandoCbtes + flagProcesandoCbtes == 0)
            {
                // Reload comes first. Cargarlispend moves each loaded voucher to
                // Program.estado_proc_rece, and Aprobar_Click only sends a voucher whose database
                // state equals the Estado_Proc_RECE parameter.
                Cargarlispend();
                Comenzar_Click(sender, e);
            }
        }
        #endregion

        #region Aprobar
        /// <summary>
        /// Approves the selected row, so it needs an item in listpend.SelectedItems, which
        /// Comenzar_Click selects first. It rechecks the voucher's state in the database and gets
        /// the next number through Numerar_Click. It then builds a one-voucher FECAESolicitar
        /// request from the row's subitems, sends it, and applies the answer to Cbtes and related
        /// tables. The result is reported through Program.errorcode, the row's status in subitem
        /// 33, and the approved and annulled counters.
        /// </summary>
        private void Aprobar_Click(object sender, EventArgs e)
        {
            flagAprobandoCbtes = 1;
            Entidad_Cbtes ObjCbte = new Entidad_Cbtes();
            Cbtes ObjCbtes = new Cbtes();

            Program.error = "";
            Program.errorcode = 0;
            Cursor.Current = Cursors.WaitCursor;
            int i = listpend.SelectedItems[0].Index;
            string Tipo = "";
            string Trans = "";
            int Codigo;
            string Pto = "";

            // Subitem 0 holds Id_Trans. TraerCbte reloads the voucher so the state check uses the
            // database rather than the values loaded into the list.
            Codigo = Convert.ToInt32(listpend.Items[i].SubItems[0].Text);
            ObjCbte = ObjCbtes.TraerCbte(Codigo);

            // The voucher is sent only while its database state still equals Estado_Proc_RECE.
            // Otherwise it has left that state since loading, and the else branch removes its row.
            if (ObjCbte.Id_Estado_Cbte == Convert.ToInt32(ObjDatosXParametros.devolverValorParametro("Estado_Proc_RECE")))
            {
                Trans = listpend.Items[i].SubItems[0].Text;
                Tipo = listpend.Items[i].SubItems[11].Text;
                Pto = listpend.Items[i].SubItems[2].Text;
                lblEstado.ForeColor = Color.Black;
                lblEstado.Text = "Aprobando Transacción: " + Trans;
                Refresh();
                // Numerar_Click writes the last authorized number + 1 into subitem 12 and sets
                // Program.errorcode. Any nonzero code skips the request, leaves the row
                // "Pendiente" and makes Comenzar_Click end its loop.
                Numerar_Click(sender, e);
                if (Program.errorcode == 0)
                {
                    lblEstado.Text = "Número: " + listpend.Items[i].SubItems[12].Text;
                    Refresh();
                    // Authentication values are copied again here; Numerar_Click already set the
                    // same ones.
                    FEAuthRequest.Token = Program.token;
                    FEAuthRequest.Sign = Program.sign;
                    FEAuthRequest.Cuit = Program.cuit;

                    objTicketAutorizacion_Exp.Token = Program.token;
                    objTicketAutorizacion_Exp.Sign = Program.sign;
                    objTicketAutorizacion_Exp.Cuit = Program.cuit;

                    #region declaración-carga

                    wsfev1.FECAECabRequest Cabecera = new wsfev1.FECAECabRequest();
                    wsfev1.FECAERequest Encabezado = new wsfev1.FECAERequest();
                    FECAEDetRequest[] DetalleArray = new RenraVex.wsfev1.FECAEDetRequest[1];

                    // One detail per request: CantReg 1 matches a DetalleArray of length 1 and a
                    // CbteDesde equal to CbteHasta.
                    Cabecera.CantReg = 1;
                    // Tipo is the AFIP type code from subitem 11 and Pto the branch number from
                    // subitem 2. Both must parse as integers, or Convert throws out of this method
                    // before the try block.
                    Cabecera.CbteTipo = Convert.ToInt32(Tipo);
                    Cabecera.PtoVta = Convert.ToInt32(Pto);

                    wsfev1.FECAEDetRequest E = new wsfev1.FECAEDetRequest();

                    E.Concepto = 3;
                    // Buyer document type and number come from subitems 13 and 14, which
                    // Cargarlispend derived from the Iva table code and the voucher's or client's
                    // CUIT or document number.
                    E.DocTipo = Convert.ToInt32(listpend.Items[i].SubItems[13].Text);
                    E.DocNro = Convert.ToInt64(listpend.Items[i].SubItems[14].Text);
                    E.CbteDesde = Convert.ToInt64(listpend.Items[i].SubItems[12].Text);
                    E.CbteHasta = Convert.ToInt64(listpend.Items[i].SubItems[12].Text);
                    // Subitem 1 is the voucher date, already formatted yyyyMMdd by Cargarlispend;
                    // it is reused below as both the service period start and end.
                    E.CbteFch = listpend.Items[i].SubItems[1].Text;
                    // Amounts are rounded to 2 decimals: the total comes from subitem 9, the
                    // untaxed amount (NoGravado) from 22, and perceptions from 24, which become
                    // ImpTrib.
                    E.ImpTotal = Math.Round(Convert.ToDouble(listpend.Items[i].SubItems[9].Text), 2);
                    E.ImpTotConc = Math.Round(Convert.ToDouble(listpend.Items[i].SubItems[22].Text), 2);
                    E.ImpTrib = Math.Round(Convert.ToDouble(listpend.Items[i].SubItems[24].Text), 2);

                    // Types 11, 12, 13, 211, 212 and 213 take the other branch in the next three
                    // blocks: net is total minus tributes, exempt is 0 and IVA is 0. Example:
                    // total 1210.00 with tributes 0 gives net 1210.00. For every other type, net
                    // is the sum of the three taxed bases, e.g. 1000 + 250 + 0 = 1250.
                    if (Cabecera.CbteTipo != 11 && Cabecera.CbteTipo != 12 && Cabecera.CbteTipo != 13 && Cabecera.CbteTipo != 211 && Cabecera.CbteTipo != 212 && Cabecera.CbteTipo != 213)
                        E.ImpNeto = Math.Round(Convert.ToDouble(listpend.Items[i].SubItems[16].Text) + Convert.ToDouble(listpend.Items[i].SubItems[17].Text) + Convert.ToDouble(listpend.Items[i].SubItems[18].Text), 2);
                    else
                        E.ImpNeto = Math.Round(E.ImpTotal - E.ImpTrib, 2);

                    if (Cabecera.CbteTipo != 11 && Cabecera.CbteTipo != 12 && Cabecera.CbteTipo != 13 && Cabecera.CbteTipo != 211 && Cabecera.CbteTipo != 212 && Cabecera.CbteTipo != 213)
                        E.ImpOpEx = Math.Round(Convert.ToDouble(listpend.Items[i].SubItems[23].Text), 2);
                    else
                        E.ImpOpEx = 0;

                    double wIVATOTAL;
                    // For the other types, ImpIVA is the sum of subitems 19 to 21, e.g. 210 +
                    // 26.25 + 0 = 236.25. It matches the Iva array built below, which carries the
                    // same three amounts.
                    if (Cabecera.CbteTipo != 11 && Cabecera.CbteTipo != 12 && Cabecera.CbteTipo != 13 && Cabecera.CbteTipo != 211 && Cabecera.CbteTipo != 212 && Cabecera.CbteTipo != 213)
                        E.ImpIVA = Math.Round(Convert.ToDouble(listpend.Items[i].SubItems[19].Text) + Convert.ToDouble(listpend.Items[i].SubItems[20].Text) + Convert.ToDouble(listpend.Items[i].SubItems[21].Text), 2);
                    else
                    {
                        E.ImpIVA = 0;
                        wIVATOTAL = Math.Round(Convert.ToDouble(listpend.Items[i].SubItems[19].Text) + Convert.ToDouble(listpend.Items[i].SubItems[20].Text) + Convert.ToDouble(listpend.Items[i].SubItems[21].Text), 2);
                        E.ImpNeto = Math.Round(E.ImpNeto, 2);
                    }

                    E.FchServDesde = listpend.Items[i].SubItems[1].Text;
                    E.FchServHasta = listpend.Items[i].SubItems[1].Text;
                    // FchVtoPago is the due date from subitem 25, which is today plus 3 days when
                    // the database has none. It stays unset for the six note types that the block
                    // further down treats as credit or debit notes.
                    if (Cabecera.CbteTipo != 202 && Cabecera.CbteTipo != 203 && Cabecera.CbteTipo != 207 && Cabecera.CbteTipo != 208 && Cabecera.CbteTipo != 212 && Cabecera.CbteTipo != 213)
                        E.FchVtoPago = listpend.Items[i].SubItems[25].Text;
                    // Currency code comes from subitem 27 ("PES" when the currency has no code)
                    // and the rate from subitem 15 (1 when Cotizacion is NULL).
                    E.MonId = listpend.Items[i].SubItems[27].Text;
                    E.MonCotiz = Convert.ToDouble(listpend.Items[i].SubItems[15].Text);
                    // Tributes are detailed only when ImpTrib is nonzero. The array length comes
                    // from CantRetenciones for this transaction and the query fills it in row
                    // order, so both must count the same Cbtes_Reten rows.
                    if (E.ImpTrib != 0)
                    {
                        int wCant = 0;
                        Cbtes_Reten ObjRetens = new Cbtes_Reten();
                        wCant = ObjRetens.CantRetenciones(listpend.Items[i].SubItems[0].Text);
                        var tributo = new wsfev1.Tributo[wCant];
                        int j = 0;
                        // The SQL divides each amount by the voucher's rate, so tributes go out in
                        // the voucher's currency; e.g. 500.00 at rate 250 becomes 2.00. Columns
                        // are read by position: 2 description, 3 base, 4 percentage, 5 amount, 6
                        // origin, 7 tax kind.
                        Sql.Query("SELECT ISNULL(T.Id_Tributario,'') AS Id_Tributario, ISNULL(T.Descripcion,'') AS Descripcion, ISNULL(R.Imp_Base_Imponible,0) AS Imp_Base_Imponible, CAST(ISNULL(r.Porc,0) AS DECIMAL(5,2)) AS Porc, CONVERT(DECIMAL(13,2),ISNULL(R.Importe,0)/ISNULL(C.COTIZACION,1)) AS Importe, ISNULL(T.Origen,'') AS Origen, ISNULL(T.Tipo_Imp,'') AS Tipo_Imp FROM Cbtes_Reten R, Cbtes_Reten_Tipos T, Cbtes C WHERE R.Id_Tipo_Reten = T.Id_Tipo_Reten AND C.Id_Trans = R.Id_Trans AND R.Id_Trans = " + Codigo);
                        while (Sql.Next() == 0)
                        {
                            var T = new wsfev1.Tributo();
                            // The origin letter picks the tribute Id; an unknown letter leaves
                            // T.Id at its default value.
                            switch (Sql.Col(6).Trim().ToUpper())
                            {
                                case "N":    //NACIONAL
                                    T.Id = 1;
                                    break;
                                case "P":    //PROVINCIAL
                                    T.Id = 2;
                                    break;
                                case "M":    //MUNICIPAL
                                    T.Id = 3;
                                    break;
                                case "O":    //OTRAS
                                    T.Id = 99;
                                    break;
                                default:
                                    break;
                            }
                            // Tax kind "I" overrides the origin; e.g. origin "P" with kind "I"
                            // ends with Id 4, not 2.
                            if (Sql.Col(7).Trim().ToUpper() == "I")     //IMPUESTOS DIRECTOS
                            {
                                T.Id = 4;
                            }
                            T.Desc = Sql.Col(2);
                            T.BaseImp = Convert.ToDouble(Sql.Col(3));
                            T.Alic = Convert.ToDouble(Sql.Col(4));
                            T.Importe = Convert.ToDouble(Sql.Col(5));
                            tributo[j] = T;
                            j++;
                        }
                        E.Tributos = tributo;
                    }

                    // Builds one AlicIva entry per nonzero IVA amount, in the order IVA1, IVA2,
                    // IVA3; the first pass counts to size the array and the second fills it.
                    // Example: amounts 210, 0 and 26.25 give w = 2, with entries from subitems 19
                    // and 21. Their rates come from subitems 28 and 30 and their bases from 16 and
                    // 18.
                    if (E.ImpIVA != 0)
                    {
                        int w = 0;
                        if (Convert.ToDouble(listpend.Items[i].SubItems[19].Text) != 0) { w++; }
                        if (Convert.ToDouble(listpend.Items[i].SubItems[20].Text) != 0) { w++; }
                        if (Convert.ToDouble(listpend.Items[i].SubItems[21].Text) != 0) { w++; }

                        wsfev1.AlicIva[] alicIva = new RenraVex.wsfev1.AlicIva[w];
                        w = 0;

                        if (Convert.ToDouble(listpend.Items[i].SubItems[19].Text) != 0)
                        {
                            var iva = new wsfev1.AlicIva();
                            // cargarIva turns the percentage text into the rate Id; e.g. "21" maps
                            // to 5.
                            iva.Id = cargarIva(Convert.ToDouble(listpend.Items[i].SubItems[28].Text.Trim()));
                            iva.BaseImp = Convert.ToDouble(listpend.Items[i].SubItems[16].Text);
                            iva.Importe = Convert.ToDouble(listpend.Items[i].SubItems[19].Text);
                            alicIva[w] = iva;
                            w++;
                        }
                        if (Convert.ToDouble(listpend.Items[i].SubItems[20].Text) != 0)
                        {
                            var iva = new wsfev1.AlicIva();
                            iva.Id = cargarIva(Convert.ToDouble(listpend.Items[i].SubItems[29].Text.Trim()));
                            iva.BaseImp = Convert.ToDouble(listpend.Items[i].SubItems[17].Text);
                            iva.Importe = Convert.ToDouble(listpend.Items[i].SubItems[20].Text);
                            alicIva[w] = iva;
                            w++;
                        }
                        if (Convert.ToDouble(listpend.Items[i].SubItems[21].Text) != 0)
                        {
                            var iva = new wsfev1.AlicIva();
                            iva.Id = cargarIva(Convert.ToDouble(listpend.Items[i].SubItems[30].Text.Trim()));
                            iva.BaseImp = Convert.ToDouble(listpend.Items[i].SubItems[18].Text);
                            iva.Importe = Convert.ToDouble(listpend.Items[i].SubItems[21].Text);
                            alicIva[w] = iva;
                            w++;
                        }
                        E.Iva = alicIva;
                    }

                    //DATOS OPCIONALES PARA FACTURA DE CREDITO ELECTRONICA
                    if (Cabecera.CbteTipo == 201 || Cabecera.CbteTipo == 206 || Cabecera.CbteTipo == 211)
                    {
                        // For types 201, 206 and 211, two optional entries with Ids "2101" and
                        // "2102" are sent, filled from the parameters RECE_CBU_Emisor and
                        // RECE_Alias_Emisor.
                        RenraVex.wsfev1.Opcional[] wOpcional = new RenraVex.wsfev1.Opcional[2];
                        var O = new wsfev1.Opcional();
                        O.Id = "2101";//CBU DEL EMISOR
                        O.Valor = ObjDatosXParametros.devolverValorParametro("RECE_CBU_Emisor");
                        wOpcional[0] = O;
                        var O2 = new wsfev1.Opcional();
                        O2.Id = "2102";//ALIAS DEL EMISOR
                        O2.Valor = ObjDatosXParametros.devolverValorParametro("RECE_Alias_Emisor");
                        wOpcional[1] = O2;
                        E.Opcionales = wOpcional;
                    }
                    //FIN - DATOS OPCIONALES PARA FACTURA DE CREDITO ELECTRONICA

                    //DATOS OPCIONALES PARA NOTAS DE CREDITO/DEBITO ELECTRONICA
                    if (Cabecera.CbteTipo == 202 || Cabecera.CbteTipo == 203 || Cabecera.CbteTipo == 207 || Cabecera.CbteTipo == 208 || Cabecera.CbteTipo == 212 || Cabecera.CbteTipo == 213)
                    {
                        //verifica si la nota de debito o credito tiene que informar la opcion
                        //solo para cuando la nota de debito o credito está asociada a una factura de credito electronica
                        string wAnula = listpend.Items[i].SubItems[36].Text.Trim();
                        // The "22" option is sent only when subitem 36 (the last selected column,
                        // Nro_Djai) is exactly "S" or "N" after trimming. Any other value sends no
                        // Opcionales for the note.
                        if (wAnula == "S" || wAnula == "N")
                        {
                            RenraVex.wsfev1.Opcional[] wOpcional = new RenraVex.wsfev1.Opcional[1];
                            var O = new wsfev1.Opcional();
                            O.Id = "22";//INDICAR SI FACTURA ASOCIADA SE ANULA(S) O NO(N)
                            O.Valor = wAnula;
                            wOpcional[0] = O;
                            E.Opcionales = wOpcional;
                        }
                        //verifica si la nota de debito o credito tiene que informar el cbterasoc
                        int wIDTransOrigen = Convert.ToInt32(listpend.Items[i].SubItems[35].Text.Trim());
                        // An origin transaction id above 0 (0 when Id_Trans_Origen is NULL)
                        // attaches one CbteAsoc built from the origin voucher as stored in Cbtes.
                        // It carries that voucher's tax type, branch, number and yyyyMMdd date,
                        // plus the issuer's own CUIT.
                        if (wIDTransOrigen > 0)
                        {
                            Entidad_Cbtes ObjCbteAsoc = new Entidad_Cbtes();
                            ObjCbteAsoc = ObjCbtes.TraerCbte(wIDTransOrigen);

                            RenraVex.wsfev1.CbteAsoc[] wCbteAsoc = new RenraVex.wsfev1.CbteAsoc[1];
                            var C = new wsfev1.CbteAsoc();
                            C.Tipo = Convert.ToInt32(ObjCbteAsoc.Id_Tributario); //Tipo de comprobante
                            C.PtoVta = ObjCbteAsoc.Id_Sucursal; //Punto de venta
                            C.Nro = ObjCbteAsoc.Comprobante_Nro; //Numero de comprobante
                            C.Cuit = Program.cuit.ToString();
                            C.CbteFch = ObjCbteAsoc.Fecha.ToString("yyyyMMdd");
                            wCbteAsoc[0] = C;
                            E.CbtesAsoc = wCbteAsoc;
                        }
                    }
                    //FIN - DATOS OPCIONALES PARA NOTAS DE CREDITO/DEBITO ELECTRONICA

                    DetalleArray[0] = E;
                    Encabezado.FeCabReq = Cabecera;
                    Encabezado.FeDetReq = DetalleArray;
                    #endregion

                    // Everything from marking the voucher as sent to updating the tables runs
                    // inside this try; any exception ends in the catch, which sets errorcode 1 and
                    // toggles the timer.
                    try
                    {
                        Cbtes Ob = new Cbtes();
                        // The voucher is marked as sent before the web call, so its database state
                        // has already changed if the call or anything after it throws.
                        Ob.ModificarEstado_CbteEnviado(Codigo);

                        // The request detail E is saved in Program.carpeta as
                        // <Id_Trans>-<yyMMdd-hhmmss>-TX.xml before sending; hh is the 12-hour
                        // clock.
                        using (StreamWriter sw = new StreamWriter(Program.carpeta.Trim() + "\\" + listpend.Items[i].SubItems[0].Text.Trim() + "-" + DateTime.Now.ToString("yyMMdd-hhmmss") + "-TX.xml"))
                            new XmlSerializer(E.GetType()).Serialize(sw, E);

                        wsfev1.FECAEResponse tmpFE;
                        // Sends the one-voucher request. A null response, or one without
                        // FeCabResp, changes nothing further: the row stays "Pendiente" and
                        // Program.errorcode stays 0.
                        tmpFE = objWSFEV1.FECAESolicitar(FEAuthRequest, Encabezado);
                        if (tmpFE != null)
                        {
                            // The response is saved beside the request with the -RX.xml suffix, so
                            // each send leaves a TX/RX pair named after the transaction id.
                            using (StreamWriter sw = new StreamWriter(Program.carpeta.Trim() + "\\" + listpend.Items[i].SubItems[0].Text.Trim() + "-" + DateTime.Now.ToString("yyMMdd-hhmmss") + "-RX.xml"))
                                new XmlSerializer(tmpFE.GetType()).Serialize(sw, tmpFE);

                            if (tmpFE.FeCabResp != null)
                            {
                                // "A" in the header result means approved; any other value goes to
                                // the rejection branch.
                                if (tmpFE.FeCabResp.Resultado.Trim() == "A")     //APROBADO
                                {
                                    // The approved state is 1, or 2 when the payment condition in
                                    // subitem 31 is "1"; the same test later chooses between the
                                    // current-account and cash updates.
                                    int wIdEstado = 1;
                                    //ACTUALIZO EL ESTADO EN LA TABLA CBTES
                                    if (listpend.Items[i].SubItems[31].Text.Trim() == "1")
                                        wIdEstado = 2;

                                    // Stores the CAE, its expiry, the date AFIP returned and the
                                    // number from CbteDesde, all taken from FeDetResp[0]; single
                                    // quotes in text values are doubled for the SQL literal.
                                    Sql.Exec("UPDATE Cbtes SET Nro_Auto_Trib = '" + tmpFE.FeDetResp[0].CAE.ToString().Replace("'", "''") + "',cai_vence = '" + tmpFE.FeDetResp[0].CAEFchVto.Trim().Replace("'", "''") + "',Fecha = '" + tmpFE.FeDetResp[0].CbteFch.Replace("'", "''") + "',Comprobante_nro = " + tmpFE.FeDetResp[0].CbteDesde.ToString() + ",id_estado_cbte = " + wIdEstado + " WHERE Id_Trans = " + Codigo);

                                    // si corresponde, actualizo el estado en la tabla de Clientes_CteCte a "aprobado"
                                    if (listpend.Items[i].SubItems[31].Text.Trim() != "1")  //en caso que sea cuenta corriente cambio estado a aprobado por afip
                                    {
                                        //Actualizar Estado de la cuenta corriente
                                        Sql.Exec("UPDATE Clientes_CtaCte SET id_estado_cbte = 1 WHERE Id_Trans = " + Codigo);
                                        //Actualziar Descripcion de la cta cte
                                        Sql.Exec("UPDATE Clientes_CtaCte SET Descripcion = T.Descrip_Corta +' '+ T.Letra + ' ' +  SUBSTRING(CONVERT(char(5),c.Id_Sucursal + 10000),2,4) +'-'+   SUBSTRING(CONVERT(char(9),c.Comprobante_Nro + 100000000),2,8)  from cbtes c , cbtes_tipos t,clientes_ctacte a  where c.Id_Tipo_Cbte = t.Id_Tipo_Cbte AND a.id_trans = c.id_trans AND a.Id_Trans = " + Codigo);
                                    }
                                    else
                                    {// SI NO ES CTA CTE, ACTUALIZO EL ESTADO DE LA TABLA DE CAJAS
                                        // A cash voucher (payment condition "1") moves its cash
                                        // movement to state 2. The current-account branch above
                                        // instead sets state 1 and rebuilds Descripcion. It pads
                                        // the branch to 4 digits and the number to 8 by adding
                                        // 10000 or 100000000 and cutting the leading 1; e.g.
                                        // branch 3 and number 123 give "0003-00000123".
                                        Sql.Exec("UPDATE Cajas_Mov SET Id_estado_Mov_Caja = 2 WHERE Id_Trans = " + Codigo);
                                    }

                                    #region Inserta la orden de impresión.

                                    //Si el parámetro RECE_TipoImpresion = 0 --> Significa que se encarga el cliente.
                                    if (RECE_TipoImpresion == 0)
                                    {
                                        #region Inserta la orden de impresión de la vista.

                                        //Si tiene marcado FORMULARIO Imprime = 1
                                        if (listpend.Items[i].SubItems[32].Text.Trim() == "1" || Program.pdf != 0)
                                        {
                                            // Queues a print order when the type prints
                                            // (Se_imprime "1" in subitem 32) or Program.pdf is
                                            // nonzero.
                                            Sql.Exec("INSERT INTO Cbtes_Procesos (Id_Trans,Fecha,Tipo,Estado) VALUES (" + Codigo + ",GETDATE(),'I','P')");
                                        }

                                        #endregion
                                    }
                                    else
                                    {
                                        #region Inserta la orden de impresión del formulario.

                                        // With any other RECE_TipoImpresion value, the same order
                                        // also requires Flag_Lote (subitem 34) to be "0".
                                        if ((listpend.Items[i].SubItems[32].Text.Trim() == "1" || Program.pdf != 0) && (listpend.Items[i].SubItems[34].Text.Trim() == "0"))
                                        {
                                            Sql.Exec("INSERT INTO Cbtes_Procesos (Id_Trans,Fecha,Tipo,Estado) VALUES (" + Codigo + ",GETDATE(),'I','P')");
                                        }

                                        #endregion
                                    }

                                    #endregion

                                    //ACTUALIZO EL NUMERO ACTUAL DEL TALONARIO
                                    Sql.Exec("UPDATE Cbtes_Tipos SET Prox_Nro = " + tmpFE.FeDetResp[0].CbteHasta.ToString() + " + 1 WHERE Id_Tipo_Cbte = '" + listpend.Items[i].SubItems[8].Text.Trim().Replace("'", "''") + "'");
                                    // "Completo" makes the cleanup loop in Comenzar_Click remove
                                    // the row. Just before, Cbtes_Tipos.Prox_Nro for the
                                    // Id_Tipo_Cbte in subitem 8 was set to CbteHasta + 1; e.g.
                                    // 1235 becomes 1236.
                                    listpend.Items[i].SubItems[33].Text = "Completo";
                                    cantCbtesAprobados++;
                                    lblCantAprobados.Text = cantCbtesAprobados.ToString();
                                    Refresh();
                                }
                                else
                                {
                                    // Rejection with detail: the first observation is preferred
                                    // over the first error for the message shown in
                                    // lblDetalleError.
                                    if (tmpFE.FeDetResp != null)
                                    {
                                        lblEstado.ForeColor = Color.Red;
                                        lblEstado.Text = "ERROR: AFIP anuló el comprobante enviado.";
                                        lblDetalleErrorTit.Visible = true;
                                        lblDetalleError.Visible = true;

                                        if (tmpFE.FeDetResp[0].Observaciones != null)
                                        {
                                            Flag_Error_Interno_AFIP = false;
                                            lblDetalleError.Text = "Trans: " + listpend.Items[i].SubItems[0].Text.Trim() + ". ERROR: (" + tmpFE.FeDetResp[0].Observaciones[0].Code.ToString() + ") " + tmpFE.FeDetResp[0].Observaciones[0].Msg;
                                        }
                                        else
                                        {
                                            if (tmpFE.Errors[0] != null)
                                            {
                                                lblDetalleError.Text = "Trans: " + listpend.Items[i].SubItems[0].Text.Trim() + ". ERROR: (" + tmpFE.Errors[0].Code.ToString() + ") " + tmpFE.Errors[0].Msg.Replace("'", "");

                                                // Codes 500, 501 and 502 count as AFIP server
                                                // errors, which keep the voucher instead of
                                                // annulling it.
                                                if (tmpFE.Errors[0].Code == 500 || tmpFE.Errors[0].Code == 501 || tmpFE.Errors[0].Code == 502)
                                                    Flag_Error_Interno_AFIP = true;
                                                else
                                                    Flag_Error_Interno_AFIP = false;
                                            }
                                        }


                                        Refresh();

                                        // On the server-error path the timer interval becomes
                                        // 60000 ms; nothing in this class sets it back to 5000 for
                                        // the rest of the session.
                                        if (Flag_Error_Interno_AFIP == true)
                                        {
                                            lblEstado.ForeColor = Color.Red;
                                            lblEstado.Text = "AFIP tiene un error en sus servidores, recomendamos cerrar la aplicación y volver a intentar en 15 minutos. ERROR: (" + tmpFE.Errors[0].Code.ToString() + ") " + tmpFE.Errors[0].Msg.Replace("'", "");
                                            lblDetalleErrorTit.Visible = true;
                                            lblDetalleError.Visible = true;
                                            timerAplicacion.Interval = 60000;
                                        }
                                        else
                                        {
                                            // Annuls the voucher: state 3, every amount and Saldo
                                            // set to 0, and AFIP's message stored in Observacion;
                                            // the item and current-account rows follow. The
                                            // message is copied from lblDetalleError, so that
                                            // label must be set before this line.
                                            Sql.Exec("UPDATE Cbtes SET Id_Estado_Cbte = 3, Imp_Neto = 0, Imp_DescEspecial = 0, Imp_DescFin = 0, Imp_Bonificacion = 0, Imp_Gravado = 0, Imp_Gravado2 = 0, Imp_Gravado3 = 0, Imp_Exento = 0, Imp_Iva = 0, Imp_Iva2 = 0, Imp_Iva3 = 0, Imp_Percep = 0, Imp_Percepcion_IB = 0, Imp_Percepcion_Iva = 0, Imp_NoGravado = 0, Imp_Total = 0, Saldo = 0, Cantidad = 0, Observacion= 'COMPROBANTE ANULADO POR AFIP.' + CHAR(13) + CHAR(10) + 'RESPUESTA DE AFIP: " + lblDetalleError.Text.Replace("'", "''") + "' WHERE Id_Trans = " + Codigo);
                                            Sql.Exec("UPDATE Cbtes_Items SET Id_Estado_Cbte = 3, Imp_Final = 0, Imp_Iva = 0 WHERE Id_Trans = " + Codigo);
                                            Sql.Exec("UPDATE Clientes_CtaCte SET Id_Estado_Cbte = 3, Importe = 0, Saldo = 0 WHERE Id_Trans = " + Codigo);

                                            cantCbtesAnulados++;
                                            lblCantAnulados.Text = cantCbtesAnulados.ToString();
                                        }

                                        Refresh();

                                        // With flag_Pausa set, the timer is toggled (normally
                                        // stopped) after the message. Otherwise the two toggles
                                        // around CambiarlistPendiente leave the timer as it was
                                        // while in-process vouchers return to pending. Remaining
                                        // rows whose state no longer matches Estado_Proc_RECE are
                                        // then removed by the check at the top of this method.
                                        if (flag_Pausa == true)
                                        {
                                            MessageBox.Show("El servidor de AFIP rechazó el comprobante Tr." + listpend.Items[i].SubItems[0].Text.Trim() + ". Se pausará el proceso de aprobación");
                                            pausar_proceso();
                                        }
                                        else
                                        {
                                            pausar_proceso();
                                            CambiarlistPendiente();
                                            pausar_proceso();
                                        }

                                        // Events overwrite the status line, so the error text set
                                        // above remains only in lblDetalleError.
                                        if (tmpFE.Events != null)
                                        {
                                            lblEstado.ForeColor = Color.YellowGreen;
                                            lblEstado.Text = "ATENCIÓN: AFIP informa: (" + tmpFE.Events[0].Code.ToString() + ") " + tmpFE.Events[0].Msg;
                                            Refresh();
                                        }
                                    }
                                    else
                                    {
                                        // A response with no detail is treated as a serious error:
                                        // its code goes into Program.errorcode, which stops
                                        // Comenzar_Click, and the timer is toggled.
                                        if (tmpFE.Errors[0] != null)
                                        {
                                            Program.errorcode = tmpFE.Errors[0].Code;
                                            Program.error = tmpFE.Errors[0].Msg;
                                            lblEstado.ForeColor = Color.Red;
                                            lblEstado.Text = "ERROR: AFIP devolvió un error grave.";
                                            lblDetalleErrorTit.Visible = true;
                                            lblDetalleError.Visible = true;
                                            lblDetalleError.Text = "Descripcion: (" + Program.errorcode + "). " + Program.error;

                                            MessageBox.Show("El servidor de AFIP devolvió el siguiente error: (" + Program.errorcode + "). " + Program.error + ". Se pausará el proceso de aprobación");
                                            pausar_proceso();
                                        }
                                        else
                                        {
                                            // Code 99 marks a rejection with neither detail nor
                                            // errors. It counts as annulled on screen, but no
                                            // annulling update runs, and the nonzero errorcode
                                            // also stops Comenzar_Click.
                                            Program.errorcode = 99;
                                            Program.error = "AFIP No informó el motivo de rechazo.";
                                            lblEstado.ForeColor = Color.Red;
                                            lblEstado.Text = "ERROR: Al Aprobar (FECAESolicitar NULL).";
                                            lblDetalleErrorTit.Visible = true;
                                            lblDetalleError.Visible = true;
                                            lblDetalleError.Text = "Trans. " + listpend.Items[i].SubItems[0].Text.Trim() + "(" + Program.errorcode + ") " + Program.error;

                                            cantCbtesAnulados++;
                                            lblCantAnulados.Text = cantCbtesAnulados.ToString();
                                            Refresh();

                                            if (flag_Pausa == true)
                                            {
                                                MessageBox.Show("El servidor de AFIP devolvió un error. Se pausará el proceso de aprobación");
                                                pausar_proceso();
                                            }
                                            else
                                            {
                                                pausar_proceso();
                                                CambiarlistPendiente();
                                                pausar_proceso();
                                            }
                                        }
                                    }
                                }
                            }

                        }
                    }
                    catch (Exception ex)
                    {
                        // Any exception from the send block sets errorcode 1, which stops
                        // Comenzar_Click, and then the timer is toggled.
                        Program.errorcode = 1;
                        Program.error = ex.Message;
                        lblEstado.ForeColor = Color.Violet;
                        lblEstado.Text = "EXCEPCIÓN: Al aprobar (FECAESolicitar). Cód: " + ex.Message;
                        Refresh();
                        MessageBox.Show("Hubo un error en la aplicación. Cierre la aplicación y vuelva a abrirla. Si el error persiste comuniquese con Sistemas Ejemplo S.A.");
                        pausar_proceso();
                    }
                }
                // Reached whether or not numbering succeeded, so the approving flag is cleared for
                // the next tick.
                Cursor.Current = Cursors.Default;
                flagAprobandoCbtes = 0;
            }
            else
            {
                // The voucher is no longer in the expected state, so its row is removed;
                // Comenzar_Click sees the shorter list and steps back one index.
                listpend.Items.RemoveAt(i);
                Cursor.Current = Cursors.Default;
                flagAprobandoCbtes = 0;
            }
        }
        #endregion

        #region Comenzar
        /// <summary>
        /// Walks listpend from the top and calls Aprobar_Click for each "Pendiente" row, selecting
        /// the row first because Aprobar_Click works on the selected row. A nonzero
        /// Program.errorcode ends the walk, and the rows not yet sent keep "Pendiente". A second
        /// pass then removes every row whose status is not "Pendiente", leaving only the unsent
        /// ones.
        /// </summary>
        private void Comenzar_Click(object sender, EventArgs e)
        {
            flagProcesandoCbtes = 1;
            Cursor.Current = Cursors.WaitCursor;
            Program.error = "";
            Program.errorcode = 0;
            int i = 0;
            while (i < listpend.Items.Count)
            {
                if (listpend.Items[i].SubItems[33].Text == "Pendiente")
                {
                    listpend.Items[i].Selected = true;
                    listpend.Select();
                    listpend.Items[i].EnsureVisible();
                    Refresh();
                    // The count before the call shows whether Aprobar_Click removed this row.
                    // Example: with 5 rows, removing row 2 leaves 4, and i goes 2 → 1 → 2, so the
                    // row that moved up into index 2 is checked next.
                    int wCantItems = listpend.Items.Count;
                    Aprobar_Click(sender, e);
                    // Setting i to Count ends the loop after the increment below.
                    if (Program.errorcode != 0)
                        i = listpend.Items.Count;
                    else if (listpend.Items.Count < wCantItems)
                        i--;
                }
                i++;
            }

            // Walks backwards so RemoveAt does not shift rows still to be visited; e.g. with 3
            // rows it checks indexes 2, 1, 0.
            i = listpend.Items.Count;
            while (i != 0)
            {
                if (listpend.Items[i - 1].SubItems[33].Text != "Pendiente")
                {
                    listpend.Items[i - 1].Selected = true;
                    listpend.Select();
                    listpend.Items[i - 1].EnsureVisible();
                    Refresh();
                    listpend.Items.RemoveAt(i - 1);
                }
                i--;
            }
            Cursor.Current = Cursors.Default;
            flagProcesandoCbtes = 0;
        }
        #endregion

        #region Cargarlispend
        /// <summary>
        /// Rebuilds listpend from the database: clears items and columns, re-adds the headers, runs
        /// the pending query and adds one row per voucher. Each row holds 37 values in a fixed
        /// order that Aprobar_Click and Numerar_Click read by index. It ends by moving the loaded
        /// vouchers to the in-process state through CambiarlistAutorizando.
        /// </summary>
        private void Cargarlispend()
        {
            listpend.Focus();
            // ListView.Clear removes the columns as well as the items, which is why
            // Formatolistpend has to follow.
            BorrarListPend();
            Formatolistpend();
            Refresh();
            lblEstado.Text = "Buscando Comprobantes Pendientes en la Base de Datos...";
            Refresh();
            // Set once the list is cleared; it stays 1 through the query and is cleared near the
            // end, before CambiarlistAutorizando runs.
            flagCargandoCbtesPendientes = 1;

            //recorro y cargo las pendientes
            String objRecordSet;
            DateTime odttm;

            string x = "0";
            string tipo = "";
            int CantCbtes = 0;
            Cursor.Current = Cursors.WaitCursor;
                // Columns are read back by position with Sql.Col(1) to Sql.Col(36) in this order.
                // Inserting or moving a column here shifts every later read below and the subitem
                // indexes in Aprobar_Click.
                objRecordSet = "SELECT ";
                objRecordSet += "CB.Id_Trans, ";
                objRecordSet += "CONVERT(CHAR(8), CB.Fecha, 112), ";
                objRecordSet += "ISNULL(ES.Sucursal_Nro, 0), ";
                objRecordSet += "ISNULL(CB.Comprobante_Nro, 0), ";
                objRecordSet += "ISNULL(CB.Id_Cliente, 0), ";
                objRecordSet += "CB.Destinatario, ";
                objRecordSet += "CE.Descripcion, ";
                objRecordSet += "CB.Id_Estado_Cbte, ";
                objRecordSet += "CB.Id_Tipo_Cbte, ";
                objRecordSet += "ISNULL(CB.Imp_Total, 0), ";
                objRecordSet += "CT.Compromete_Factura, ";
                objRecordSet += "CT.Id_Tributario, ";
                objRecordSet += "I.Id_Tributario, ";
                objRecordSet += "ISNULL(CB.Cuit, 0), ";
                objRecordSet += "ISNULL(CL.Cuit, 0), ";
                objRecordSet += "ISNULL(CB.Cotizacion, 1), ";
                objRecordSet += "ISNULL(CB.Imp_Gravado, 0), ";
                objRecordSet += "ISNULL(CB.Imp_Gravado2, 0), ";
                objRecordSet += "ISNULL(CB.Imp_Gravado3, 0), ";
                objRecordSet += "ISNULL(CB.Imp_IVA, 0), ";
                objRecordSet += "ISNULL(CB.Imp_IVA2, 0), ";
                objRecordSet += "ISNULL(CB.Imp_IVA3, 0), ";
                objRecordSet += "ISNULL(CB.Imp_NoGravado, 0), ";
                objRecordSet += "ISNULL(CB.Imp_Exento, 0), ";
                objRecordSet += "ISNULL(CB.Imp_Percep, 0), ";
                // A NULL due date becomes today plus 3 days, in the same yyyyMMdd form (style 112)
                // as the voucher date.
                objRecordSet += "ISNULL(CONVERT(CHAR(8), CB.Fecha_Venc, 112), CONVERT(CHAR(8), GETDATE()+3, 112)), ";
                objRecordSet += "ISNULL(CL.Doc_Nro, 0), ";
                objRecordSet += "ISNULL(VM.Id_Tributario, ''), ";
                objRecordSet += "ISNULL(CB.Porc_iva, 0), ";
                objRecordSet += "ISNULL(CB.Porc_iva2, 0), ";
                objRecordSet += "ISNULL(CB.Porc_iva3, 0), ";
                objRecordSet += "ISNULL(CB.id_cond_pago, 0), ";
                objRecordSet += "ISNULL(CT.Se_imprime, 0), ";

                objRecordSet += "ISNULL(CB.Flag_Lote, 0) AS Flag_Lote, ";

                #region ISNULL(CB.Id_Trans_Origen, 0) AS Id_Trans_Origen
                objRecordSet += "ISNULL(CB.Id_Trans_Origen, 0) AS Id_Trans_Origen, ";
                #endregion

                //20/09/2013 - por nueva resolucion general AFIP 3668/2012 - RD39/2013 - Nueva Ley de Factura de Crédito - Películas/ MiPyMEs
                #region LTRIM(RTRIM(ISNULL(CB.Nro_Djai, ''))) AS Nro_Djai
                objRecordSet += "LTRIM(RTRIM(ISNULL(CB.Nro_Djai, ''))) AS Nro_Djai ";
                #endregion


                objRecordSet += "FROM Cbtes CB, Cbtes_Tipos CT, Clientes CL, Empresas_Suc ES, Cbtes_Estados CE, Iva I, Valores_Monedas VM ";
                objRecordSet += "WHERE  ";
                objRecordSet += "ISNULL(CB.Id_Tipo_Cbte, '') =  CT.Id_Tipo_Cbte ";
                objRecordSet += "AND CT.Id_Sucursal = ISNULL(ES.Id_Sucursal, 0) ";
                objRecordSet += "AND ISNULL(CL.Id_Iva, '') = I.Id_Iva ";
                objRecordSet += "AND VM.Id_Moneda = ISNULL(CB.Id_Moneda, '') ";
                objRecordSet += "AND ISNULL(CB.Id_Cliente, 0) = CL.Id_Cliente ";
                objRecordSet += "AND CB.Id_Estado_Cbte = CE.Id_Estado_Cbte ";
                // Only vouchers in state 16 are loaded; CambiarlistPendiente returns vouchers to
                // this state and CambiarlistAutorizando moves them out of it.
                objRecordSet += "AND CB.Id_Estado_Cbte = 16 ";

                // Only types whose Compromete_Factura is 1 or -1 are loaded.
                objRecordSet += "AND CT.Compromete_Factura IN (1, -1) ";

                //20/09/2013 - por nueva resolucion general AFIP 3668/2012 - RD39/2013 - Nueva Ley de Factura de Crédito - Películas/ MiPyMEs
                if (FlagApruebaFacturasCreditoElectronicasMiPyMEs == false)
                {
                    // These are the codes Aprobar_Click treats specially for credit-invoice
                    // options and associated vouchers, so with the flag off none of them reaches
                    // the request builder.
                    objRecordSet += "AND ISNULL(CT.Id_Tributario, '') NOT IN ('201', '206', '211', '203', '208', '213', '202', '207', '212') ";
                }

                // Ordering by Id_Trans makes vouchers go out in transaction order.
                objRecordSet += "ORDER BY CB.Id_Trans";

                Sql.Query(objRecordSet);
                while (Sql.Next() == 0)
                {
                    // The row text (subitem 0) is Id_Trans. Each Add below appends the next
                    // subitem, so the order of the Add calls defines the indexes.
                    var xCbte = listpend.Items.Add(Sql.Col(1));
                    // The TryParseExact result is not checked: an unparsable date leaves odttm at
                    // DateTime.MinValue, and that value is stored as yyyyMMdd. Substring needs at
                    // least 8 characters, which CHAR(8) style 112 gives for a non-NULL date.
                    DateTime.TryParseExact(Sql.Col(2).Substring(0, 8), "yyyyMMdd", null, DateTimeStyles.None, out odttm);
                    xCbte.SubItems.Add(odttm.ToString("yyyyMMdd"));
                    xCbte.SubItems.Add(Sql.Col(3));
                    xCbte.SubItems.Add(Sql.Col(4));
                    xCbte.SubItems.Add(Sql.Col(5));
                    xCbte.SubItems.Add(Sql.Col(6));
                    xCbte.SubItems.Add(Sql.Col(7));
                    xCbte.SubItems.Add(Sql.Col(8));
                    xCbte.SubItems.Add(Sql.Col(9));
                    xCbte.SubItems.Add(Sql.Col(10));
                    xCbte.SubItems.Add(Sql.Col(11));
                    xCbte.SubItems.Add(Sql.Col(12));
                    // Subitem 12 starts as "0"; Numerar_Click fills it with the next number.
                    xCbte.SubItems.Add("0");
                    tipo = Sql.Col(13);
                    // Document type: "80", "96" and "99" pass through, "07" becomes "96", "09"
                    // stays, and any other code becomes "80".
                    if (tipo != "80" && tipo != "96" && tipo != "99")
                    {
                        switch (tipo)
                        {
                            case "07":
                                xCbte.SubItems.Add("96");
                                break;
                            case "09":
                                xCbte.SubItems.Add("09");
                                break;
                            default:
                                xCbte.SubItems.Add("80");
                                break;
                        }
                    }
                    else
                    {
                        xCbte.SubItems.Add(tipo);
                    }
                    // Document number: the voucher's own CUIT by default. When Id_Cliente is not
                    // "1", a "96" type uses the client's Doc_Nro and anything else the client's
                    // CUIT. The test uses the raw code from Sql.Col(13), so "07", mapped to "96"
                    // above, still takes the client CUIT.
                    x = Sql.Col(14);
                    if (Sql.Col(5) != "1")
                    {
                        if (tipo == "96")
                        {
                            x = Sql.Col(27);
                        }
                        else
                        {
                            x = Sql.Col(15);
                        }
                    }
                    xCbte.SubItems.Add(x);
                    xCbte.SubItems.Add(Sql.Col(16));
                    xCbte.SubItems.Add(Sql.Col(17));
                    xCbte.SubItems.Add(Sql.Col(18));
                    xCbte.SubItems.Add(Sql.Col(19));
                    xCbte.SubItems.Add(Sql.Col(20));
                    xCbte.SubItems.Add(Sql.Col(21));
                    xCbte.SubItems.Add(Sql.Col(22));
                    xCbte.SubItems.Add(Sql.Col(23));
                    xCbte.SubItems.Add(Sql.Col(24));
                    xCbte.SubItems.Add(Sql.Col(25));
                    DateTime.TryParseExact(Sql.Col(26).Substring(0, 8), "yyyyMMdd", null, DateTimeStyles.None, out odttm);
                    xCbte.SubItems.Add(odttm.ToString("yyyyMMdd"));
                    xCbte.SubItems.Add(Sql.Col(27));
                    // A blank currency code falls back to "PES"; other codes are trimmed and
                    // upper-cased.
                    if (Sql.Col(28).Trim() == "")
                    {
                        xCbte.SubItems.Add("PES");
                    }
                    else
                    {
                        xCbte.SubItems.Add((Sql.Col(28).Trim().ToUpper()));
                    }
                    xCbte.SubItems.Add(Sql.Col(29));
                    xCbte.SubItems.Add(Sql.Col(30));
                    xCbte.SubItems.Add(Sql.Col(31));
                    xCbte.SubItems.Add(Sql.Col(32));
                    xCbte.SubItems.Add(Sql.Col(33));
                    // Subitem 33 is the row's status: "Pendiente" until Aprobar_Click marks it
                    // "Completo".
                    xCbte.SubItems.Add("Pendiente");

                    //20/09/2013 - por nueva resolucion general AFIP 3668/2012 - RD39/2013 - Nueva Ley de Factura de Crédito - Películas/ MiPyMEs
                    //37 campos
                    xCbte.SubItems.Add(Sql.Col(34));
                    // Subitems 34 to 36 hold Flag_Lote, Id_Trans_Origen and Nro_Djai.
                    // Formatolistpend adds 34 headers, for indexes 0 to 33, so these three have no
                    // column of their own.
                    xCbte.SubItems.Add(Sql.Col(35));
                    xCbte.SubItems.Add(Sql.Col(36));

                    CantCbtes += 1;
                    // The count is updated per row so the label moves while loading.
                    lblCantCbtesPendAprob.Text = CantCbtes.ToString();
                    Refresh();
                }

                listpend.Refresh();
                // Auto-sizing to the headers runs first, then columns 5 and 6 get fixed widths;
                // the Count check guards those fixed widths.
                listpend.AutoResizeColumns(ColumnHeaderAutoResizeStyle.HeaderSize);

                if (listpend.Columns.Count > 0)
                {
                    listpend.Columns[6].Width = 100;
                    listpend.Columns[5].Width = 200;
                }

            Cursor.Current = Cursors.Default;
            flagCargandoCbtesPendientes = 0;
            lblEstado.ForeColor = Color.Black;
            lblEstado.Text = "Comprobantes Pendientes de Aprobación cargados";
            Refresh();

            lblCantCbtesPendAprob.Text = CantCbtes.ToString();
            Refresh();

            // Runs after every reload, so the vouchers just loaded leave state 16 before
            // Comenzar_Click sends them.
            CambiarlistAutorizando();
        }
        #endregion

        #region CambiarlistAutorizando
        /// <summary>
        /// Sets each listed voucher to Program.estado_proc_rece, one UPDATE per row, selecting each
        /// row to show progress. It does nothing when the target is 0 or 16, and 16 is the state
        /// the rows were loaded in.
        /// </summary>
        private void CambiarlistAutorizando()
        {
            flagProcesandoCbtes = 1;
            Cursor.Current = Cursors.WaitCursor;
            Program.error = "";
            Program.errorcode = 0;
            if (Program.estado_proc_rece != 0 && Program.estado_proc_rece != 16)
            {
                // loopTo is fixed at the start; nothing inside the loop changes the list.
                for (int i = 0, loopTo = listpend.Items.Count; i < loopTo; i++)
                {
                    var x = listpend.Items[i].SubItems[0].Text;
                    lblEstado.Text = "Actualizando Transacción: " + x;
                    Refresh();
                    listpend.Items[i].Selected = true;
                    listpend.Select();
                    listpend.Items[i].EnsureVisible();
                    Refresh();
                    Sql.Exec("UPDATE Cbtes SET Id_Estado_Cbte = " + Program.estado_proc_rece + " WHERE Id_Trans = " + x);
                }
            }

            Cursor.Current = Cursors.Default;
            flagProcesandoCbtes = 0;
        }
        #endregion

        #region CambiarlistPendiente
        /// <summary>
        /// Moves every voucher in the in-process state back to 16, not only the listed ones, so the
        /// next load picks them up again. It is skipped for 0 or 16, as in CambiarlistAutorizando.
        /// It is called on close, from its button, and after a rejection when flag_Pausa is false.
        /// </summary>
        private void CambiarlistPendiente()
        {
            flagProcesandoCbtes = 1;
            Cursor.Current = Cursors.WaitCursor;
            int tmpEstado;
            tmpEstado = Program.estado_proc_rece;
            if (tmpEstado != 16 && tmpEstado != 0)
            {
                Sql.Exec("UPDATE Cbtes SET Id_Estado_Cbte = 16  WHERE Id_Estado_Cbte = " + tmpEstado);
            }

            Cursor.Current = Cursors.Default;
            flagProcesandoCbtes = 0;
        }
        #endregion

        #region BorrarListPend()
        /// <summary>
        /// Clear removes the columns too; the next Cargarlispend rebuilds them.
        /// </summary>
        private void BorrarListPend()
        {
            listpend.Clear();            
        }
        #endregion

        #region cargarIva
        /// <summary>
        /// Maps an IVA percentage to its rate Id by exact comparison: 10.5→4, 21→5, 27→6, 5→8,
        /// 2.5→9. Any other value, including 0, stays 3. The checks are separate ifs, but at most
        /// one can match a given value.
        /// </summary>
        private int cargarIva(double porc)
        {
            int i = 3;
            if (porc == 10.5)
            {
                i = 4;
            }
            if (porc == 21)
            {
                i = 5;
            }
            if (porc == 27)
            {
                i = 6;
            }
            if (porc == 5)
            {
                i = 8;
            }
            if (porc == 2.5)
            {
                i = 9;
            }
            return i;
        }
        #endregion

        #region Formatolistpend()
        /// <summary>
        /// Adds 34 headers matching subitems 0 to 33 in the Add order of Cargarlispend. It appends
        /// without clearing, so it should only run on an empty column set, as in Form1_Load or
        /// after BorrarListPend.
        /// </summary>
        private void Formatolistpend()
        {
            //definir el estilo de columnas de la lista de cuentas corrientes
            listpend.View = View.Details;
            listpend.GridLines = true;
            listpend.Columns.Add("Transacción", 100, HorizontalAlignment.Right);
            listpend.Columns.Add("Fecha", 100, HorizontalAlignment.Right);
            listpend.Columns.Add("Pto.Vta.", 100, HorizontalAlignment.Right);
            listpend.Columns.Add("N°", 100, HorizontalAlignment.Right);
            listpend.Columns.Add("Cod. Cliente", 100, HorizontalAlignment.Right);
            listpend.Columns.Add("Razón Social", 200, HorizontalAlignment.Left);
            listpend.Columns.Add("Estado", 50, HorizontalAlignment.Left);
            listpend.Columns.Add("Cod. Estado", 50, HorizontalAlignment.Center);
            listpend.Columns.Add("Tipo", 50, HorizontalAlignment.Left);
            listpend.Columns.Add("Importe", 100, HorizontalAlignment.Right);
            listpend.Columns.Add("Fac./Cred.", 100, HorizontalAlignment.Right);
            listpend.Columns.Add("Tipo Afip", 50, HorizontalAlignment.Center);
            listpend.Columns.Add("Numero", 50, HorizontalAlignment.Right);
            listpend.Columns.Add("Tipo Doc. Comprador", 50, HorizontalAlignment.Right);
            listpend.Columns.Add("Nro. Doc. Comprador", 50, HorizontalAlignment.Right);
            listpend.Columns.Add("Cotización", 50, HorizontalAlignment.Right);
            listpend.Columns.Add("Gravado 1", 50, HorizontalAlignment.Right);
            listpend.Columns.Add("Gravado 2", 50, HorizontalAlignment.Right);
            listpend.Columns.Add("Gravado 3", 50, HorizontalAlignment.Right);
            listpend.Columns.Add("Iva 1", 50, HorizontalAlignment.Right);
            listpend.Columns.Add("Iva 2", 50, HorizontalAlignment.Right);
            listpend.Columns.Add("Iva 3", 50, HorizontalAlignment.Right);
            listpend.Columns.Add("No Gravado", 50, HorizontalAlignment.Right);
            listpend.Columns.Add("Exento", 50, HorizontalAlignment.Right);
            listpend.Columns.Add("Percepciones", 50, HorizontalAlignment.Right);
            listpend.Columns.Add("Fecha Vencimiento", 50, HorizontalAlignment.Right);
            listpend.Columns.Add("Nro. Doc. Cliente", 50, HorizontalAlignment.Right);
            listpend.Columns.Add("Moneda", 50, HorizontalAlignment.Right);
            listpend.Columns.Add("% Iva 1", 50, HorizontalAlignment.Right);
            listpend.Columns.Add("% Iva 2", 50, HorizontalAlignment.Right);
            listpend.Columns.Add("% Iva 3", 50, HorizontalAlignment.Right);
            listpend.Columns.Add("Cond. Pago", 50, HorizontalAlignment.Right);
            listpend.Columns.Add("Imprimir", 50, HorizontalAlignment.Right);
            listpend.Columns.Add("Estado", 50, HorizontalAlignment.Left);
        }

        #endregion

        #region listpend_prompt_Click
        /// <summary>
        /// Clicking the pending-count label moves focus to the list.
        /// </summary>
        private void listpend_prompt_Click(object sender, EventArgs e)
        {
            listpend.Focus();
        }
        #endregion

        #region Pendientes_Click
        /// <summary>
        /// Manual reload. Like the timer, it also moves the loaded vouchers to the in-process
        /// state, but it does not send them.
        /// </summary>
        private void Pendientes_Click(object sender, EventArgs e)
        {
            Cargarlispend();
            MessageBox.Show("Los comprobantes en estado: 'Pendiente de Aproabación Fiscal' se cargó en la cola de aprobación");
        }
        #endregion

        #region CambiarAAutorizando_Click
        /// <summary>
        /// Manual call that moves the vouchers currently listed to the in-process state.
        /// </summary>
        private void CambiarAAutorizando_Click(object sender, EventArgs e)
        {
            CambiarlistAutorizando();
        }
        #endregion
        #region Numerar_Click
        /// <summary>
        /// Asks wsfev1 for the last authorized number for the selected row's branch (subitem 2) and
        /// type (subitem 11), and writes that number plus 1 into subitem 12. Success is
        /// Program.errorcode 0; an empty transaction, branch or type, any Errors entry or an
        /// exception gives 1. It requires a selected row.
        /// </summary>
        private void Numerar_Click(object sender, EventArgs e)
        {
            flagNumerando = 1;
            Cursor.Current = Cursors.WaitCursor;
            Program.error = "";
            Program.errorcode = 0;

            int i = listpend.SelectedItems[0].Index;
            int cbteNro = 0;
            string trans = "";
            string pto = "";
            string tipo = "";

            trans = listpend.Items[i].SubItems[0].Text;
            pto = listpend.Items[i].SubItems[2].Text;
            tipo = listpend.Items[i].SubItems[11].Text;
            if (trans == "" || pto == "" || tipo == "")
            {
                Program.errorcode = 1;
                Program.error = "Comprobante sin configurar.";
                Cursor.Current = Cursors.Default;
                flagNumerando = 0;
            }
            else
            {
                FEAuthRequest.Token = Program.token;
                FEAuthRequest.Sign = Program.sign;
                FEAuthRequest.Cuit = Program.cuit;

                FERecuperaLastCbteResponse tmpFERecuperaLastCbte = null;
                try
                {
                    tmpFERecuperaLastCbte = objWSFEV1.FECompUltimoAutorizado(FEAuthRequest, Convert.ToInt32(pto), Convert.ToInt32(tipo));
                    // The response is saved as -NRO.xml before its errors are checked. A null
                    // response fails here and ends in the catch with errorcode 1.
                    using (StreamWriter sw = new StreamWriter(Program.carpeta.Trim() + "\\" + listpend.Items[i].SubItems[0].Text.Trim() + "-" + DateTime.Now.ToString("yyMMdd-hhmmss") + "-NRO.xml"))
                        new XmlSerializer(tmpFERecuperaLastCbte.GetType()).Serialize(sw, tmpFERecuperaLastCbte);
                    if (tmpFERecuperaLastCbte.Errors is object)
                    {
                        // Every error entry sets the same values, so the message shown is always
                        // Errors[0].Msg.
                        for (int j = 0, loopTo = tmpFERecuperaLastCbte.Errors.Length - 1; j <= loopTo; j++)
                        {
                            Program.errorcode = 1;
                            Program.error = tmpFERecuperaLastCbte.Errors[0].Msg;
                            lblEstado.ForeColor = Color.Red;
                            lblEstado.Text = "ERROR: Al solicitar Últ Nro. de Cbte (FECompUltimoAutorizado)";
                            lblDetalleErrorTit.Visible = true;
                            lblDetalleError.Visible = true;
                            lblDetalleError.Text = Program.error;
                            Refresh();
                        }
                    }
                    if (tmpFERecuperaLastCbte is object && Program.errorcode == 0)
                    {
                        listpend.BeginUpdate();
                        // Example: a last authorized number of 1234 puts 1235 in subitem 12, which
                        // Aprobar_Click later sends as both CbteDesde and CbteHasta.
                        cbteNro = tmpFERecuperaLastCbte.CbteNro + 1;
                        listpend.Items[i].SubItems[12].Text = cbteNro.ToString();
                        listpend.EndUpdate();
                        Refresh();
                    }

                    // Events are only displayed: they leave Program.errorcode unchanged but
                    // overwrite Program.error.
                    if (tmpFERecuperaLastCbte.Events is object)
                    {
                        for (int j = 0, loopTo1 = tmpFERecuperaLastCbte.Events.Length - 1; j <= loopTo1; j++)
                        {
                            Program.error = tmpFERecuperaLastCbte.Events[0].Msg;
                            lblEstado.ForeColor = Color.Violet;
                            lblEstado.Text = "EVENTO: Al solicitar Últ. Nro. de Cbte (FECompUltimoAutorizado). Cód: " + Program.error;
                            Refresh();
                        }
                    }
                }
                catch (Exception ex)
                {
                    Program.errorcode = 1;
                    Program.error = ex.Message;
                    lblEstado.ForeColor = Color.Violet;
                    lblEstado.Text = "EXCEPCIÓN: Al solicitar Últ. Nro. de Cbte (FECompUltimoAutorizado). Cód: " + ex.Message;
                    Refresh();
                }

                // The cursor and numbering flag are reset here, and also for an unconfigured row
                // above, so later ticks are not blocked.
                Cursor.Current = Cursors.Default;
                flagNumerando = 0;
            }
        }
        #endregion
        #region Form_Closing
        /// <summary>
        /// Returns in-process vouchers to state 16 on every close, including the close from
        /// btnPedirNuevoTA, so the next run reloads them.
        /// </summary>
        private void Form1_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (cantCbtesAnulados > 0)
            {
                MessageBox.Show("AFIP han anulado: " + cantCbtesAnulados.ToString() + " comprobante/s. REVISE en el Administrador de Facturas los comprobantes anulados");
            }
            CambiarlistPendiente();
        }
        #endregion

        #region CambiarAPendiente_Click
        private void CambiarAPendiente_Click(object sender, EventArgs e)
        {
            // Same reset as on closing, started by hand.
            CambiarlistPendiente();
            MessageBox.Show("Los comprobantes en 'Proceso de Aprobación Fiscal' han cambiado a estado: 'Pendiente de Aproabación Fiscal'");
        }
        #endregion

        #region PendBorrrar_Click
        /// <summary>
        /// Clears the list and its headers only; the database is untouched, and the next tick
        /// reloads it.
        /// </summary>
        private void PendBorrrar_Click(object sender, EventArgs e)
        {
            BorrarListPend();
        }
        #endregion

        #region btnPausa_Click
        private void btnPausa_Click(object sender, EventArgs e)
        {
            pausar_proceso();
        }
        #endregion
        #region pausar_proceso
        /// <summary>
        /// Toggles the timer: a running timer is stopped and the button shows "CONTINUAR", while a
        /// stopped one is started and shows "PAUSA". Aprobar_Click calls it twice around
        /// CambiarlistPendiente to restore the earlier state.
        /// </summary>
        private void pausar_proceso()
        {
            if (timerAplicacion.Enabled == true)
            {
                timerAplicacion.Stop();
                btnPausa.Text = "CONTINUAR";
            }
            else
            {
                timerAplicacion.Start();
                btnPausa.Text = "PAUSA";
            }
        }
        #endregion

        #region btnPedirNuevoTA_Click
        /// <summary>
        /// Overwrites the stored ticket generation and expiry parameters (RECE_GEN_D/T,
        /// RECE_EXP_D/T) with fixed early values and closes. In this form the ticket is checked
        /// only in Form1_Load, so the user must reopen the application for the change to take
        /// effect.
        /// </summary>
        private void btnPedirNuevoTA_Click(object sender, EventArgs e)
        {
            Sql.Exec("UPDATE xParametros SET Valor_Date='20150101' WHERE IdParametro IN ('RECE_GEN_D', 'RECE_EXP_D')");
            Sql.Exec("UPDATE xParametros SET Valor_Time='2015-01-01T01:00:00' WHERE IdParametro IN ('RECE_GEN_T')");
            Sql.Exec("UPDATE xParametros SET Valor_Time='2015-01-01T02:00:00' WHERE IdParametro IN ('RECE_EXP_T')");

            MessageBox.Show("Vuelva a abrir la aplicación");
            Close();
        }

        #endregion

        private void btnCerrar_Click(object sender, EventArgs e)
        {
            Close();
        }

        #region Ver Cbtes. Anulados
        /// <summary>
        /// Opens frmCbtes with 3, the state the annul path in Aprobar_Click writes.
        /// </summary>
        private void btnVerCbtesAnulados_Click(object sender, EventArgs e)
        {
            frmCbtes Form = new frmCbtes(3);
            Form.ShowDialog();
        }
        #endregion

        #region Ver Cbtes. Aprobados
        /// <summary>
        /// Opens frmCbtes with 1, the approved state Aprobar_Click writes when the payment
        /// condition is not "1".
        /// </summary>
        private void btnVerCbtesAprobados_Click(object sender, EventArgs e)
        {
            frmCbtes Form = new frmCbtes(1);
            Form.ShowDialog();
        }
        #endregion


    }
}
