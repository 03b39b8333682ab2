/*
 * Starts the application: it requires exactly six command-line arguments, builds the database
 * connection entity from them, and runs the remittance processing form with the company id and
 * that entity.
 */
using System;
using System.Windows.Forms;

namespace FentaTro
{
    static class Program
    {
        /// <summary>
        /// Punto de entrada principal para la aplicación.
        /// </summary>
        [STAThread]
        static void Main(string[] pParametros)
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);

            // Any count other than six only shows the usage message, and Main returns without
            // opening a form.
            if (pParametros.Length != 6)
            {
                MessageBox.Show("FALTAN PARAMETROS. Parametros: Id_Empresa, Servidor\\Instancia_Base_Datos, Nombre_Base_Datos, Nombre_Base_Datos_Master, Usuario_BD, Password_BD");
            }
            else
            {
                int id_Empresa;
                CapaEntidades_COTWs.ConexionMSSQL ObjEntidadMSSQL = new CapaEntidades_COTWs.ConexionMSSQL();

                // The first argument must be an integer text, because Convert.ToInt32 throws on
                // anything else.
                id_Empresa = Convert.ToInt32(pParametros[0]);
                ObjEntidadMSSQL.Instancia = pParametros[1];
                ObjEntidadMSSQL.BaseDatos = pParametros[2];
                ObjEntidadMSSQL.BaseDatosMaster = pParametros[3];
                ObjEntidadMSSQL.Usuario = pParametros[4];
                ObjEntidadMSSQL.Password = pParametros[5];

                Application.Run(new frmProcesarRemitos(id_Empresa, ObjEntidadMSSQL));
            }            
        }
    }
}
