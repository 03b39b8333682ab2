using System;
using System.Collections.Generic;
using System.Windows.Forms;
using CapaEntidades_COTWs;

namespace FentaTro
{
    /// <summary>
    /// Lists the delivery notes of one group of this session (approved or rejected), opened from
    /// the counters of frmProcesarRemitos. The list is shown as it was handed in.
    /// </summary>
    public partial class frmCbtes_Procesados : Form
    {
        string Titulo;
        List<Cbtes> ObjLista_Cbtes = new List<Cbtes>();

        public frmCbtes_Procesados(string pTitulo, List<Cbtes> pObjLista_Cbtes)
        {
            Titulo = pTitulo;
            ObjLista_Cbtes = pObjLista_Cbtes;

            InitializeComponent();
        }

        private void frmCbtes_Procesados_Load(object sender, EventArgs e)
        {
            this.Text = "Remitos " + Titulo;
            lblTitulo.Text = "REMITOS " + Titulo + ": " + ObjLista_Cbtes.Count.ToString();
            // A copy, so notes processed while the window is open do not change the bound list.
            dgvCbtesProcesados.DataSource = new List<Cbtes>(ObjLista_Cbtes);
        }

        private void btnCerrar_Click(object sender, EventArgs e)
        {
            Close();
        }
    }
}
