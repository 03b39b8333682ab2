namespace RenraVex
{
    partial class Form1
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Form1));
            this.lblEstado = new System.Windows.Forms.Label();
            this.lblFechaExpiracionTicket = new System.Windows.Forms.Label();
            this.tabFacturacion = new System.Windows.Forms.TabControl();
            this.tabPagAprobacion = new System.Windows.Forms.TabPage();
            this.lblCantCbtesPendAprobTit = new System.Windows.Forms.Label();
            this.lblFechaExpiracionTicketTit = new System.Windows.Forms.Label();
            this.lblDetalleError = new System.Windows.Forms.Label();
            this.lblDetalleErrorTit = new System.Windows.Forms.Label();
            this.lblCantCbtesPendAprob = new System.Windows.Forms.Label();
            this.listpend = new System.Windows.Forms.ListView();
            this.tabPagOpciones = new System.Windows.Forms.TabPage();
            this.btnPedirNuevoTA = new System.Windows.Forms.Button();
            this.PendBorrrar = new System.Windows.Forms.Button();
            this.CambiarAPendiente = new System.Windows.Forms.Button();
            this.CambiarAAutorizando = new System.Windows.Forms.Button();
            this.Pendientes = new System.Windows.Forms.Button();
            this.Comenzar = new System.Windows.Forms.Button();
            this.Transaccion = new System.Windows.Forms.Button();
            this.Aprobar = new System.Windows.Forms.Button();
            this.Numerar = new System.Windows.Forms.Button();
            this.btnPausa = new System.Windows.Forms.Button();
            this.lblCantAprobadosTit = new System.Windows.Forms.Label();
            this.lblCantAnuladosTit = new System.Windows.Forms.Label();
            this.lblCantAprobados = new System.Windows.Forms.Label();
            this.lblCantAnulados = new System.Windows.Forms.Label();
            this.btnVerCbtesAnulados = new System.Windows.Forms.Button();
            this.btnVerCbtesAprobados = new System.Windows.Forms.Button();
            this.btnCerrar = new System.Windows.Forms.Button();
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            this.tabFacturacion.SuspendLayout();
            this.tabPagAprobacion.SuspendLayout();
            this.tabPagOpciones.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            this.SuspendLayout();
            // 
            // lblEstado
            // 
            this.lblEstado.AutoSize = true;
            this.lblEstado.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblEstado.Location = new System.Drawing.Point(9, 8);
            this.lblEstado.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.lblEstado.Name = "lblEstado";
            this.lblEstado.Size = new System.Drawing.Size(63, 17);
            this.lblEstado.TabIndex = 1;
            this.lblEstado.Text = "Estado:";
            // 
            // lblFechaExpiracionTicket
            // 
            this.lblFechaExpiracionTicket.AutoSize = true;
            this.lblFechaExpiracionTicket.Location = new System.Drawing.Point(175, 52);
            this.lblFechaExpiracionTicket.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.lblFechaExpiracionTicket.Name = "lblFechaExpiracionTicket";
            this.lblFechaExpiracionTicket.Size = new System.Drawing.Size(0, 13);
            this.lblFechaExpiracionTicket.TabIndex = 5;
            // 
            // tabFacturacion
            // 
            this.tabFacturacion.Controls.Add(this.tabPagAprobacion);
            this.tabFacturacion.Controls.Add(this.tabPagOpciones);
            this.tabFacturacion.Location = new System.Drawing.Point(0, 56);
            this.tabFacturacion.Margin = new System.Windows.Forms.Padding(6);
            this.tabFacturacion.Name = "tabFacturacion";
            this.tabFacturacion.Padding = new System.Drawing.Point(6, 6);
            this.tabFacturacion.SelectedIndex = 0;
            this.tabFacturacion.Size = new System.Drawing.Size(848, 422);
            this.tabFacturacion.SizeMode = System.Windows.Forms.TabSizeMode.FillToRight;
            this.tabFacturacion.TabIndex = 0;
            // 
            // tabPagAprobacion
            // 
            this.tabPagAprobacion.Controls.Add(this.lblCantCbtesPendAprobTit);
            this.tabPagAprobacion.Controls.Add(this.lblFechaExpiracionTicketTit);
            this.tabPagAprobacion.Controls.Add(this.lblDetalleError);
            this.tabPagAprobacion.Controls.Add(this.lblDetalleErrorTit);
            this.tabPagAprobacion.Controls.Add(this.lblCantCbtesPendAprob);
            this.tabPagAprobacion.Controls.Add(this.listpend);
            this.tabPagAprobacion.Controls.Add(this.lblEstado);
            this.tabPagAprobacion.Controls.Add(this.lblFechaExpiracionTicket);
            this.tabPagAprobacion.Location = new System.Drawing.Point(4, 28);
            this.tabPagAprobacion.Margin = new System.Windows.Forms.Padding(2);
            this.tabPagAprobacion.Name = "tabPagAprobacion";
            this.tabPagAprobacion.Padding = new System.Windows.Forms.Padding(2);
            this.tabPagAprobacion.Size = new System.Drawing.Size(840, 390);
            this.tabPagAprobacion.TabIndex = 0;
            this.tabPagAprobacion.Text = "Estado";
            this.tabPagAprobacion.UseVisualStyleBackColor = true;
            // 
            // lblCantCbtesPendAprobTit
            // 
            this.lblCantCbtesPendAprobTit.AutoSize = true;
            this.lblCantCbtesPendAprobTit.Location = new System.Drawing.Point(12, 73);
            this.lblCantCbtesPendAprobTit.Name = "lblCantCbtesPendAprobTit";
            this.lblCantCbtesPendAprobTit.Size = new System.Drawing.Size(193, 13);
            this.lblCantCbtesPendAprobTit.TabIndex = 6;
            this.lblCantCbtesPendAprobTit.Text = "Cant. Cbtes Pendientes de Aprobación:";
            // 
            // lblFechaExpiracionTicketTit
            // 
            this.lblFechaExpiracionTicketTit.AutoSize = true;
            this.lblFechaExpiracionTicketTit.Location = new System.Drawing.Point(9, 52);
            this.lblFechaExpiracionTicketTit.Name = "lblFechaExpiracionTicketTit";
            this.lblFechaExpiracionTicketTit.Size = new System.Drawing.Size(162, 13);
            this.lblFechaExpiracionTicketTit.TabIndex = 4;
            this.lblFechaExpiracionTicketTit.Text = "Ticket Acceso de AFIP expira el:";
            // 
            // lblDetalleError
            // 
            this.lblDetalleError.AutoSize = true;
            this.lblDetalleError.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblDetalleError.ForeColor = System.Drawing.Color.Red;
            this.lblDetalleError.Location = new System.Drawing.Point(115, 32);
            this.lblDetalleError.Name = "lblDetalleError";
            this.lblDetalleError.Size = new System.Drawing.Size(0, 15);
            this.lblDetalleError.TabIndex = 3;
            // 
            // lblDetalleErrorTit
            // 
            this.lblDetalleErrorTit.AutoSize = true;
            this.lblDetalleErrorTit.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblDetalleErrorTit.Location = new System.Drawing.Point(9, 32);
            this.lblDetalleErrorTit.Name = "lblDetalleErrorTit";
            this.lblDetalleErrorTit.Size = new System.Drawing.Size(100, 15);
            this.lblDetalleErrorTit.TabIndex = 2;
            this.lblDetalleErrorTit.Text = "Detalle Últ. Error:";
            // 
            // lblCantCbtesPendAprob
            // 
            this.lblCantCbtesPendAprob.AutoSize = true;
            this.lblCantCbtesPendAprob.Location = new System.Drawing.Point(211, 73);
            this.lblCantCbtesPendAprob.Name = "lblCantCbtesPendAprob";
            this.lblCantCbtesPendAprob.Size = new System.Drawing.Size(13, 13);
            this.lblCantCbtesPendAprob.TabIndex = 7;
            this.lblCantCbtesPendAprob.Text = "0";
            this.lblCantCbtesPendAprob.Click += new System.EventHandler(this.listpend_prompt_Click);
            // 
            // listpend
            // 
            this.listpend.AllowColumnReorder = true;
            this.listpend.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.listpend.FullRowSelect = true;
            this.listpend.HideSelection = false;
            this.listpend.Location = new System.Drawing.Point(9, 95);
            this.listpend.MultiSelect = false;
            this.listpend.Name = "listpend";
            this.listpend.Size = new System.Drawing.Size(826, 285);
            this.listpend.TabIndex = 8;
            this.listpend.UseCompatibleStateImageBehavior = false;
            this.listpend.View = System.Windows.Forms.View.List;
            // 
            // tabPagOpciones
            // 
            this.tabPagOpciones.Controls.Add(this.btnPedirNuevoTA);
            this.tabPagOpciones.Controls.Add(this.PendBorrrar);
            this.tabPagOpciones.Controls.Add(this.CambiarAPendiente);
            this.tabPagOpciones.Controls.Add(this.CambiarAAutorizando);
            this.tabPagOpciones.Controls.Add(this.Pendientes);
            this.tabPagOpciones.Controls.Add(this.Comenzar);
            this.tabPagOpciones.Controls.Add(this.Transaccion);
            this.tabPagOpciones.Controls.Add(this.Aprobar);
            this.tabPagOpciones.Controls.Add(this.Numerar);
            this.tabPagOpciones.Location = new System.Drawing.Point(4, 28);
            this.tabPagOpciones.Margin = new System.Windows.Forms.Padding(2);
            this.tabPagOpciones.Name = "tabPagOpciones";
            this.tabPagOpciones.Padding = new System.Windows.Forms.Padding(2);
            this.tabPagOpciones.Size = new System.Drawing.Size(840, 390);
            this.tabPagOpciones.TabIndex = 1;
            this.tabPagOpciones.Text = "Opciones";
            this.tabPagOpciones.UseVisualStyleBackColor = true;
            // 
            // btnPedirNuevoTA
            // 
            this.btnPedirNuevoTA.Location = new System.Drawing.Point(398, 37);
            this.btnPedirNuevoTA.Name = "btnPedirNuevoTA";
            this.btnPedirNuevoTA.Size = new System.Drawing.Size(181, 52);
            this.btnPedirNuevoTA.TabIndex = 16;
            this.btnPedirNuevoTA.Text = "Solicitar Nuevo Ticket Acceso ";
            this.btnPedirNuevoTA.UseVisualStyleBackColor = true;
            this.btnPedirNuevoTA.Click += new System.EventHandler(this.btnPedirNuevoTA_Click);
            // 
            // PendBorrrar
            // 
            this.PendBorrrar.Location = new System.Drawing.Point(24, 210);
            this.PendBorrrar.Margin = new System.Windows.Forms.Padding(2);
            this.PendBorrrar.Name = "PendBorrrar";
            this.PendBorrrar.Size = new System.Drawing.Size(181, 52);
            this.PendBorrrar.TabIndex = 12;
            this.PendBorrrar.Text = "Borrar lista Comprobantes: \"Pendiente de Aprobación Fiscal\"";
            this.PendBorrrar.UseVisualStyleBackColor = true;
            this.PendBorrrar.Click += new System.EventHandler(this.PendBorrrar_Click);
            // 
            // CambiarAPendiente
            // 
            this.CambiarAPendiente.Location = new System.Drawing.Point(24, 37);
            this.CambiarAPendiente.Name = "CambiarAPendiente";
            this.CambiarAPendiente.Size = new System.Drawing.Size(181, 52);
            this.CambiarAPendiente.TabIndex = 9;
            this.CambiarAPendiente.Text = "Cambiar Cbtes a Estado: \"Pendiente de Aprobación Fiscal\"";
            this.CambiarAPendiente.UseVisualStyleBackColor = true;
            this.CambiarAPendiente.Click += new System.EventHandler(this.CambiarAPendiente_Click);
            // 
            // CambiarAAutorizando
            // 
            this.CambiarAAutorizando.Location = new System.Drawing.Point(24, 267);
            this.CambiarAAutorizando.Name = "CambiarAAutorizando";
            this.CambiarAAutorizando.Size = new System.Drawing.Size(181, 52);
            this.CambiarAAutorizando.TabIndex = 13;
            this.CambiarAAutorizando.Text = "Cambiar Cbtes. a Estado: \"En Proceso de Autorización\"";
            this.CambiarAAutorizando.UseVisualStyleBackColor = true;
            this.CambiarAAutorizando.Click += new System.EventHandler(this.CambiarAAutorizando_Click);
            // 
            // Pendientes
            // 
            this.Pendientes.Location = new System.Drawing.Point(24, 95);
            this.Pendientes.Name = "Pendientes";
            this.Pendientes.Size = new System.Drawing.Size(181, 52);
            this.Pendientes.TabIndex = 10;
            this.Pendientes.Text = "Cargar Comprobantes en Estado: \"Pendiente de Aprobación Fiscal\"";
            this.Pendientes.UseVisualStyleBackColor = true;
            this.Pendientes.Click += new System.EventHandler(this.Pendientes_Click);
            // 
            // Comenzar
            // 
            this.Comenzar.Location = new System.Drawing.Point(24, 153);
            this.Comenzar.Name = "Comenzar";
            this.Comenzar.Size = new System.Drawing.Size(181, 52);
            this.Comenzar.TabIndex = 11;
            this.Comenzar.Text = "Procesar Cbtes en Estado: \"Pendiente de Aprobación Fiscal\"";
            this.Comenzar.UseVisualStyleBackColor = true;
            this.Comenzar.Click += new System.EventHandler(this.Comenzar_Click);
            // 
            // Transaccion
            // 
            this.Transaccion.Location = new System.Drawing.Point(398, 95);
            this.Transaccion.Name = "Transaccion";
            this.Transaccion.Size = new System.Drawing.Size(181, 52);
            this.Transaccion.TabIndex = 17;
            this.Transaccion.Text = "Solicitar Último N° de Transacción";
            this.Transaccion.UseVisualStyleBackColor = true;
            this.Transaccion.Visible = false;
            // 
            // Aprobar
            // 
            this.Aprobar.Location = new System.Drawing.Point(211, 37);
            this.Aprobar.Name = "Aprobar";
            this.Aprobar.Size = new System.Drawing.Size(181, 52);
            this.Aprobar.TabIndex = 15;
            this.Aprobar.Text = "Aprobar Comprobante Seleccionado";
            this.Aprobar.UseVisualStyleBackColor = true;
            this.Aprobar.Click += new System.EventHandler(this.Aprobar_Click);
            // 
            // Numerar
            // 
            this.Numerar.Location = new System.Drawing.Point(211, 94);
            this.Numerar.Margin = new System.Windows.Forms.Padding(2);
            this.Numerar.Name = "Numerar";
            this.Numerar.Size = new System.Drawing.Size(181, 52);
            this.Numerar.TabIndex = 14;
            this.Numerar.Text = "Numerar Comprobante Seleccionado";
            this.Numerar.UseVisualStyleBackColor = true;
            this.Numerar.Click += new System.EventHandler(this.Numerar_Click);
            // 
            // btnPausa
            // 
            this.btnPausa.Anchor = System.Windows.Forms.AnchorStyles.None;
            this.btnPausa.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnPausa.Location = new System.Drawing.Point(642, 512);
            this.btnPausa.Margin = new System.Windows.Forms.Padding(6);
            this.btnPausa.Name = "btnPausa";
            this.btnPausa.Padding = new System.Windows.Forms.Padding(6);
            this.btnPausa.Size = new System.Drawing.Size(95, 35);
            this.btnPausa.TabIndex = 5;
            this.btnPausa.Text = "&Pausar";
            this.btnPausa.UseVisualStyleBackColor = true;
            this.btnPausa.Click += new System.EventHandler(this.btnPausa_Click);
            // 
            // lblCantAprobadosTit
            // 
            this.lblCantAprobadosTit.AutoSize = true;
            this.lblCantAprobadosTit.Font = new System.Drawing.Font("Microsoft Sans Serif", 17F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblCantAprobadosTit.Location = new System.Drawing.Point(14, 484);
            this.lblCantAprobadosTit.Name = "lblCantAprobadosTit";
            this.lblCantAprobadosTit.Size = new System.Drawing.Size(214, 29);
            this.lblCantAprobadosTit.TabIndex = 1;
            this.lblCantAprobadosTit.Text = "Cant. Aprobados:";
            // 
            // lblCantAnuladosTit
            // 
            this.lblCantAnuladosTit.AutoSize = true;
            this.lblCantAnuladosTit.Font = new System.Drawing.Font("Microsoft Sans Serif", 17F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblCantAnuladosTit.Location = new System.Drawing.Point(316, 484);
            this.lblCantAnuladosTit.Name = "lblCantAnuladosTit";
            this.lblCantAnuladosTit.Size = new System.Drawing.Size(195, 29);
            this.lblCantAnuladosTit.TabIndex = 3;
            this.lblCantAnuladosTit.Text = "Cant. Anulados:";
            // 
            // lblCantAprobados
            // 
            this.lblCantAprobados.AutoSize = true;
            this.lblCantAprobados.Font = new System.Drawing.Font("Microsoft Sans Serif", 17F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblCantAprobados.ForeColor = System.Drawing.Color.LimeGreen;
            this.lblCantAprobados.Location = new System.Drawing.Point(254, 484);
            this.lblCantAprobados.Name = "lblCantAprobados";
            this.lblCantAprobados.Size = new System.Drawing.Size(27, 29);
            this.lblCantAprobados.TabIndex = 2;
            this.lblCantAprobados.Text = "0";
            // 
            // lblCantAnulados
            // 
            this.lblCantAnulados.AutoSize = true;
            this.lblCantAnulados.Font = new System.Drawing.Font("Microsoft Sans Serif", 17F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblCantAnulados.ForeColor = System.Drawing.Color.Red;
            this.lblCantAnulados.Location = new System.Drawing.Point(532, 484);
            this.lblCantAnulados.Name = "lblCantAnulados";
            this.lblCantAnulados.Size = new System.Drawing.Size(27, 29);
            this.lblCantAnulados.TabIndex = 4;
            this.lblCantAnulados.Text = "0";
            // 
            // btnVerCbtesAnulados
            // 
            this.btnVerCbtesAnulados.Location = new System.Drawing.Point(379, 512);
            this.btnVerCbtesAnulados.Name = "btnVerCbtesAnulados";
            this.btnVerCbtesAnulados.Size = new System.Drawing.Size(85, 35);
            this.btnVerCbtesAnulados.TabIndex = 7;
            this.btnVerCbtesAnulados.Text = "Ver Cbtes. Anulados";
            this.btnVerCbtesAnulados.UseVisualStyleBackColor = true;
            this.btnVerCbtesAnulados.Click += new System.EventHandler(this.btnVerCbtesAnulados_Click);
            // 
            // btnVerCbtesAprobados
            // 
            this.btnVerCbtesAprobados.Location = new System.Drawing.Point(94, 516);
            this.btnVerCbtesAprobados.Name = "btnVerCbtesAprobados";
            this.btnVerCbtesAprobados.Size = new System.Drawing.Size(85, 35);
            this.btnVerCbtesAprobados.TabIndex = 8;
            this.btnVerCbtesAprobados.Text = "Ver Cbtes. Aprobados";
            this.btnVerCbtesAprobados.UseVisualStyleBackColor = true;
            this.btnVerCbtesAprobados.Click += new System.EventHandler(this.btnVerCbtesAprobados_Click);
            // 
            // btnCerrar
            // 
            this.btnCerrar.Anchor = System.Windows.Forms.AnchorStyles.None;
            this.btnCerrar.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnCerrar.Image = global::RenraVex.Properties.Resources.icono_cancelar;
            this.btnCerrar.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.btnCerrar.Location = new System.Drawing.Point(749, 512);
            this.btnCerrar.Margin = new System.Windows.Forms.Padding(6);
            this.btnCerrar.Name = "btnCerrar";
            this.btnCerrar.Padding = new System.Windows.Forms.Padding(6);
            this.btnCerrar.Size = new System.Drawing.Size(95, 35);
            this.btnCerrar.TabIndex = 6;
            this.btnCerrar.Text = "        &Cerrar";
            this.btnCerrar.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.btnCerrar.UseVisualStyleBackColor = true;
            this.btnCerrar.Click += new System.EventHandler(this.btnCerrar_Click);
            // 
            // pictureBox1
            // 
            this.pictureBox1.Dock = System.Windows.Forms.DockStyle.Top;
            this.pictureBox1.Image = global::RenraVex.Properties.Resources.talvivex_fondo_piedra1;
            this.pictureBox1.Location = new System.Drawing.Point(0, 0);
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.Size = new System.Drawing.Size(848, 50);
            this.pictureBox1.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
            this.pictureBox1.TabIndex = 5;
            this.pictureBox1.TabStop = false;
            // 
            // Form1
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(848, 556);
            this.Controls.Add(this.btnVerCbtesAprobados);
            this.Controls.Add(this.btnVerCbtesAnulados);
            this.Controls.Add(this.lblCantAnulados);
            this.Controls.Add(this.lblCantAprobados);
            this.Controls.Add(this.lblCantAnuladosTit);
            this.Controls.Add(this.lblCantAprobadosTit);
            this.Controls.Add(this.btnCerrar);
            this.Controls.Add(this.pictureBox1);
            this.Controls.Add(this.btnPausa);
            this.Controls.Add(this.tabFacturacion);
            this.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Margin = new System.Windows.Forms.Padding(2);
            this.Name = "Form1";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "TalviVex - APROBADOR FISCAL - Version:";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.Form1_FormClosing);
            this.Load += new System.EventHandler(this.Form1_Load);
            this.tabFacturacion.ResumeLayout(false);
            this.tabPagAprobacion.ResumeLayout(false);
            this.tabPagAprobacion.PerformLayout();
            this.tabPagOpciones.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Label lblEstado;
        private System.Windows.Forms.Label lblFechaExpiracionTicket;
        private System.Windows.Forms.TabControl tabFacturacion;
        private System.Windows.Forms.TabPage tabPagAprobacion;
        private System.Windows.Forms.TabPage tabPagOpciones;
        private System.Windows.Forms.Button Numerar;
        private System.Windows.Forms.ListView listpend;
        private System.Windows.Forms.Button Comenzar;
        private System.Windows.Forms.Button Transaccion;
        private System.Windows.Forms.Button Aprobar;
        private System.Windows.Forms.Label lblCantCbtesPendAprob;
        private System.Windows.Forms.Button Pendientes;
        private System.Windows.Forms.Button btnPausa;
        private System.Windows.Forms.Button CambiarAPendiente;
        private System.Windows.Forms.Button CambiarAAutorizando;
        private System.Windows.Forms.PictureBox pictureBox1;
        private System.Windows.Forms.Button PendBorrrar;
        private System.Windows.Forms.Button btnPedirNuevoTA;
        private System.Windows.Forms.Button btnCerrar;
        private System.Windows.Forms.Label lblCantAprobadosTit;
        private System.Windows.Forms.Label lblCantAnuladosTit;
        private System.Windows.Forms.Label lblCantAprobados;
        private System.Windows.Forms.Label lblCantAnulados;
        private System.Windows.Forms.Label lblDetalleError;
        private System.Windows.Forms.Label lblDetalleErrorTit;
        private System.Windows.Forms.Label lblFechaExpiracionTicketTit;
        private System.Windows.Forms.Label lblCantCbtesPendAprobTit;
        private System.Windows.Forms.Button btnVerCbtesAnulados;
        private System.Windows.Forms.Button btnVerCbtesAprobados;
    }
}
