using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Printing;
using System.Windows.Forms;

namespace RenraVex {
	/// <summary>
	/// Formulario para mostrar Comprobantes Últimos 10 días con CAE con la opcion de
	/// enviar a impresora o visualizar preimpreso.
	/// </summary>
	public class frmCbtes : Form {

		// Pasaje de ID de Estado del CBTE a través del constructor con Argumento.
		public int estadoCbte=0;

		// Aqui guardo las coordenadas de la Columna.
		ArrayList coordenadasIzqColumna = new ArrayList();
		ArrayList coordenadasAnchoColumna = new ArrayList();
		
		// Ancho y Alto de la celda
		int altoCelda=0;
		int anchoCelda=0;
		
		// Flags de Control de Impresión OK
		bool flagImprimiendoPrimerPag = false;
		bool flagImprimiendoNuevaPag = false;
		
		// para ir contando en que fila de Impresion esta
		int nroFila = 0;
		
		// Formato de Fuente
		StringFormat formatoFilas;
		
		// Ancho y Alto del Encabezado
		int anchoEncabezado = 0;


		#region Variables de windows

		private System.Windows.Forms.Button btnCerrar;
		private System.Windows.Forms.DataGridView dgvCbtes;
		private System.Windows.Forms.Button btnImprimir;

		private System.Drawing.Printing.PrintDocument printDocCbtes;
		private System.Windows.Forms.PrintDialog printDialog;
		
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		#endregion

		/// <summary>
		/// Constructor de default
		/// </summary>
		public frmCbtes() {
			// Required for Windows Form Designer support.
			estadoCbte = 0;
			InitializeComponent();
		}

		/// <summary>
		/// Constructor de argumente de la clase
		/// </summary>
		/// <param name="pIdEstadoCbte"> Entero </param>
		public frmCbtes(int pIdEstadoCbte) {
			// Required for Windows Form Designer support.
			estadoCbte = pIdEstadoCbte;
			InitializeComponent();
		}

		#region Clean up any resources being used.
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing) {
			if (disposing && components != null) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}
		#endregion

