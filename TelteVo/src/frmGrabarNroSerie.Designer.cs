namespace TelteVo
{
    partial class frmGrabarNroSerie
    {
        /// <summary>
        /// Variable del diseñador necesaria.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Limpiar los recursos que se estén usando.
        /// </summary>
        /// <param name="disposing">true si los recursos administrados se deben eliminar; false en caso contrario, false.</param>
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
            this.btnCerrar = new System.Windows.Forms.Button();
            this.btnGrabarNroSerie = new System.Windows.Forms.Button();
            this.nudNroSerieAGrabar = new System.Windows.Forms.NumericUpDown();
            this.lblNroSerieAGrabar = new System.Windows.Forms.Label();
            this.lblNroSerieActualTag = new System.Windows.Forms.Label();
            this.lblNroSerieActual = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this.nudNroSerieAGrabar)).BeginInit();
            this.SuspendLayout();
            // 
            // btnCerrar
            // 
            this.btnCerrar.Location = new System.Drawing.Point(258, 197);
            this.btnCerrar.Name = "btnCerrar";
            this.btnCerrar.Size = new System.Drawing.Size(103, 42);
            this.btnCerrar.TabIndex = 0;
            this.btnCerrar.Text = "Cerrar";
            this.btnCerrar.UseVisualStyleBackColor = true;
            this.btnCerrar.Click += new System.EventHandler(this.btnCerrar_Click);
            // 
            // btnGrabarNroSerie
            // 
            this.btnGrabarNroSerie.Location = new System.Drawing.Point(93, 128);
            this.btnGrabarNroSerie.Name = "btnGrabarNroSerie";
            this.btnGrabarNroSerie.Size = new System.Drawing.Size(161, 42);
            this.btnGrabarNroSerie.TabIndex = 1;
            this.btnGrabarNroSerie.Text = "Grabar Nro. Serie";
            this.btnGrabarNroSerie.UseVisualStyleBackColor = true;
            this.btnGrabarNroSerie.Click += new System.EventHandler(this.btnGrabarNroSerie_Click);
            // 
            // nudNroSerieAGrabar
            // 
            this.nudNroSerieAGrabar.Font = new System.Drawing.Font("Microsoft Sans Serif", 15.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.nudNroSerieAGrabar.Location = new System.Drawing.Point(262, 80);
            this.nudNroSerieAGrabar.Maximum = new decimal(new int[] {
            2,
            0,
            0,
            0});
            this.nudNroSerieAGrabar.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.nudNroSerieAGrabar.Name = "nudNroSerieAGrabar";
            this.nudNroSerieAGrabar.Size = new System.Drawing.Size(55, 31);
            this.nudNroSerieAGrabar.TabIndex = 2;
            this.nudNroSerieAGrabar.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
            // 
            // lblNroSerieAGrabar
            // 
            this.lblNroSerieAGrabar.AutoSize = true;
            this.lblNroSerieAGrabar.Font = new System.Drawing.Font("Microsoft Sans Serif", 15.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblNroSerieAGrabar.Location = new System.Drawing.Point(32, 82);
            this.lblNroSerieAGrabar.Name = "lblNroSerieAGrabar";
            this.lblNroSerieAGrabar.Size = new System.Drawing.Size(200, 25);
            this.lblNroSerieAGrabar.TabIndex = 3;
            this.lblNroSerieAGrabar.Text = "Nro. Serie a grabar:";
            // 
            // lblNroSerieActualTag
            // 
            this.lblNroSerieActualTag.AutoSize = true;
            this.lblNroSerieActualTag.Font = new System.Drawing.Font("Microsoft Sans Serif", 15.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblNroSerieActualTag.Location = new System.Drawing.Point(54, 27);
            this.lblNroSerieActualTag.Name = "lblNroSerieActualTag";
            this.lblNroSerieActualTag.Size = new System.Drawing.Size(178, 25);
            this.lblNroSerieActualTag.TabIndex = 4;
            this.lblNroSerieActualTag.Text = "Nro. Serie actual:";
            // 
            // lblNroSerieActual
            // 
            this.lblNroSerieActual.AutoSize = true;
            this.lblNroSerieActual.Font = new System.Drawing.Font("Microsoft Sans Serif", 15.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblNroSerieActual.Location = new System.Drawing.Point(257, 27);
            this.lblNroSerieActual.Name = "lblNroSerieActual";
            this.lblNroSerieActual.Size = new System.Drawing.Size(24, 25);
            this.lblNroSerieActual.TabIndex = 5;
            this.lblNroSerieActual.Text = "0";
            // 
            // frmGrabarNroSerie
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(373, 251);
            this.ControlBox = false;
            this.Controls.Add(this.lblNroSerieActual);
            this.Controls.Add(this.lblNroSerieActualTag);
            this.Controls.Add(this.lblNroSerieAGrabar);
            this.Controls.Add(this.nudNroSerieAGrabar);
            this.Controls.Add(this.btnGrabarNroSerie);
            this.Controls.Add(this.btnCerrar);
            this.Name = "frmGrabarNroSerie";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Grabar Nro. Serie del Lector";
            this.Load += new System.EventHandler(this.frmGrabarNroSerie_Load);
            ((System.ComponentModel.ISupportInitialize)(this.nudNroSerieAGrabar)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Button btnCerrar;
        private System.Windows.Forms.Button btnGrabarNroSerie;
        private System.Windows.Forms.NumericUpDown nudNroSerieAGrabar;
        private System.Windows.Forms.Label lblNroSerieAGrabar;
        private System.Windows.Forms.Label lblNroSerieActualTag;
        private System.Windows.Forms.Label lblNroSerieActual;
    }
}
