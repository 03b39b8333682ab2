/*
 * Drawing and formatting helpers for list rendering. They trim a rectangle, paint a 3D border with
 * light top-left and dark bottom-right edges, and format a cell after turning a null value into
 * text.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Clarion.Windows.Forms
{
	internal static class Utils
	{
		/// <summary>
		/// For example, X 10 and Width 100 trimmed by 3 give X 13 and Width 97.
		/// </summary>
		public static void LeftTrimRectangle(ref	Rectangle rect, int width)
		{
			// shift rect so its left edge is cleared from borders
			rect.X += width;
			rect.Width -= width;
		}

		public static void DrawBorder3D(Graphics g, Rectangle r, Border3DStyle style, Color color)
		{
			if (r.IsEmpty)
				return;
			using (Brush b = new SolidBrush(color))
			using (Pen p = new Pen(ControlPaint.Light(color)))
			using (Pen p1 = new Pen(ControlPaint.Dark(color)))
			{

				switch (style)
				{
					case Border3DStyle.RaisedInner:
						g.FillRectangle(b, r);

						// Right and Bottom lie one pixel past the filled area, so shrinking by one
						// keeps the edge lines inside it. Styles other than these two draw
						// nothing.
						r.Width -= 1;
						r.Height -= 1;

						g.DrawLine(p, r.Left, r.Top, r.Right, r.Top);
						g.DrawLine(p, r.Left, r.Top, r.Left, r.Bottom);

						g.DrawLine(p1, r.Left, r.Bottom, r.Right, r.Bottom);
						g.DrawLine(p1, r.Right, r.Top, r.Right, r.Bottom);
						break;
					case Border3DStyle.Flat:
						g.FillRectangle(b, r);
						break;
				}
			}
		}

		public static string FormatDataValue(object objValue, string picture, BaseDataListColumn column)
		{
			string text = null;
			if (objValue == null || objValue is System.DBNull)
			{
				// A text column shows NullValueText or, in the other mode, a default instance from
				// the property type's parameterless constructor, formatted with the picture. If no
				// such constructor is found, objValue stays null and the method returns null.
				BaseTextListColumn tc = column as BaseTextListColumn;
				if (tc != null)
				{
					if (tc.ShowNullsAs == ListColumnShowNulls.NullValueText)
						text = tc.NullValueText;
					else
					{
						System.Type type = tc.PropertyDescriptor.PropertyType;
						if (type != null)
						{
							System.Reflection.ConstructorInfo info = type.GetConstructor(new Type[] { });
							if (info != null)
								objValue = info.Invoke(new object[] { });
						}
					}
				}
				else
					text = string.Empty;
			}
			if (objValue != null && !(objValue is System.DBNull))
				text = ClaFormat.Format(objValue, picture);
			// Formatted text and NullValueText are trimmed at both ends.
			if (text != null)
				text = text.Trim();
			return text;
		}
	}
}