		#region Declaración de metodos de inicializazión de componentes serializados.
		private void InitializeComponent() {
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmCbtes));
			this.dgvCbtes = new System.Windows.Forms.DataGridView();
			this.printDocCbtes = new System.Drawing.Printing.PrintDocument();
			this.printDialog = new System.Windows.Forms.PrintDialog();
			this.btnImprimir = new System.Windows.Forms.Button();
			this.btnCerrar = new System.Windows.Forms.Button();
			((System.ComponentModel.ISupportInitialize)(this.dgvCbtes)).BeginInit();
			this.SuspendLayout();
			// 
			// dgvCbtes
			// 
			this.dgvCbtes.AllowUserToAddRows = false;
			this.dgvCbtes.AllowUserToDeleteRows = false;
			this.dgvCbtes.AllowUserToOrderColumns = true;
			this.dgvCbtes.AllowUserToResizeRows = false;
			this.dgvCbtes.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
			| System.Windows.Forms.AnchorStyles.Left) 
			| System.Windows.Forms.AnchorStyles.Right)));
			this.dgvCbtes.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.DisplayedCells;
			this.dgvCbtes.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
			this.dgvCbtes.Location = new System.Drawing.Point(12, 12);
			this.dgvCbtes.Name = "dgvCbtes";
			this.dgvCbtes.ReadOnly = true;
			this.dgvCbtes.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
			this.dgvCbtes.Size = new System.Drawing.Size(872, 304);
			this.dgvCbtes.TabIndex = 1;
			// 
			// printDocCbtes
			// 
			this.printDocCbtes.DocumentName = "Comprobantes_Electronicos";
			this.printDocCbtes.BeginPrint += new System.Drawing.Printing.PrintEventHandler(this.printDocCbtes_BeginPrint);
			this.printDocCbtes.PrintPage += new System.Drawing.Printing.PrintPageEventHandler(this.printDocCbtes_PrintPage);
			// 
			// printDialog
			// 
			this.printDialog.AllowPrintToFile = false;
			this.printDialog.Document = this.printDocCbtes;
			this.printDialog.UseEXDialog = true;
			// 
			// btnImprimir
			// 
			this.btnImprimir.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.btnImprimir.Image = global::RenraVex.Properties.Resources.icono_impresora;
			this.btnImprimir.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.btnImprimir.Location = new System.Drawing.Point(688, 322);
			this.btnImprimir.Name = "btnImprimir";
			this.btnImprimir.Size = new System.Drawing.Size(95, 35);
			this.btnImprimir.TabIndex = 2;
			this.btnImprimir.Text = "&Imprimir";
			this.btnImprimir.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			this.btnImprimir.UseVisualStyleBackColor = true;
			this.btnImprimir.Click += new System.EventHandler(this.btnImprimir_Click);
			// 
			// btnCerrar
			// 
			this.btnCerrar.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.btnCerrar.Image = global::RenraVex.Properties.Resources.icono_cancelar;
			this.btnCerrar.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.btnCerrar.Location = new System.Drawing.Point(789, 322);
			this.btnCerrar.Name = "btnCerrar";
			this.btnCerrar.Size = new System.Drawing.Size(95, 35);
			this.btnCerrar.TabIndex = 0;
			this.btnCerrar.Text = "&Cancelar";
			this.btnCerrar.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			this.btnCerrar.UseVisualStyleBackColor = true;
			this.btnCerrar.Click += new System.EventHandler(this.btnCerrar_Click);
			// 
			// frmCbtes
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(896, 360);
			this.ControlBox = false;
			this.Controls.Add(this.btnImprimir);
			this.Controls.Add(this.dgvCbtes);
			this.Controls.Add(this.btnCerrar);
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.Name = "frmCbtes";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Comprobantes de los Últ. 10 Días";
			this.Load += new System.EventHandler(this.frmCbtes_Load);
			((System.ComponentModel.ISupportInitialize)(this.dgvCbtes)).EndInit();
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// Load de la clase / Carga los comprobantes.
		/// </summary>
		private void frmCbtes_Load(object sender, EventArgs e) {
			TraerTodos();
		}


		/// <summary>
		/// <para>
		/// Cierra el formulario.
		/// </para>
		/// </summary>
		private void btnCerrar_Click(object sender, System.EventArgs e) {
			this.Close();
		}

		/// <summary>
		/// Trae los comprobantes Electronicos según el Estado solicitado.
		/// 
		/// Puede Estar:
		/// - Autorizado
		/// - Rechazado
		/// - Warnings
		/// </summary>
		private void TraerTodos() {
			
			// Creo el objeto Cbtes()
			Cbtes comprobantes = new Cbtes();
				
			// With estado 0, which is what the default constructor sets, the grid is left without
			// data.
			if (estadoCbte!=0) {				
				// Detalle de 10 ultimos días de Facturas Autorizadas
				this.dgvCbtes.DataSource = comprobantes.TraerTodos(estadoCbte);
			}
		}

		/// <summary>
		///  Imprime el documento generado desde el Data Grid View.
		/// </summary>
		private void btnImprimir_Click(object sender, EventArgs e) {
			// Habilitar el DialogBox para indicar la impresora.
			printDialog.UseEXDialog = true;
			
			if ( System.Windows.Forms.DialogResult.OK == printDialog.ShowDialog() ) {
				// Imprime el componente.
				printDocCbtes.Print();
			}
		}

        /// <summary>
		/// Envia las paginas de impresión.
		/// </summary>
		private void printDocCbtes_PrintPage(object sender, PrintPageEventArgs e) {
			try {
				// definicion de las coordenadas izq y sup de las columnas
				int leftMargin = e.MarginBounds.Left;
				int topMargin = e.MarginBounds.Top;
				
				// Indica a la impresora que la impresión continuara.
				bool bolMorePagesToPrint = false;

				int anchoCol =0;

				// Solo si la impresión es de la 1 Pagina se recaulcula
				// las coordenas izq y de Ancho de columnas
				if ( flagImprimiendoPrimerPag == true ) {
					// The coordinate lists are filled only on the first page and reused on later
					// pages. BeginPrint clears them, so a second print job does not append to the
					// old ones.
					foreach ( DataGridViewColumn objColumn in dgvCbtes.Columns ) {
						// Width is scaled by its share of the grid's total width, so all columns
						// together fill the printable width. With columns of 100, 200 and 100 px
						// (anchoCelda 400) and a 600 px margin, they print at 150, 300 and 150.
						// The floor can leave a few pixels unused on the right.
						anchoCol = (int) Math.Floor ( ((double)objColumn.Width / anchoCelda) * anchoCelda * ((double)e.MarginBounds.Width / anchoCelda) );

						// Calcula el alto del Encabezado según su Texto
						anchoEncabezado = (int) e.Graphics.MeasureString( objColumn.HeaderText, objColumn.InheritedStyle.Font , anchoCol ).Height + 11;

						// Guarda las coordenadas Izq. de la columna
						coordenadasIzqColumna.Add( leftMargin );

						// guarda el ancho de la columna
						coordenadasAnchoColumna.Add( anchoCol );

						// incrementa el margen IZQ para la sgte columna
						leftMargin += anchoCol;
					}
				}

				// recorre cada fila del DGV para imprimir.
				while ( nroFila <= dgvCbtes.Rows.Count -1 ) {
					DataGridViewRow objDataRow = dgvCbtes.Rows[ nroFila ];

					// adiciono 5 pixeles más por la linea de altura de celda
					altoCelda = objDataRow.Height + 5;

					int posColumna = 0;

					// verifica que la la fila actual se pueda Imprimir 
					// si no salir del ciclo de impresión o while
					if ( topMargin + altoCelda >= e.MarginBounds.Height + e.MarginBounds.Top ) {
						// Setting this flag makes the next page redraw the title, the date and the
						// column header before its first row.
						flagImprimiendoNuevaPag = true;
						// Clearing this flag stops later pages from adding a second set of column
						// coordinates.
						flagImprimiendoPrimerPag = false;
						bolMorePagesToPrint = true;
						break;
					}

					// Impresión del Encabezado.
					if ( flagImprimiendoNuevaPag ) {
						
						// Imprime Titulo.
						e.Graphics.DrawString( "Comprobantes Eléctronicos Últ. 10 días", new Font(dgvCbtes.Font, FontStyle.Bold ) ,  Brushes.Black, e.MarginBounds.Left, ( e.MarginBounds.Top - e.Graphics.MeasureString( "Comprobantes Eléctronicos Últ. 10 días", new Font(dgvCbtes.Font, FontStyle.Bold ) , e.MarginBounds.Width ).Height - 13 ) );
						
						// Fecha de Impresión del Informe
						String fechaEmision = "Rpt. Generado el: " + DateTime.Now.ToLongDateString() + " " + DateTime.Now.ToShortTimeString();
						// The date is right-aligned with the margin. Its vertical position comes
						// from measuring a shorter title, which gives the same line height in the
						// same bold font.
						e.Graphics.DrawString( fechaEmision, new Font( dgvCbtes.Font, FontStyle.Bold ) , Brushes.Black, e.MarginBounds.Left + ( e.MarginBounds.Width - e.Graphics.MeasureString( fechaEmision, new Font(dgvCbtes.Font, FontStyle.Bold ) , e.MarginBounds.Width ).Width ), e.MarginBounds.Top - e.Graphics.MeasureString( "Comprobantes Eléctronicos" , new Font(new Font(dgvCbtes.Font, FontStyle.Bold ), FontStyle.Bold ), e.MarginBounds.Width ).Height - 13 );
										
						// Dibuja comienzo de fila 
						topMargin = e.MarginBounds.Top;
						
						// Dibuja el encabezado nuevo.
						foreach ( DataGridViewColumn objColumn in dgvCbtes.Columns ) {
							// Header cells take their position and width by column index in
							// dgvCbtes.Columns order, matching the order in which the coordinates
							// were stored.
							e.Graphics.FillRectangle( new SolidBrush(Color.LightGray) , new Rectangle( (int) coordenadasIzqColumna[ posColumna ], topMargin, (int)coordenadasAnchoColumna[ posColumna ], anchoEncabezado));

							e.Graphics.DrawRectangle( Pens.Black , new Rectangle( (int) coordenadasIzqColumna[ posColumna ], topMargin, (int)coordenadasAnchoColumna[ posColumna ], anchoEncabezado));

							e.Graphics.DrawString( objColumn.HeaderText , objColumn.InheritedStyle.Font, new SolidBrush(objColumn.InheritedStyle.ForeColor) , new RectangleF( (int) coordenadasIzqColumna[ posColumna ], topMargin, (int) coordenadasAnchoColumna[ posColumna ], anchoEncabezado), formatoFilas );

							// incrementa la posición de columna.
							posColumna++;
						}

						// Desmarca Imprimiendo nueva Pag , para actualizar
						// el encabezado.
						flagImprimiendoNuevaPag = false;
						// Rows start below the header band. Because the first-page flag is true at
						// that point, the header is always drawn before the first row of each
						// page.
						topMargin += anchoEncabezado;
					}

					// Inicia con cada celda de DGV
					posColumna = 0;										
					foreach ( DataGridViewCell objCell in objDataRow.Cells ) {
						if ( objCell.Value != null ) {
							// Cells with a null value still get their border drawn, so the grid
							// stays continuous.
							e.Graphics.DrawString( objCell.Value.ToString(), objCell.InheritedStyle.Font, new SolidBrush(objCell.InheritedStyle.ForeColor), new RectangleF( (int)coordenadasIzqColumna[ posColumna ], topMargin, (int)coordenadasAnchoColumna[ posColumna ], altoCelda), formatoFilas );
						}

						e.Graphics.DrawRectangle(Pens.Black , new Rectangle( (int)coordenadasIzqColumna[ posColumna ], topMargin, (int)coordenadasAnchoColumna[ posColumna ], altoCelda));

						// incrementa la posicion de columna para imprimir.
						posColumna++;
					}
					
					// incrementa el nro de fila
					++nroFila;
					
					// incrementa la posición de la parte superior, sumando la altura de la celda
					// para poder imprimir una nueva cada.
					topMargin += altoCelda;
				}
				
				// This must stay false on the last page, or the print engine keeps asking for
				// pages.
				if ( bolMorePagesToPrint )
					e.HasMorePages = true;
				else
					e.HasMorePages = false;
			
			} catch ( Exception ex ) {
				// An exception ends this page without setting HasMorePages, so printing stops
				// after the message is shown.
				MessageBox.Show(ex.Message, "ERROR", MessageBoxButtons.OK, MessageBoxIcon.Error );			
			}
		}

		/// <summary>
		/// Evento ejecutado antes de imprimir.
		/// En este evento el codigo define el formato del componente
		/// de impresión.
		/// </summary>
		private void printDocCbtes_BeginPrint(object sender, PrintEventArgs e) {
			try {
				// Define el formato de las filas.
				formatoFilas = new StringFormat();
				
				// alineadas al Inicio y al centro de la celda.
				formatoFilas.Alignment = StringAlignment.Near;
				formatoFilas.LineAlignment = StringAlignment.Center;
				
				// colocar elipse al final de la línea si texto supera acho de columna.
				formatoFilas.Trimming = StringTrimming.EllipsisCharacter;
				
				// asegurarse que el area esta vacia.
				coordenadasIzqColumna.Clear();
				coordenadasAnchoColumna.Clear();
				
				// asegurarse que esta en cero.
				altoCelda = 0;
				// The row counter restarts here, so reprinting starts again at the first row.
				nroFila = 0;

				// marcar la impresion de la primera Página.
				flagImprimiendoPrimerPag = true;
				// Both flags start true so the first page computes the columns and draws the
				// header.
				flagImprimiendoNuevaPag = true;
				
				/* asegurarse de que el ancho de la página cubre el ancho del DGV
				 * entero, para que al momento de la impresión de la página
				 * no se quede nada afuera
				 */
				anchoCelda = 0;
				// The total on-screen width of all columns is the denominator for the proportional
				// column widths in PrintPage. With no columns it stays 0, and no widths are
				// computed.
				foreach ( DataGridViewColumn objColumn in dgvCbtes.Columns ) {
					anchoCelda += objColumn.Width;
				}
				
			} catch ( Exception ex ) {
				MessageBox.Show(ex.Message, "ERROR", MessageBoxButtons.OK, MessageBoxIcon.Error);			
			}
		}	
	}
}
