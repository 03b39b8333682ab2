using System.Drawing;

namespace Clarion.Controls
{
	/// <summary>
	/// Class ClaAT.
	/// </summary>
	public class ClaAT
	{ 
		private int m_x;
		private int m_y;
		private int m_width;
		private int m_height;

		public ClaAT(
			[ClaDefaultValueAttribute(-1)]
			int x, // Design-time default value 
			[ClaDefaultValueAttribute(-1)]
			int y, // Design-time default value 
			[ClaDefaultValueAttribute(-1)]
			int wd, // Design-time default value 
			[ClaDefaultValueAttribute(-1)]
			int ht) // Design-time default value 
		{
			m_x = x;
			m_y = y;
			m_width = wd;
			m_height = ht;
		}

		public int x
		{
			get{return m_x;}
			set{m_x = value;}
		}

		public int y
		{
			get{return m_y;}
			set{m_y = value;}
		}

		public int width
		{
			get{return m_width;}
			set{m_width = value;}
		}
		
		public int height
		{
			get{return m_height;}
			set{m_height = value;}
		}
	}

	/// <summary>
	/// Class ClaCOLOR.
	/// </summary>
	public class ClaCOLOR
	{
		int m_color;
		int m_selectedFore = -1; //text
		int m_selectedBack = -1; //background
		
		public ClaCOLOR(
			[ClaDefaultValueAttribute(-1)]
			int color, // Design-time default value 
			[ClaDefaultValueAttribute(-1)]
			int selectedFore, // Design-time default value 
			[ClaDefaultValueAttribute(-1)]
			int selectedBack) // Design-time default value 
		{
			m_color = color;
			m_selectedFore = selectedFore;
			m_selectedBack = selectedBack;
		}

		public int color
		{
			get{return m_color;}
			set{m_color = value;}
		}

		public int selectedFore
		{
			get{return m_selectedFore;}
			set{m_selectedFore = value;}
		}

		public int selectedBack
		{
			get{return m_selectedBack;}
			set{m_selectedBack = value;}
		}

		//Transform a Clarion System Color to a .NET Color
		public static System.Drawing.Color GetColor(int color)
		{
			if ((uint)color >= 0x80000000 && (uint)color <= (0x80000000 + 20))
			{
				return ColorTranslator.FromWin32(color);
			}
			// For example 0x0000FF gives pure red and 0xFF0000 pure blue.
			int red = color & 0xff;
			int green = (color >> 8) & 0xff;
			int blue = (color >> 16) & 0xff;

			return Color.FromArgb(red, green, blue);
		}

		/// <summary>
		/// Packs red into the low byte, then green, then blue, the reverse of GetColor; alpha is
		/// dropped.
		/// </summary>
		public static int FromColor(Color color)
		{
			int ncolor = color.R + (color.G << 8) + (color.B << 16);

			return ncolor;	
		}
	}
}
