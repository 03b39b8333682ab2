namespace FentaTro
{
    partial class frmCbtes_Procesados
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

        private void InitializeComponent()
        {
            this.lblTitulo = new System.Windows.Forms.Label();
            this.dgvCbtesProcesados = new System.Windows.Forms.DataGridView();
            this.btnCerrar = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.dgvCbtesProcesados)).BeginInit();
            this.SuspendLayout();
            // 
            // lblTitulo
            // 
            this.lblTitulo.AutoSize = true;
            this.lblTitulo.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblTitulo.Location = new System.Drawing.Point(12, 15);
            this.lblTitulo.Name = "lblTitulo";
            this.lblTitulo.Size = new System.Drawing.Size(0, 13);
            this.lblTitulo.TabIndex = 2;
            // 
            // dgvCbtesProcesados
            // 
            this.dgvCbtesProcesados.AllowUserToAddRows = false;
            this.dgvCbtesProcesados.AllowUserToDeleteRows = false;
            this.dgvCbtesProcesados.AllowUserToResizeRows = false;
            this.dgvCbtesProcesados.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dgvCbtesProcesados.Location = new System.Drawing.Point(12, 40);
            this.dgvCbtesProcesados.MultiSelect = false;
            this.dgvCbtesProcesados.Name = "dgvCbtesProcesados";
            this.dgvCbtesProcesados.ReadOnly = true;
            this.dgvCbtesProcesados.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.dgvCbtesProcesados.Size = new System.Drawing.Size(860, 368);
            this.dgvCbtesProcesados.TabIndex = 1;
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
            // frmCbtes_Procesados
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(884, 467);
            this.Controls.Add(this.lblTitulo);
            this.Controls.Add(this.dgvCbtesProcesados);
            this.Controls.Add(this.btnCerrar);
            this.Name = "frmCbtes_Procesados";
            this.ShowIcon = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Remitos Procesados";
            this.Load += new System.EventHandler(this.frmCbtes_Procesados_Load);
            ((System.ComponentModel.ISupportInitialize)(this.dgvCbtesProcesados)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Label lblTitulo;
        private System.Windows.Forms.DataGridView dgvCbtesProcesados;
        private System.Windows.Forms.Button btnCerrar;
    }
}
