namespace BriroRia
{
    partial class frmTest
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

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmTest));
            this.btnCerrar = new System.Windows.Forms.Button();
            this.lblIPImpresora = new System.Windows.Forms.Label();
            this.mTxtIPImpresora = new System.Windows.Forms.MaskedTextBox();
            this.btnCargarCredencial = new System.Windows.Forms.Button();
            this.btnExpulsarCredencial = new System.Windows.Forms.Button();
            this.btnLeerCredencial = new System.Windows.Forms.Button();
            this.lblPuertoImpresora = new System.Windows.Forms.Label();
            this.txtPuertoImpresora = new System.Windows.Forms.TextBox();
            this.lblRTAImpresora = new System.Windows.Forms.Label();
            this.txtRTAImpresora = new System.Windows.Forms.TextBox();
            this.gbTipoConexion = new System.Windows.Forms.GroupBox();
            this.rbUSB = new System.Windows.Forms.RadioButton();
            this.rbTCP = new System.Windows.Forms.RadioButton();
            this.gbParametros = new System.Windows.Forms.GroupBox();
            this.txtArchivoIni = new System.Windows.Forms.TextBox();
            this.lblArchivoIni = new System.Windows.Forms.Label();
            this.btnGrabarConfig = new System.Windows.Forms.Button();
            this.txtNombImpresora = new System.Windows.Forms.TextBox();
            this.lblNombreImpresora = new System.Windows.Forms.Label();
            this.btnGrabarIni = new System.Windows.Forms.Button();
            this.btnImprimirTest = new System.Windows.Forms.Button();
            this.btnTest = new System.Windows.Forms.Button();
            this.btnImprStatus = new System.Windows.Forms.Button();
            this.timerImpresoraOcupada = new System.Windows.Forms.Timer(this.components);
            this.txtEstadoImpresora = new System.Windows.Forms.TextBox();
            this.lblEstadoImpresora = new System.Windows.Forms.Label();
            this.gbControles = new System.Windows.Forms.GroupBox();
            this.btnImprimirTestCmd = new System.Windows.Forms.Button();
            this.txtIPImpresora = new System.Windows.Forms.TextBox();
            this.gbTipoConexion.SuspendLayout();
            this.gbParametros.SuspendLayout();
            this.gbControles.SuspendLayout();
            this.SuspendLayout();
            // 
            // btnCerrar
            // 
            this.btnCerrar.Location = new System.Drawing.Point(488, 336);
            this.btnCerrar.Name = "btnCerrar";
            this.btnCerrar.Size = new System.Drawing.Size(96, 38);
            this.btnCerrar.TabIndex = 6;
            this.btnCerrar.Text = "Cerrar";
            this.btnCerrar.UseVisualStyleBackColor = true;
            this.btnCerrar.Click += new System.EventHandler(this.btnCerrar_Click);
            // 
            // lblIPImpresora
            // 
            this.lblIPImpresora.AutoSize = true;
            this.lblIPImpresora.Location = new System.Drawing.Point(51, 19);
            this.lblIPImpresora.Name = "lblIPImpresora";
            this.lblIPImpresora.Size = new System.Drawing.Size(68, 13);
            this.lblIPImpresora.TabIndex = 1;
            this.lblIPImpresora.Text = "Dirección IP:";
            // 
            // mTxtIPImpresora
            // 
            this.mTxtIPImpresora.Location = new System.Drawing.Point(124, 16);
            this.mTxtIPImpresora.Mask = "###,###,###,###";
            this.mTxtIPImpresora.Name = "mTxtIPImpresora";
            this.mTxtIPImpresora.Size = new System.Drawing.Size(94, 20);
            this.mTxtIPImpresora.TabIndex = 1;
            this.mTxtIPImpresora.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            // 
            // btnCargarCredencial
            // 
            this.btnCargarCredencial.Location = new System.Drawing.Point(45, 25);
            this.btnCargarCredencial.Name = "btnCargarCredencial";
            this.btnCargarCredencial.Size = new System.Drawing.Size(96, 42);
            this.btnCargarCredencial.TabIndex = 3;
            this.btnCargarCredencial.Text = "Cargar Credencial";
            this.btnCargarCredencial.UseVisualStyleBackColor = true;
            this.btnCargarCredencial.Click += new System.EventHandler(this.btnCargarCredencial_Click);
            // 
            // btnExpulsarCredencial
            // 
            this.btnExpulsarCredencial.Location = new System.Drawing.Point(355, 336);
            this.btnExpulsarCredencial.Name = "btnExpulsarCredencial";
            this.btnExpulsarCredencial.Size = new System.Drawing.Size(96, 38);
            this.btnExpulsarCredencial.TabIndex = 5;
            this.btnExpulsarCredencial.Text = "Expulsar Credencial";
            this.btnExpulsarCredencial.UseVisualStyleBackColor = true;
            this.btnExpulsarCredencial.Click += new System.EventHandler(this.btnExpulsarCredencial_Click);
            // 
            // btnLeerCredencial
            // 
            this.btnLeerCredencial.Location = new System.Drawing.Point(239, 25);
            this.btnLeerCredencial.Name = "btnLeerCredencial";
            this.btnLeerCredencial.Size = new System.Drawing.Size(96, 42);
            this.btnLeerCredencial.TabIndex = 4;
            this.btnLeerCredencial.Text = "Leer Credencial";
            this.btnLeerCredencial.UseVisualStyleBackColor = true;
            this.btnLeerCredencial.Click += new System.EventHandler(this.btnLeerCredencial_Click);
            // 
            // lblPuertoImpresora
            // 
            this.lblPuertoImpresora.AutoSize = true;
            this.lblPuertoImpresora.Location = new System.Drawing.Point(78, 47);
            this.lblPuertoImpresora.Name = "lblPuertoImpresora";
            this.lblPuertoImpresora.Size = new System.Drawing.Size(41, 13);
            this.lblPuertoImpresora.TabIndex = 6;
            this.lblPuertoImpresora.Text = "Puerto:";
            // 
            // txtPuertoImpresora
            // 
            this.txtPuertoImpresora.Location = new System.Drawing.Point(125, 40);
            this.txtPuertoImpresora.MaxLength = 5;
            this.txtPuertoImpresora.Name = "txtPuertoImpresora";
            this.txtPuertoImpresora.Size = new System.Drawing.Size(94, 20);
            this.txtPuertoImpresora.TabIndex = 2;
            this.txtPuertoImpresora.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            // 
            // lblRTAImpresora
            // 
            this.lblRTAImpresora.AutoSize = true;
            this.lblRTAImpresora.Location = new System.Drawing.Point(137, 161);
            this.lblRTAImpresora.Name = "lblRTAImpresora";
            this.lblRTAImpresora.Size = new System.Drawing.Size(97, 13);
            this.lblRTAImpresora.TabIndex = 7;
            this.lblRTAImpresora.Text = "Comando Enviado:";
            // 
            // txtRTAImpresora
            // 
            this.txtRTAImpresora.Enabled = false;
            this.txtRTAImpresora.Location = new System.Drawing.Point(239, 158);
            this.txtRTAImpresora.Name = "txtRTAImpresora";
            this.txtRTAImpresora.Size = new System.Drawing.Size(176, 20);
            this.txtRTAImpresora.TabIndex = 8;
            this.txtRTAImpresora.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            // 
            // gbTipoConexion
            // 
            this.gbTipoConexion.Controls.Add(this.rbUSB);
            this.gbTipoConexion.Controls.Add(this.rbTCP);
            this.gbTipoConexion.Location = new System.Drawing.Point(16, 41);
            this.gbTipoConexion.Name = "gbTipoConexion";
            this.gbTipoConexion.Size = new System.Drawing.Size(129, 97);
            this.gbTipoConexion.TabIndex = 9;
            this.gbTipoConexion.TabStop = false;
            this.gbTipoConexion.Text = "Tipo de Conexión";
            // 
            // rbUSB
            // 
            this.rbUSB.AutoSize = true;
            this.rbUSB.Enabled = false;
            this.rbUSB.Location = new System.Drawing.Point(22, 59);
            this.rbUSB.Name = "rbUSB";
            this.rbUSB.Size = new System.Drawing.Size(47, 17);
            this.rbUSB.TabIndex = 1;
            this.rbUSB.Text = "USB";
            this.rbUSB.UseVisualStyleBackColor = true;
            this.rbUSB.CheckedChanged += new System.EventHandler(this.rbUSB_CheckedChanged);
            // 
            // rbTCP
            // 
            this.rbTCP.AutoSize = true;
            this.rbTCP.Checked = true;
            this.rbTCP.Location = new System.Drawing.Point(22, 27);
            this.rbTCP.Name = "rbTCP";
            this.rbTCP.Size = new System.Drawing.Size(67, 17);
            this.rbTCP.TabIndex = 0;
            this.rbTCP.TabStop = true;
            this.rbTCP.Text = "TCP / IP";
            this.rbTCP.UseVisualStyleBackColor = true;
            this.rbTCP.CheckedChanged += new System.EventHandler(this.rbTCP_CheckedChanged);
            // 
            // gbParametros
            // 
            this.gbParametros.Controls.Add(this.txtIPImpresora);
            this.gbParametros.Controls.Add(this.txtArchivoIni);
            this.gbParametros.Controls.Add(this.lblArchivoIni);
            this.gbParametros.Controls.Add(this.btnGrabarConfig);
            this.gbParametros.Controls.Add(this.txtNombImpresora);
            this.gbParametros.Controls.Add(this.lblNombreImpresora);
            this.gbParametros.Controls.Add(this.mTxtIPImpresora);
            this.gbParametros.Controls.Add(this.lblIPImpresora);
            this.gbParametros.Controls.Add(this.lblPuertoImpresora);
            this.gbParametros.Controls.Add(this.txtPuertoImpresora);
            this.gbParametros.Location = new System.Drawing.Point(158, 41);
            this.gbParametros.Name = "gbParametros";
            this.gbParametros.Size = new System.Drawing.Size(417, 97);
            this.gbParametros.TabIndex = 10;
            this.gbParametros.TabStop = false;
            this.gbParametros.Text = "Parámetros";
            // 
            // txtArchivoIni
            // 
            this.txtArchivoIni.Location = new System.Drawing.Point(293, 16);
            this.txtArchivoIni.Name = "txtArchivoIni";
            this.txtArchivoIni.Size = new System.Drawing.Size(118, 20);
            this.txtArchivoIni.TabIndex = 11;
            // 
            // lblArchivoIni
            // 
            this.lblArchivoIni.AutoSize = true;
            this.lblArchivoIni.Location = new System.Drawing.Point(224, 19);
            this.lblArchivoIni.Name = "lblArchivoIni";
            this.lblArchivoIni.Size = new System.Drawing.Size(69, 13);
            this.lblArchivoIni.TabIndex = 10;
            this.lblArchivoIni.Text = "Archivo Rta.:";
            // 
            // btnGrabarConfig
            // 
            this.btnGrabarConfig.Location = new System.Drawing.Point(293, 51);
            this.btnGrabarConfig.Name = "btnGrabarConfig";
            this.btnGrabarConfig.Size = new System.Drawing.Size(118, 34);
            this.btnGrabarConfig.TabIndex = 9;
            this.btnGrabarConfig.Text = "Grabar Configuración";
            this.btnGrabarConfig.UseVisualStyleBackColor = true;
            this.btnGrabarConfig.Click += new System.EventHandler(this.btnGrabarConfig_Click);
            // 
            // txtNombImpresora
            // 
            this.txtNombImpresora.Location = new System.Drawing.Point(125, 65);
            this.txtNombImpresora.MaxLength = 100;
            this.txtNombImpresora.Name = "txtNombImpresora";
            this.txtNombImpresora.Size = new System.Drawing.Size(94, 20);
            this.txtNombImpresora.TabIndex = 8;
            this.txtNombImpresora.Text = "Evolis Primacy";
            this.txtNombImpresora.Visible = false;
            // 
            // lblNombreImpresora
            // 
            this.lblNombreImpresora.AutoSize = true;
            this.lblNombreImpresora.Location = new System.Drawing.Point(3, 68);
            this.lblNombreImpresora.Name = "lblNombreImpresora";
            this.lblNombreImpresora.Size = new System.Drawing.Size(122, 13);
            this.lblNombreImpresora.TabIndex = 7;
            this.lblNombreImpresora.Text = "Nombre de la Impresora:";
            this.lblNombreImpresora.Visible = false;
            // 
            // btnGrabarIni
            // 
            this.btnGrabarIni.Location = new System.Drawing.Point(45, 73);
            this.btnGrabarIni.Name = "btnGrabarIni";
            this.btnGrabarIni.Size = new System.Drawing.Size(96, 42);
            this.btnGrabarIni.TabIndex = 11;
            this.btnGrabarIni.Text = "Guardar Respuesta";
            this.btnGrabarIni.UseVisualStyleBackColor = true;
            this.btnGrabarIni.Click += new System.EventHandler(this.btnGrabarIni_Click);
            // 
            // btnImprimirTest
            // 
            this.btnImprimirTest.Location = new System.Drawing.Point(428, 73);
            this.btnImprimirTest.Name = "btnImprimirTest";
            this.btnImprimirTest.Size = new System.Drawing.Size(96, 42);
            this.btnImprimirTest.TabIndex = 12;
            this.btnImprimirTest.Text = "Imprimir Test";
            this.btnImprimirTest.UseVisualStyleBackColor = true;
            this.btnImprimirTest.Click += new System.EventHandler(this.btnImprimirTest_Click);
            // 
            // btnTest
            // 
            this.btnTest.Location = new System.Drawing.Point(239, 121);
            this.btnTest.Name = "btnTest";
            this.btnTest.Size = new System.Drawing.Size(96, 33);
            this.btnTest.TabIndex = 13;
            this.btnTest.Text = "TEST";
            this.btnTest.UseVisualStyleBackColor = true;
            this.btnTest.Click += new System.EventHandler(this.btnTest_Click);
            // 
            // btnImprStatus
            // 
            this.btnImprStatus.Location = new System.Drawing.Point(428, 25);
            this.btnImprStatus.Name = "btnImprStatus";
            this.btnImprStatus.Size = new System.Drawing.Size(96, 42);
            this.btnImprStatus.TabIndex = 14;
            this.btnImprStatus.Text = "Leer Estado Impresora";
            this.btnImprStatus.UseVisualStyleBackColor = true;
            this.btnImprStatus.Click += new System.EventHandler(this.btnImprStatus_Click);
            // 
            // timerImpresoraOcupada
            // 
            this.timerImpresoraOcupada.Interval = 4000;
            this.timerImpresoraOcupada.Tick += new System.EventHandler(this.timerImpresoraOcupada_Tick);
            // 
            // txtEstadoImpresora
            // 
            this.txtEstadoImpresora.Enabled = false;
            this.txtEstadoImpresora.Location = new System.Drawing.Point(219, 13);
            this.txtEstadoImpresora.Name = "txtEstadoImpresora";
            this.txtEstadoImpresora.Size = new System.Drawing.Size(288, 20);
            this.txtEstadoImpresora.TabIndex = 15;
            // 
            // lblEstadoImpresora
            // 
            this.lblEstadoImpresora.AutoSize = true;
            this.lblEstadoImpresora.Location = new System.Drawing.Point(95, 16);
            this.lblEstadoImpresora.Name = "lblEstadoImpresora";
            this.lblEstadoImpresora.Size = new System.Drawing.Size(118, 13);
            this.lblEstadoImpresora.TabIndex = 16;
            this.lblEstadoImpresora.Text = "Estado de la Impresora:";
            // 
            // gbControles
            // 
            this.gbControles.Controls.Add(this.btnImprimirTestCmd);
            this.gbControles.Controls.Add(this.btnTest);
            this.gbControles.Controls.Add(this.btnCargarCredencial);
            this.gbControles.Controls.Add(this.btnImprStatus);
            this.gbControles.Controls.Add(this.btnLeerCredencial);
            this.gbControles.Controls.Add(this.txtRTAImpresora);
            this.gbControles.Controls.Add(this.lblRTAImpresora);
            this.gbControles.Controls.Add(this.btnGrabarIni);
            this.gbControles.Controls.Add(this.btnImprimirTest);
            this.gbControles.Location = new System.Drawing.Point(16, 144);
            this.gbControles.Name = "gbControles";
            this.gbControles.Size = new System.Drawing.Size(568, 186);
            this.gbControles.TabIndex = 17;
            this.gbControles.TabStop = false;
            // 
            // btnImprimirTestCmd
            // 
            this.btnImprimirTestCmd.Location = new System.Drawing.Point(239, 73);
            this.btnImprimirTestCmd.Name = "btnImprimirTestCmd";
            this.btnImprimirTestCmd.Size = new System.Drawing.Size(96, 42);
            this.btnImprimirTestCmd.TabIndex = 15;
            this.btnImprimirTestCmd.Text = "Imprimir Test x Comando";
            this.btnImprimirTestCmd.UseVisualStyleBackColor = true;
            this.btnImprimirTestCmd.Click += new System.EventHandler(this.btnImprimirTestCmd_Click);
            // 
            // txtIPImpresora
            // 
            this.txtIPImpresora.Location = new System.Drawing.Point(124, 16);
            this.txtIPImpresora.MaxLength = 16;
            this.txtIPImpresora.Name = "txtIPImpresora";
            this.txtIPImpresora.Size = new System.Drawing.Size(94, 20);
            this.txtIPImpresora.TabIndex = 12;
            this.txtIPImpresora.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            // 
            // frmTest
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(601, 379);
            this.ControlBox = false;
            this.Controls.Add(this.gbControles);
            this.Controls.Add(this.lblEstadoImpresora);
            this.Controls.Add(this.btnExpulsarCredencial);
            this.Controls.Add(this.txtEstadoImpresora);
            this.Controls.Add(this.gbParametros);
            this.Controls.Add(this.gbTipoConexion);
            this.Controls.Add(this.btnCerrar);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "frmTest";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Pruebas Evolis Primacy";
            this.Load += new System.EventHandler(this.frmTest_Load);
            this.gbTipoConexion.ResumeLayout(false);
            this.gbTipoConexion.PerformLayout();
            this.gbParametros.ResumeLayout(false);
            this.gbParametros.PerformLayout();
            this.gbControles.ResumeLayout(false);
            this.gbControles.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        private System.Windows.Forms.Button btnCerrar;
        private System.Windows.Forms.Label lblIPImpresora;
        private System.Windows.Forms.MaskedTextBox mTxtIPImpresora;
        private System.Windows.Forms.Button btnCargarCredencial;
        private System.Windows.Forms.Button btnExpulsarCredencial;
        private System.Windows.Forms.Button btnLeerCredencial;
        private System.Windows.Forms.Label lblPuertoImpresora;
        private System.Windows.Forms.TextBox txtPuertoImpresora;
        private System.Windows.Forms.Label lblRTAImpresora;
        private System.Windows.Forms.TextBox txtRTAImpresora;
        private System.Windows.Forms.GroupBox gbTipoConexion;
        private System.Windows.Forms.RadioButton rbUSB;
        private System.Windows.Forms.RadioButton rbTCP;
        private System.Windows.Forms.GroupBox gbParametros;
        private System.Windows.Forms.TextBox txtNombImpresora;
        private System.Windows.Forms.Label lblNombreImpresora;
        private System.Windows.Forms.Button btnGrabarIni;
        private System.Windows.Forms.TextBox txtArchivoIni;
        private System.Windows.Forms.Label lblArchivoIni;
        private System.Windows.Forms.Button btnGrabarConfig;
        private System.Windows.Forms.Button btnImprimirTest;
        private System.Windows.Forms.Button btnTest;
        private System.Windows.Forms.Button btnImprStatus;
        private System.Windows.Forms.Timer timerImpresoraOcupada;
        private System.Windows.Forms.TextBox txtEstadoImpresora;
        private System.Windows.Forms.Label lblEstadoImpresora;
        private System.Windows.Forms.GroupBox gbControles;
        private System.Windows.Forms.Button btnImprimirTestCmd;
        private System.Windows.Forms.TextBox txtIPImpresora;
    }
}
