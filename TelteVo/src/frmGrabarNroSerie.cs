/*
 * Shows the reader's current serial number on load and writes a new one, 1 or 2, on request.
 * Loading first warns that only one reader may be connected, then reads the serial through the
 * shared LectorPcsc; the write button uses that same instance.
 */
using System;
using System.Windows.Forms;
using Logica_VALVATOR;

namespace TelteVo
{
    public partial class frmGrabarNroSerie : Form
    {
        private string TipoLectorACR;
        /// <summary>
        /// One instance serves both the read on load and every later write.
        /// </summary>
        private LectorPcsc LectorPCSC = new LectorPcsc();
             
        public frmGrabarNroSerie()
        {
            InitializeComponent();
        }

        private void frmGrabarNroSerie_Load(object sender, EventArgs e)
        {
            MessageBox.Show("ADVERTENCIA: Para Grabar el Numero de Serie en un Lector solo debe tener conectado a la PC un lector al puerto USB.\nEn caso de tener 2 lectores conectados desconecte uno cierre la aplicacion y vuelva a abrirla");
            obtenerNroSerie();
        }

        private void obtenerNroSerie()
        {
            bool Borrar_IUCode = true;
            // The read passes true for Borrar_IUCode, while the write passes false.
            int NumSerial = LectorPCSC.obtenerNroSerie(Borrar_IUCode, "ACS ACR1252 1S CL Reader PICC 0", "M");
            lblNroSerieActual.Text = NumSerial.ToString();
        }

        private void btnGrabarNroSerie_Click(object sender, EventArgs e)
        {
            int NroSerieAGrabar = Convert.ToInt32(nudNroSerieAGrabar.Value);
            bool Grabado;
            bool Borrar_IUCode = false;

            // The designer already limits the spinner to 1 through 2, so the else branch is
            // reached only if those bounds change.
            if (NroSerieAGrabar == 1 | NroSerieAGrabar == 2)
            {
                Grabado = LectorPCSC.grabarNroSerie(NroSerieAGrabar, Borrar_IUCode);
                if (Grabado)
                {
                    MessageBox.Show("Se grabó el numero de serie correctamente");
                }
                else
                {
                    MessageBox.Show("ERROR al grabar el numero de serie");
                }
            }
            else
            {
                MessageBox.Show("Debe elegir 1 o 2 para grabar el numero de serie");
            }
        }

        private void btnCerrar_Click(object sender, EventArgs e)
        {
            this.Close();
        }



    }
}
