// The program's image resources. The original pictures are not in the project, so each one is a
// blank placeholder bitmap made here, with the names the forms use.
using System.Drawing;

namespace RenraVex.Properties
{
    internal class Resources
    {
        private static Bitmap Blank(int ancho, int alto)
        {
            Bitmap bmp = new Bitmap(ancho, alto);
            using (Graphics g = Graphics.FromImage(bmp))
                g.Clear(Color.Transparent);
            return bmp;
        }

        internal static Bitmap icono_cancelar
        {
            get { return Blank(16, 16); }
        }

        internal static Bitmap icono_impresora
        {
            get { return Blank(16, 16); }
        }

        internal static Bitmap talvivex_fondo_piedra1
        {
            get { return Blank(32, 32); }
        }
    }
}
