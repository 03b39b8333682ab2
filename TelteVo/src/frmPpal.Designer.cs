namespace TelteVo
{
    partial class frmPpal
    {
        /// <summary>
        /// Variable del diseñador requerida.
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmPpal));
            this.lblLector1 = new System.Windows.Forms.Label();
            this.lblLector2 = new System.Windows.Forms.Label();
            this.txtLector1 = new System.Windows.Forms.TextBox();
            this.txtLector2 = new System.Windows.Forms.TextBox();
            this.txtCredencialLeida = new System.Windows.Forms.TextBox();
            this.lblCredencialLeida = new System.Windows.Forms.Label();
            this.txtMsgHexa = new System.Windows.Forms.TextBox();
            this.lblMsgHexa = new System.Windows.Forms.Label();
            this.lblEstadoPrograma = new System.Windows.Forms.Label();
            this.txtEstadoPrograma = new System.Windows.Forms.TextBox();
            this.btnCerrar = new System.Windows.Forms.Button();
            this.gbTags = new System.Windows.Forms.GroupBox();
            this.rbLector2 = new System.Windows.Forms.RadioButton();
            this.rbLector1 = new System.Windows.Forms.RadioButton();
            this.gbLogs = new System.Windows.Forms.GroupBox();
            this.contextMenuStripTray = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.tsmItemRestaurar = new System.Windows.Forms.ToolStripMenuItem();
            this.tsmItemCerrar = new System.Windows.Forms.ToolStripMenuItem();
            this.notifyIconTray = new System.Windows.Forms.NotifyIcon(this.components);
            this.timerErrorLector = new System.Windows.Forms.Timer(this.components);
            this.btnInvertirLectores = new System.Windows.Forms.Button();
            this.gbTags.SuspendLayout();
            this.gbLogs.SuspendLayout();
            this.contextMenuStripTray.SuspendLayout();
            this.SuspendLayout();
            // 
            // lblLector1
            // 
            this.lblLector1.AutoSize = true;
            this.lblLector1.Location = new System.Drawing.Point(105, 18);
            this.lblLector1.Name = "lblLector1";
            this.lblLector1.Size = new System.Drawing.Size(49, 13);
            this.lblLector1.TabIndex = 29;
            this.lblLector1.Text = "Lector 1:";
            // 
            // lblLector2
            // 
            this.lblLector2.AutoSize = true;
            this.lblLector2.Location = new System.Drawing.Point(105, 47);
            this.lblLector2.Name = "lblLector2";
            this.lblLector2.Size = new System.Drawing.Size(49, 13);
            this.lblLector2.TabIndex = 28;
            this.lblLector2.Text = "Lector 2:";
            // 
            // txtLector1
            // 
            this.txtLector1.Location = new System.Drawing.Point(174, 12);
            this.txtLector1.Name = "txtLector1";
            this.txtLector1.ReadOnly = true;
            this.txtLector1.Size = new System.Drawing.Size(194, 20);
            this.txtLector1.TabIndex = 27;
            // 
            // txtLector2
            // 
            this.txtLector2.Location = new System.Drawing.Point(174, 39);
            this.txtLector2.Name = "txtLector2";
            this.txtLector2.ReadOnly = true;
            this.txtLector2.Size = new System.Drawing.Size(194, 20);
            this.txtLector2.TabIndex = 26;
            // 
            // txtCredencialLeida
            // 
            this.txtCredencialLeida.Font = new System.Drawing.Font("Microsoft Sans Serif", 15F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.txtCredencialLeida.ForeColor = System.Drawing.Color.Chartreuse;
            this.txtCredencialLeida.Location = new System.Drawing.Point(128, 18);
            this.txtCredencialLeida.Name = "txtCredencialLeida";
            this.txtCredencialLeida.ReadOnly = true;
            this.txtCredencialLeida.Size = new System.Drawing.Size(260, 30);
            this.txtCredencialLeida.TabIndex = 25;
            // 
            // lblCredencialLeida
            // 
            this.lblCredencialLeida.AutoSize = true;
            this.lblCredencialLeida.Font = new System.Drawing.Font("Microsoft Sans Serif", 16F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblCredencialLeida.Location = new System.Drawing.Point(12, 22);
            this.lblCredencialLeida.Name = "lblCredencialLeida";
            this.lblCredencialLeida.Size = new System.Drawing.Size(110, 26);
            this.lblCredencialLeida.TabIndex = 24;
            this.lblCredencialLeida.Text = "Nro. Tag:";
            // 
            // txtMsgHexa
            // 
            this.txtMsgHexa.Location = new System.Drawing.Point(55, 37);
            this.txtMsgHexa.Multiline = true;
            this.txtMsgHexa.Name = "txtMsgHexa";
            this.txtMsgHexa.ReadOnly = true;
            this.txtMsgHexa.Size = new System.Drawing.Size(407, 25);
            this.txtMsgHexa.TabIndex = 33;
            // 
            // lblMsgHexa
            // 
            this.lblMsgHexa.AutoSize = true;
            this.lblMsgHexa.Location = new System.Drawing.Point(18, 44);
            this.lblMsgHexa.Name = "lblMsgHexa";
            this.lblMsgHexa.Size = new System.Drawing.Size(32, 13);
            this.lblMsgHexa.TabIndex = 32;
            this.lblMsgHexa.Text = "ATR:";
            // 
            // lblEstadoPrograma
            // 
            this.lblEstadoPrograma.AutoSize = true;
            this.lblEstadoPrograma.Location = new System.Drawing.Point(7, 14);
            this.lblEstadoPrograma.Name = "lblEstadoPrograma";
            this.lblEstadoPrograma.Size = new System.Drawing.Size(43, 13);
            this.lblEstadoPrograma.TabIndex = 31;
            this.lblEstadoPrograma.Text = "Estado:";
            // 
            // txtEstadoPrograma
            // 
            this.txtEstadoPrograma.BackColor = System.Drawing.SystemColors.Control;
            this.txtEstadoPrograma.Location = new System.Drawing.Point(55, 11);
            this.txtEstadoPrograma.Name = "txtEstadoPrograma";
            this.txtEstadoPrograma.ReadOnly = true;
            this.txtEstadoPrograma.Size = new System.Drawing.Size(407, 20);
            this.txtEstadoPrograma.TabIndex = 30;
            // 
            // btnCerrar
            // 
            this.btnCerrar.Location = new System.Drawing.Point(414, 214);
            this.btnCerrar.Name = "btnCerrar";
            this.btnCerrar.Size = new System.Drawing.Size(75, 40);
            this.btnCerrar.TabIndex = 34;
            this.btnCerrar.Text = "Cerrar";
            this.btnCerrar.UseVisualStyleBackColor = true;
            this.btnCerrar.Click += new System.EventHandler(this.btnCerrar_Click);
            // 
            // gbTags
            // 
            this.gbTags.Controls.Add(this.rbLector2);
            this.gbTags.Controls.Add(this.rbLector1);
            this.gbTags.Controls.Add(this.txtCredencialLeida);
            this.gbTags.Controls.Add(this.lblCredencialLeida);
            this.gbTags.Location = new System.Drawing.Point(12, 65);
            this.gbTags.Name = "gbTags";
            this.gbTags.Size = new System.Drawing.Size(476, 64);
            this.gbTags.TabIndex = 35;
            this.gbTags.TabStop = false;
            this.gbTags.Text = "Tags";
            // 
            // rbLector2
            // 
            this.rbLector2.AutoSize = true;
            this.rbLector2.Location = new System.Drawing.Point(402, 37);
            this.rbLector2.Name = "rbLector2";
            this.rbLector2.Size = new System.Drawing.Size(64, 17);
            this.rbLector2.TabIndex = 27;
            this.rbLector2.TabStop = true;
            this.rbLector2.Text = "Lector 2";
            this.rbLector2.UseVisualStyleBackColor = true;
            // 
            // rbLector1
            // 
            this.rbLector1.AutoSize = true;
            this.rbLector1.Location = new System.Drawing.Point(402, 14);
            this.rbLector1.Name = "rbLector1";
            this.rbLector1.Size = new System.Drawing.Size(64, 17);
            this.rbLector1.TabIndex = 26;
            this.rbLector1.TabStop = true;
            this.rbLector1.Text = "Lector 1";
            this.rbLector1.UseVisualStyleBackColor = true;
            // 
            // gbLogs
            // 
            this.gbLogs.Controls.Add(this.txtMsgHexa);
            this.gbLogs.Controls.Add(this.txtEstadoPrograma);
            this.gbLogs.Controls.Add(this.lblEstadoPrograma);
            this.gbLogs.Controls.Add(this.lblMsgHexa);
            this.gbLogs.Location = new System.Drawing.Point(12, 135);
            this.gbLogs.Name = "gbLogs";
            this.gbLogs.Size = new System.Drawing.Size(476, 73);
            this.gbLogs.TabIndex = 36;
            this.gbLogs.TabStop = false;
            this.gbLogs.Text = "Logs";
            this.gbLogs.Visible = false;
            // 
            // contextMenuStripTray
            // 
            this.contextMenuStripTray.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.tsmItemRestaurar,
            this.tsmItemCerrar});
            this.contextMenuStripTray.Name = "contextMenuStripTray";
            this.contextMenuStripTray.Size = new System.Drawing.Size(124, 48);
            // 
            // tsmItemRestaurar
            // 
            this.tsmItemRestaurar.Name = "tsmItemRestaurar";
            this.tsmItemRestaurar.Size = new System.Drawing.Size(123, 22);
            this.tsmItemRestaurar.Text = "&Restaurar";
            this.tsmItemRestaurar.Click += new System.EventHandler(this.tsmItemRestaurar_Click);
            // 
            // tsmItemCerrar
            // 
            this.tsmItemCerrar.Name = "tsmItemCerrar";
            this.tsmItemCerrar.Size = new System.Drawing.Size(123, 22);
            this.tsmItemCerrar.Text = "&Cerrar";
            this.tsmItemCerrar.Click += new System.EventHandler(this.tsmItemCerrar_Click);
            // 
            // notifyIconTray
            // 
            this.notifyIconTray.BalloonTipIcon = System.Windows.Forms.ToolTipIcon.Info;
            this.notifyIconTray.BalloonTipText = "Clever ACS ACR1252";
            this.notifyIconTray.BalloonTipTitle = "Clever ACS ACR1252";
            this.notifyIconTray.ContextMenuStrip = this.contextMenuStripTray;
            this.notifyIconTray.Icon = ((System.Drawing.Icon)(resources.GetObject("notifyIconTray.Icon")));
            this.notifyIconTray.Text = "Clever_ACS_ACR1252";
            this.notifyIconTray.Visible = true;
            this.notifyIconTray.DoubleClick += new System.EventHandler(this.notifyIconTray_DoubleClick);
            // 
            // timerErrorLector
            // 
            this.timerErrorLector.Interval = 2500;
            this.timerErrorLector.Tick += new System.EventHandler(this.timerErrorLector_Tick);
            // 
            // btnInvertirLectores
            // 
            this.btnInvertirLectores.Location = new System.Drawing.Point(399, 12);
            this.btnInvertirLectores.Name = "btnInvertirLectores";
            this.btnInvertirLectores.Size = new System.Drawing.Size(75, 47);
            this.btnInvertirLectores.TabIndex = 37;
            this.btnInvertirLectores.Text = "Invertir Lectores";
            this.btnInvertirLectores.UseVisualStyleBackColor = true;
            this.btnInvertirLectores.Visible = false;
            this.btnInvertirLectores.Click += new System.EventHandler(this.btnInvertirLectores_Click);
            // 
            // frmPpal
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoSize = true;
            this.ClientSize = new System.Drawing.Size(501, 260);
            this.Controls.Add(this.btnInvertirLectores);
            this.Controls.Add(this.gbLogs);
            this.Controls.Add(this.gbTags);
            this.Controls.Add(this.btnCerrar);
            this.Controls.Add(this.lblLector1);
            this.Controls.Add(this.lblLector2);
            this.Controls.Add(this.txtLector1);
            this.Controls.Add(this.txtLector2);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.Name = "frmPpal";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Clever ACS ACR1252U";
            this.Load += new System.EventHandler(this.frmPpal_Load);
            this.Resize += new System.EventHandler(this.frmPpal_Resize);
            this.gbTags.ResumeLayout(false);
            this.gbTags.PerformLayout();
            this.gbLogs.ResumeLayout(false);
            this.gbLogs.PerformLayout();
            this.contextMenuStripTray.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion

        private System.Windows.Forms.Label lblLector1;
        private System.Windows.Forms.Label lblLector2;
        private System.Windows.Forms.TextBox txtLector1;
        private System.Windows.Forms.TextBox txtLector2;
        private System.Windows.Forms.TextBox txtCredencialLeida;
        private System.Windows.Forms.Label lblCredencialLeida;
        private System.Windows.Forms.TextBox txtMsgHexa;
        private System.Windows.Forms.Label lblMsgHexa;
        private System.Windows.Forms.Label lblEstadoPrograma;
        private System.Windows.Forms.TextBox txtEstadoPrograma;
        private System.Windows.Forms.Button btnCerrar;
        private System.Windows.Forms.GroupBox gbTags;
        private System.Windows.Forms.RadioButton rbLector2;
        private System.Windows.Forms.RadioButton rbLector1;
        private System.Windows.Forms.GroupBox gbLogs;
        private System.Windows.Forms.ContextMenuStrip contextMenuStripTray;
        private System.Windows.Forms.ToolStripMenuItem tsmItemRestaurar;
        private System.Windows.Forms.ToolStripMenuItem tsmItemCerrar;
        private System.Windows.Forms.NotifyIcon notifyIconTray;
        private System.Windows.Forms.Timer timerErrorLector;
        private System.Windows.Forms.Button btnInvertirLectores;
    }
}
