namespace FentaTro
{
    partial class frmProcesarRemitos
    {
        /// <summary>
        /// Variable del diseñador necesaria.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Limpiar los recursos que se estén usando.
        /// </summary>
        /// <param name="disposing">true si los recursos administrados se deben desechar; false en caso contrario.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Código generado por el Diseñador de Windows Forms

        /// <summary>
        /// Método necesario para admitir el Diseñador. No se puede modificar
        /// el contenido de este método con el editor de código.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmProcesarRemitos));
            this.btnCerrar = new System.Windows.Forms.Button();
            this.dgvRemitosPendienteAprobacion = new System.Windows.Forms.DataGridView();
            this.lblCantRemitosPendientesAprobTag = new System.Windows.Forms.Label();
            this.tlpEstadisticas = new System.Windows.Forms.TableLayoutPanel();
            this.lblTipoValidacion = new System.Windows.Forms.Label();
            this.lblCantRemitosRechazados = new System.Windows.Forms.Label();
            this.lblCantRemitosAprobados = new System.Windows.Forms.Label();
            this.lblCantRemitosPendientesAprob = new System.Windows.Forms.Label();
            this.lblTicketAccesoWS = new System.Windows.Forms.Label();
            this.lblCantRemitosRechazadosTag = new System.Windows.Forms.Label();
            this.lblCantRemitosAprobadosTag = new System.Windows.Forms.Label();
            this.lblTicketAccesoWSTag = new System.Windows.Forms.Label();
            this.lblTipoValidacionTag = new System.Windows.Forms.Label();
            this.timerCargarRemitosPendientesAprob = new System.Windows.Forms.Timer(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.dgvRemitosPendienteAprobacion)).BeginInit();
            this.tlpEstadisticas.SuspendLayout();
            this.SuspendLayout();
            // 
            // btnCerrar
            // 
            this.btnCerrar.Location = new System.Drawing.Point(752, 414);
            this.btnCerrar.Name = "btnCerrar";
            this.btnCerrar.Size = new System.Drawing.Size(120, 41);
            this.btnCerrar.TabIndex = 0;
            this.btnCerrar.Text = "Cerrar";
            this.btnCerrar.UseVisualStyleBackColor = true;
            this.btnCerrar.Click += new System.EventHandler(this.btnCerrar_Click);
            // 
            // dgvRemitosPendienteAprobacion
            // 
            this.dgvRemitosPendienteAprobacion.AllowUserToAddRows = false;
            this.dgvRemitosPendienteAprobacion.AllowUserToDeleteRows = false;
            this.dgvRemitosPendienteAprobacion.AllowUserToResizeRows = false;
            this.dgvRemitosPendienteAprobacion.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dgvRemitosPendienteAprobacion.Location = new System.Drawing.Point(12, 118);
            this.dgvRemitosPendienteAprobacion.MultiSelect = false;
            this.dgvRemitosPendienteAprobacion.Name = "dgvRemitosPendienteAprobacion";
            this.dgvRemitosPendienteAprobacion.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.dgvRemitosPendienteAprobacion.Size = new System.Drawing.Size(860, 290);
            this.dgvRemitosPendienteAprobacion.TabIndex = 1;
            // 
            // lblCantRemitosPendientesAprobTag
            // 
            this.lblCantRemitosPendientesAprobTag.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.lblCantRemitosPendientesAprobTag.AutoSize = true;
            this.lblCantRemitosPendientesAprobTag.Location = new System.Drawing.Point(3, 43);
            this.lblCantRemitosPendientesAprobTag.Name = "lblCantRemitosPendientesAprobTag";
            this.lblCantRemitosPendientesAprobTag.Size = new System.Drawing.Size(204, 13);
            this.lblCantRemitosPendientesAprobTag.TabIndex = 2;
            this.lblCantRemitosPendientesAprobTag.Text = "Cant. Remitos Pendientes de Aprobación:";
            // 
            // tlpEstadisticas
            // 
            this.tlpEstadisticas.ColumnCount = 2;
            this.tlpEstadisticas.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.tlpEstadisticas.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.tlpEstadisticas.Controls.Add(this.lblTipoValidacion, 1, 0);
            this.tlpEstadisticas.Controls.Add(this.lblCantRemitosRechazados, 1, 4);
            this.tlpEstadisticas.Controls.Add(this.lblCantRemitosAprobados, 1, 3);
            this.tlpEstadisticas.Controls.Add(this.lblCantRemitosPendientesAprob, 1, 2);
            this.tlpEstadisticas.Controls.Add(this.lblTicketAccesoWS, 1, 1);
            this.tlpEstadisticas.Controls.Add(this.lblCantRemitosRechazadosTag, 0, 4);
            this.tlpEstadisticas.Controls.Add(this.lblCantRemitosAprobadosTag, 0, 3);
            this.tlpEstadisticas.Controls.Add(this.lblCantRemitosPendientesAprobTag, 0, 2);
            this.tlpEstadisticas.Controls.Add(this.lblTicketAccesoWSTag, 0, 1);
            this.tlpEstadisticas.Controls.Add(this.lblTipoValidacionTag, 0, 0);
            this.tlpEstadisticas.Location = new System.Drawing.Point(12, 12);
            this.tlpEstadisticas.Name = "tlpEstadisticas";
            this.tlpEstadisticas.RowCount = 5;
            this.tlpEstadisticas.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 20F));
            this.tlpEstadisticas.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 20F));
            this.tlpEstadisticas.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 20F));
            this.tlpEstadisticas.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 20F));
            this.tlpEstadisticas.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 20F));
            this.tlpEstadisticas.Size = new System.Drawing.Size(860, 100);
            this.tlpEstadisticas.TabIndex = 3;
            // 
            // lblTipoValidacion
            // 
            this.lblTipoValidacion.Anchor = System.Windows.Forms.AnchorStyles.Right;
            this.lblTipoValidacion.AutoSize = true;
            this.lblTipoValidacion.Location = new System.Drawing.Point(857, 3);
            this.lblTipoValidacion.Name = "lblTipoValidacion";
            this.lblTipoValidacion.Size = new System.Drawing.Size(0, 13);
            this.lblTipoValidacion.TabIndex = 12;
            // 
            // lblCantRemitosRechazados
            // 
            this.lblCantRemitosRechazados.Anchor = System.Windows.Forms.AnchorStyles.Right;
            this.lblCantRemitosRechazados.AutoSize = true;
            this.lblCantRemitosRechazados.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblCantRemitosRechazados.ForeColor = System.Drawing.Color.Red;
            this.lblCantRemitosRechazados.Location = new System.Drawing.Point(843, 83);
            this.lblCantRemitosRechazados.Name = "lblCantRemitosRechazados";
            this.lblCantRemitosRechazados.Size = new System.Drawing.Size(14, 13);
            this.lblCantRemitosRechazados.TabIndex = 10;
            this.lblCantRemitosRechazados.Text = "0";
            this.lblCantRemitosRechazados.Click += new System.EventHandler(this.lblCantRemitosRechazados_Click);
            // 
            // lblCantRemitosAprobados
            // 
            this.lblCantRemitosAprobados.Anchor = System.Windows.Forms.AnchorStyles.Right;
            this.lblCantRemitosAprobados.AutoSize = true;
            this.lblCantRemitosAprobados.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblCantRemitosAprobados.ForeColor = System.Drawing.Color.LimeGreen;
            this.lblCantRemitosAprobados.Location = new System.Drawing.Point(843, 63);
            this.lblCantRemitosAprobados.Name = "lblCantRemitosAprobados";
            this.lblCantRemitosAprobados.Size = new System.Drawing.Size(14, 13);
            this.lblCantRemitosAprobados.TabIndex = 5;
            this.lblCantRemitosAprobados.Text = "0";
            this.lblCantRemitosAprobados.Click += new System.EventHandler(this.lblCantRemitosAprobados_Click);
            // 
            // lblCantRemitosPendientesAprob
            // 
            this.lblCantRemitosPendientesAprob.Anchor = System.Windows.Forms.AnchorStyles.Right;
            this.lblCantRemitosPendientesAprob.AutoSize = true;
            this.lblCantRemitosPendientesAprob.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblCantRemitosPendientesAprob.Location = new System.Drawing.Point(843, 43);
            this.lblCantRemitosPendientesAprob.Name = "lblCantRemitosPendientesAprob";
            this.lblCantRemitosPendientesAprob.Size = new System.Drawing.Size(14, 13);
            this.lblCantRemitosPendientesAprob.TabIndex = 3;
            this.lblCantRemitosPendientesAprob.Text = "0";
            // 
            // lblTicketAccesoWS
            // 
            this.lblTicketAccesoWS.Anchor = System.Windows.Forms.AnchorStyles.Right;
            this.lblTicketAccesoWS.AutoSize = true;
            this.lblTicketAccesoWS.Location = new System.Drawing.Point(834, 23);
            this.lblTicketAccesoWS.Name = "lblTicketAccesoWS";
            this.lblTicketAccesoWS.Size = new System.Drawing.Size(23, 13);
            this.lblTicketAccesoWS.TabIndex = 8;
            this.lblTicketAccesoWS.Text = "NO";
            this.lblTicketAccesoWS.Visible = false;
            // 
            // lblCantRemitosRechazadosTag
            // 
            this.lblCantRemitosRechazadosTag.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.lblCantRemitosRechazadosTag.AutoSize = true;
            this.lblCantRemitosRechazadosTag.Location = new System.Drawing.Point(3, 83);
            this.lblCantRemitosRechazadosTag.Name = "lblCantRemitosRechazadosTag";
            this.lblCantRemitosRechazadosTag.Size = new System.Drawing.Size(139, 13);
            this.lblCantRemitosRechazadosTag.TabIndex = 9;
            this.lblCantRemitosRechazadosTag.Text = "Cant. Remitos Rechazados:";
            // 
            // lblCantRemitosAprobadosTag
            // 
            this.lblCantRemitosAprobadosTag.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.lblCantRemitosAprobadosTag.AutoSize = true;
            this.lblCantRemitosAprobadosTag.Location = new System.Drawing.Point(3, 63);
            this.lblCantRemitosAprobadosTag.Name = "lblCantRemitosAprobadosTag";
            this.lblCantRemitosAprobadosTag.Size = new System.Drawing.Size(130, 13);
            this.lblCantRemitosAprobadosTag.TabIndex = 6;
            this.lblCantRemitosAprobadosTag.Text = "Cant. Remitos Aprobados:";
            // 
            // lblTicketAccesoWSTag
            // 
            this.lblTicketAccesoWSTag.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.lblTicketAccesoWSTag.AutoSize = true;
            this.lblTicketAccesoWSTag.Location = new System.Drawing.Point(3, 23);
            this.lblTicketAccesoWSTag.Name = "lblTicketAccesoWSTag";
            this.lblTicketAccesoWSTag.Size = new System.Drawing.Size(226, 13);
            this.lblTicketAccesoWSTag.TabIndex = 7;
            this.lblTicketAccesoWSTag.Text = "Ticket de Acceso AGIP a WebService Activo:";
            this.lblTicketAccesoWSTag.Visible = false;
            // 
            // lblTipoValidacionTag
            // 
            this.lblTipoValidacionTag.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.lblTipoValidacionTag.AutoSize = true;
            this.lblTipoValidacionTag.Location = new System.Drawing.Point(3, 3);
            this.lblTipoValidacionTag.Name = "lblTipoValidacionTag";
            this.lblTipoValidacionTag.Size = new System.Drawing.Size(97, 13);
            this.lblTipoValidacionTag.TabIndex = 11;
            this.lblTipoValidacionTag.Text = "Tipo de validación:";
            // 
            // timerCargarRemitosPendientesAprob
            // 
            this.timerCargarRemitosPendientesAprob.Interval = 10000;
            this.timerCargarRemitosPendientesAprob.Tick += new System.EventHandler(this.timerCargarRemitosPendientesAprob_Tick);
            // 
            // frmProcesarRemitos
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(884, 467);
            this.ControlBox = false;
            this.Controls.Add(this.tlpEstadisticas);
            this.Controls.Add(this.dgvRemitosPendienteAprobacion);
            this.Controls.Add(this.btnCerrar);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "frmProcesarRemitos";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Procesar Remitos Electronicos";
            this.Load += new System.EventHandler(this.frmProcesarRemitos_Load);
            ((System.ComponentModel.ISupportInitialize)(this.dgvRemitosPendienteAprobacion)).EndInit();
            this.tlpEstadisticas.ResumeLayout(false);
            this.tlpEstadisticas.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.Button btnCerrar;
        private System.Windows.Forms.DataGridView dgvRemitosPendienteAprobacion;
        private System.Windows.Forms.Label lblCantRemitosPendientesAprobTag;
        private System.Windows.Forms.TableLayoutPanel tlpEstadisticas;
        private System.Windows.Forms.Label lblCantRemitosRechazados;
        private System.Windows.Forms.Label lblCantRemitosRechazadosTag;
        private System.Windows.Forms.Label lblTicketAccesoWS;
        private System.Windows.Forms.Label lblCantRemitosAprobadosTag;
        private System.Windows.Forms.Label lblCantRemitosAprobados;
        private System.Windows.Forms.Label lblCantRemitosPendientesAprob;
        private System.Windows.Forms.Label lblTicketAccesoWSTag;
        private System.Windows.Forms.Timer timerCargarRemitosPendientesAprob;
        private System.Windows.Forms.Label lblTipoValidacion;
        private System.Windows.Forms.Label lblTipoValidacionTag;
    }
}
