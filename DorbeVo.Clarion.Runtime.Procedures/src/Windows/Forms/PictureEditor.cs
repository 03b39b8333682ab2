/*
 * Defines a dialog form for editing a formatting picture string such as @N20, @D6 or @T4, plus a
 * small name prompt used when saving a picture to a pool. The text in pictureText is the single
 * source: OnPictureTextChanged classifies it with IsValidPicture, shows the sample built by
 * GetPictureText, picks the matching property panel and fills its controls. Each control handler
 * goes the other way and rebuilds the text through a Make method. uiUpdateState tells each side to
 * ignore the events the other causes, so the two directions never loop. With a file name, an XML
 * pool of named pictures is loaded at construction, changed in memory by Save As and Delete, and
 * written only when OK is pressed, while the last position and size are kept in static fields for
 * the next dialog.
 */
#pragma warning disable 0219
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using System.Text.RegularExpressions;
using System.Xml;
using System.IO;

namespace Clarion.Windows.Forms
{
	/// <summary>
	/// Edits a picture either as text or through the panel for its type; uiUpdateState keeps the
	/// two in step. With a file name it also loads and saves a pool of named pictures.
	/// </summary>
	public class PictureEditor : System.Windows.Forms.Form
	{
		#region PESaveAsDlg class

		/// <summary>
		/// Asks for a pool name. The caller passes the existing names upper-cased. OK closes only
		/// for a non-empty name and, for a duplicate, after a confirmed overwrite.
		/// </summary>
		public class PESaveAsDlg : System.Windows.Forms.Form
		{
			private System.Windows.Forms.Label label1;
			private System.Windows.Forms.TextBox m_txtName;
			private System.Windows.Forms.Button m_btnAccept;
			private System.Windows.Forms.Button m_btnCancel;
			/// <summary>
			/// Required designer variable.
			/// </summary>
			private System.ComponentModel.Container components = null;

			/// <summary>
			/// Returns the name exactly as typed. Only the duplicate check upper-cases it, so the
			/// caller can store the user's own case.
			/// </summary>
			public string PictureName
			{
				get { return m_txtName.Text; }
			}

			/// <summary>
			/// Names already in the pool, upper-cased by the caller. The dialog only reads this
			/// list, and only when OK is clicked.
			/// </summary>
			private System.Collections.ArrayList m_ComboList;

			public PESaveAsDlg(System.Collections.ArrayList lst)
			{
                // The list is kept by reference and read only when OK is clicked.
                m_ComboList = lst;
				ShowInTaskbar = false;
				InitializeComponent();
			}

			/// <summary>
			/// Clean up any resources being used.
			/// </summary>
			protected override void Dispose( bool disposing )
			{
				if( disposing )
				{
					if (components != null)
					{
						components.Dispose();
					}
				}
				base.Dispose( disposing );
			}

			#region Windows Form Designer generated code
			/// <summary>
			/// Required method for Designer support - do not modify
			/// the contents of this method with the code editor.
			/// </summary>
			private void InitializeComponent()
			{
			    this.m_btnCancel = new System.Windows.Forms.Button();
			    this.label1 = new System.Windows.Forms.Label();
			    this.m_txtName = new System.Windows.Forms.TextBox();
			    this.m_btnAccept = new System.Windows.Forms.Button();
			    this.SuspendLayout();
			    // 
			    // m_btnCancel
			    // 
			    this.m_btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			    this.m_btnCancel.Location = new System.Drawing.Point(184, 48);
			    this.m_btnCancel.Name = "m_btnCancel";
			    this.m_btnCancel.Size = new System.Drawing.Size(72, 23);
			    this.m_btnCancel.TabIndex = 3;
			    this.m_btnCancel.Text = "&Cancel";
			    // 
			    // label1
			    // 
			    this.label1.Location = new System.Drawing.Point(8, 8);
			    this.label1.Name = "label1";
			    this.label1.Size = new System.Drawing.Size(112, 16);
			    this.label1.TabIndex = 0;
			    this.label1.Text = "&Save this picture as:";
			    // 
			    // m_txtName
			    // 
			    this.m_txtName.Location = new System.Drawing.Point(8, 24);
			    this.m_txtName.Name = "m_txtName";
			    this.m_txtName.Size = new System.Drawing.Size(248, 20);
			    this.m_txtName.TabIndex = 1;
			    this.m_txtName.Text = "";
			    this.m_txtName.TextChanged += new System.EventHandler(this.m_txtName_TextChanged);
			    // 
			    // m_btnAccept
			    // 
			    this.m_btnAccept.DialogResult = System.Windows.Forms.DialogResult.None;
			    this.m_btnAccept.Location = new System.Drawing.Point(112, 48);
			    this.m_btnAccept.Name = "m_btnAccept";
			    this.m_btnAccept.Size = new System.Drawing.Size(72, 23);
			    this.m_btnAccept.TabIndex = 2;
			    this.m_btnAccept.Text = "&OK";
			    this.m_btnAccept.Enabled = false;
			    this.m_btnAccept.Click += new System.EventHandler(this.m_btnAccept_Click);
			    // 
			    // PESaveAsDlg
			    // 
			    this.AcceptButton = this.m_btnAccept;
			    this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			    this.CancelButton = this.m_btnCancel;
			    this.ClientSize = new System.Drawing.Size(264, 80);
			    this.Controls.Add(this.m_btnCancel);
			    this.Controls.Add(this.m_btnAccept);
			    this.Controls.Add(this.m_txtName);
			    this.Controls.Add(this.label1);
			    this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
			    this.MaximizeBox = false;
			    this.MinimizeBox = false;
			    this.ShowIcon = false;
			    this.Name = "PESaveAsDlg";
			    this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			    this.Text = "Save picture to pool";
			    this.TopMost = true;
			    this.ResumeLayout(false);
			}
			#endregion

			/// <summary>
			/// OK follows the text. The designer starts it disabled, and any non-empty text, even
			/// spaces alone, enables it.
			/// </summary>
			private void m_txtName_TextChanged(object sender, System.EventArgs e)
			{
				if (m_txtName.Text!=string.Empty)
					m_btnAccept.Enabled = true;
				else
					m_btnAccept.Enabled = false;
			}

			/// <summary>
			/// The accept button's DialogResult is None in the designer, so a click does not close
			/// the dialog by itself; this handler alone decides whether it closes.
			/// </summary>
			private void m_btnAccept_Click(object sender, System.EventArgs e)
			{
				// The list holds upper-case names, so the typed name is upper-cased for a
				// case-insensitive check.
				if (m_txtName.Text != string.Empty &&
					m_ComboList.Contains(m_txtName.Text.ToUpper()))
					if (MessageBox.Show("Picture label already exists. Overwrite?",
										"Warning",
										MessageBoxButtons.YesNo,
										MessageBoxIcon.Asterisk)!=DialogResult.Yes)
					{
						// Declining the overwrite keeps the dialog open for another name.
						DialogResult = DialogResult.None;
						m_btnAccept.DialogResult = DialogResult.None;
						return;
					}
				// Setting DialogResult on a form shown modally ends ShowDialog with that result;
				// the button's result and Close are set as well.
				DialogResult = DialogResult.OK;
				m_btnAccept.DialogResult = DialogResult.OK;
				Close();
			}
		}

		#endregion

		#region private helpers classes and its functions
		
		/// <summary>
		/// Wraps one Picture element of the pool document. Name and value are read from its
		/// attributes on each access.
		/// </summary>
		private class ComboBoxItem
		{
			/// <summary>
			/// The element stays inside the pool document, so removing it through this reference in
			/// DeleteComboItem also drops it from what SavePicturePool writes.
			/// </summary>
			private XmlNode m_node;

			public XmlNode Node
			{
				get { return m_node; }
			}
		
			#region ctor
		
			/// <summary>
			/// The node is not checked. A node with no attributes still lists, with an empty name.
			/// </summary>
			public ComboBoxItem(XmlNode node)
			{
				m_node = node;
			}
        
			#endregion

			#region Properties

			public string Name
			{
				get 
				{
					// A missing attribute throws NullReferenceException here and reads as an empty
					// string.
					try {return Node.Attributes["name"].Value.ToString();}
					catch {return string.Empty;}
				}
			}

			/// <summary>
			/// Read the same way as Name. poolCombo_SelectedIndexChanged copies this into
			/// pictureText, so an entry with no value attribute loads an empty picture.
			/// </summary>
			public string Value
			{
				get 
				{
					try {return Node.Attributes["value"].Value.ToString();}
					catch {return string.Empty;}
				}
			}

			#endregion

			#region Overrides

			/// <summary>
			/// The combo displays items through ToString, so entries are listed by name.
			/// </summary>
			public override string ToString()
			{
				return Name;
			}

			#endregion
		}

		#endregion

		#region user's interface
		
		/// <summary>
		/// Classifies a picture by the first pattern it matches, in this order. Returns None when
		/// nothing matches or a number is out of range.
		/// </summary>
		public static PictureType IsValidPicture(string pictureText)
		{
			Match match;

			// If a '(' is captured as cazzoPar, a closing ')' is required at the end; otherwise
			// only an optional trailing '-' is allowed. If a '.' follows the size directly
			// (cazzoDot), the decimal separator becomes optional, so @N10.2 is accepted. Without
			// it, a decimal part needs its own '.', '`' or 'v'.
			match = Regex.Match(pictureText, @"^@N(\$|(~[^~]*?~))?(-|(?<cazzoPar>\())?(0|_|\*)?[0-9]+(-|_|(?<cazzoDot>\.))?(?(cazzoDot)((v|`|\.)?[0-9]+)|((v|`|\.)[0-9]+))?(\$|~[^~]*?~)?(?(cazzoPar)\)|-?)B?$",
				RegexOptions.IgnoreCase);
			if (match.Success) return PictureType.NumericCurrency;

			// Scientific form: width digits, one of '.', '_' or '`', an optional second '.', the
			// leading-digit count, then an optional B. For @E12.1, n is 12 and d is 1, and 1 is
			// within 12-7, so the result is Scientific.
			match = Regex.Match(pictureText, @"^@E(?<numa>[0-9]+)(\.|_|`)\.?(?<numb>[0-9]+)B?$",
				RegexOptions.IgnoreCase);
			if (match.Success)
			{
				int n, d;
				try
				{
					// Result expands each named group to the digits it matched.
					n = int.Parse(match.Result("${numa}"));
					d = int.Parse(match.Result("${numb}"));
				}
				catch (Exception)
				{
					return PictureType.None;
				}
				// The total width n must be 8 to 255, and the digits after the separator at most
				// n-7, matching the seven fixed places GetPictureText reserves. Digit strings too
				// long for int fail to parse and give None.
				if (n < 8 || n > 255 || d > n - 7) return PictureType.None;
				return PictureType.Scientific;
			}

			// Sizes above 255, or too long for int, give None.
			match = Regex.Match(pictureText, @"^@S(?<size>\d+)$",
				RegexOptions.IgnoreCase);
			if (match.Success)
			{
				int val;
				try
				{
				    val = int.Parse(match.Result("${size}"));
				}
				catch (Exception)
				{
					return PictureType.None;
				}
				if (val < 0 || val > 255)
					return PictureType.None;
				return PictureType.String;
			}

			// The format number must be 1 to 18. An optional range after '<' or '>' must be 0 to
			// 99, and its digits may be absent.
			match = Regex.Match(pictureText, @"^@D(0|\*)?(?<num>([1-9][0-9]?))(\.|`|-|_)?((<|>)(?<range>[0-9]*))?B?$",
				RegexOptions.IgnoreCase);
			if (match.Success)
			{
				int val;
				try
				{
					val = int.Parse(match.Result("${num}"));
				}
				catch (Exception)
				{
					return PictureType.None;
				}
				if (val < 1 || val > 18)
					return PictureType.None;
				// An unmatched range group expands to an empty string, so @D6< and @D6 both skip
				// the range check and give Date.
				string sub = match.Result("${range}");
				if (sub!=null && sub.Length > 0)
				{
					try
					{
					    val = int.Parse(sub);
					}
					catch (Exception)
					{
						return PictureType.None;
					}
					if (val < 0 || val > 99)
						return PictureType.None;
				}
				return PictureType.Date;
			}

			// Time form: an optional '0', one format digit from 1 to 8, an optional separator and
			// an optional B. @T9 and @T10 give None.
			match = Regex.Match(pictureText, @"^@T0?[1-8](\.|`|-|_)?B?$",
				RegexOptions.IgnoreCase);
			if (match.Success) return PictureType.Time;
			
			// Pattern and key forms are matched without IgnoreCase, so the closing letter must
			// have the same case as the opening one. @P##p matches neither form.
			match = Regex.Match(pictureText, @"^@P[^P]*P(B|b)?$");
			if (match.Success) return PictureType.Pattern;

			match = Regex.Match(pictureText, @"^@p[^p]*p(B|b)?$");
			if (match.Success) return PictureType.Pattern;

			match = Regex.Match(pictureText, @"^@K[^K]*K(B|b)?$");
			if (match.Success) return PictureType.Key;

			match = Regex.Match(pictureText, @"^@k[^k]*k(B|b)?$");
			if (match.Success) return PictureType.Key;
			
			// An empty string fails every pattern and also gives None.
			return PictureType.None;
		}
		
		public static UInt16 FieldSize(string pictureString)
		{
			// Forwards to CGroupBuffer.FieldSize and returns its result unchanged.
			return CGroupBuffer.FieldSize( pictureString );
		}

		static private UInt16 ScientificPictureSize( string pictureString )
		{
			// The argument is the text after the type letter, so it starts with the width digits.
			int i = 0;
			// The text must start with a digit, or UInt16.Parse throws. Reading stops at the first
			// non-digit, so "12.1" gives 12.
			UInt16 sizeValue = UInt16.Parse(pictureString.Substring(i++,1));
			while ( i < pictureString.Length && Char.IsDigit(pictureString,i) )
				sizeValue = (UInt16)(sizeValue*10 + UInt16.Parse(pictureString.Substring(i++,1)));

			return sizeValue;
		}
		
		static private UInt16 NumericPictureSize( string pictureString )
		{
			// specSize sums the places taken by symbols; valSize, added at the end, is the
			// declared size.
			UInt16 specSize = 0;
			int i = 0;
			
			// AdjustForCurrency gets the index and the running size by reference, so any currency
			// it steps over or counts carries into the checks below.
			CGroupBuffer.AdjustForCurrency(pictureString, ref i, ref specSize);
			
			// A character must exist at i; text that ends here throws IndexOutOfRangeException.
			if ( pictureString[i] == '-' )
			{
				specSize++; // - Symbol
				i++;
			}
			else if ( pictureString[i] == '(' )
			{
				specSize += 2; // () symbols
				i++;
			}

			// A '*' or '_' fill flag takes no place in the field and is stepped over.
			if ( pictureString[i] == '*' )
				i++;
			else if ( pictureString[i] == '_' )
				i++;

			// A '0' fill flag is not skipped. It is read as a leading digit and adds nothing, so
			// "012" counts as 12.
			UInt16 valSize = UInt16.Parse(pictureString.Substring(i++,1));
			while ( i < pictureString.Length && Char.IsDigit( pictureString,i ) )
				valSize = (UInt16)(valSize*10 + UInt16.Parse(pictureString.Substring(i++,1)));

			// For "(10", with the currency step leaving i and specSize at 0, the bracket adds 2
			// and the digits add 10, so the result is 12.
			specSize += valSize;

			return specSize;
		}

		static public UInt16 PictureSize( string pictureString )
		{
			// At least a type letter and one more character are needed.
			if (pictureString.Length < 2)
				throw new System.ArgumentException("String Picture too small");

			// The leading '@' is optional. D, P, T and any other type report a fixed size of 10.
			int ind = (pictureString[0] == '@') ? 1 : 0;
			// The type letter is upper-cased, so "@n12" and "N12" are read like "@N12". E and N
			// are measured by the helpers on the text after the letter.
			switch (Char.ToUpper(pictureString[ind]))	
			{
                case 'D':
                    return 10;
				case 'E':
					return ScientificPictureSize(pictureString.Substring(ind+1));
				case 'N':
					return NumericPictureSize(pictureString.Substring(ind+1));
				case 'P':
                    return 10;
				case 'S':
					// Everything after S must be digits, or UInt16.Parse throws.
					return UInt16.Parse(pictureString.Substring(ind + 1));
				case 'T':
                    return 10;
				default:
					return 10;
			}
		}

		/// <summary>
		/// Builds the sample mask shown under Example. Returns an empty string when the picture
		/// cannot be laid out.
		/// </summary>
		public static string GetPictureText(string PictureString)
		{
			// Stays empty for a null or empty picture, or for any type letter the branches below
			// do not handle, and is then returned as it is at the end.
			string output = "";
			if (!String.IsNullOrEmpty(PictureString))
			{
				// Parsing uses this upper-cased copy, but the String, Pattern and Key branches cut
				// their text from the original PictureString. That way the case of a pattern or
				// template is kept in the sample.
				string pstr = PictureString.ToUpper();
				// A trailing B (blank when zero) does not change the sample and is dropped before
				// parsing.
				char[] PictureToParse = (pstr[pstr.Length-1] == 'B') ?
					pstr.Substring(0, pstr.Length-1).ToCharArray() :
					pstr.ToCharArray();

				// at least 3 character
				if (PictureToParse.Length == 2)
					return "";

				// Text that does not start with '@' has no sample.
				if (PictureToParse[0] == '@')
				{
					if (PictureToParse[1] == 'S')	// String type
					{
						try
						{
							// The sample is one '$' per character; for example, @S5 gives "$$$$$".
							// Any non-digit after @S gives an empty sample.
							string numstr = PictureString.Substring(2);
							int lenStr = int.Parse(numstr);
							for (int i=0;i<lenStr;output = output + '$',i++);
							return output;
						}
						catch (System.Exception) 
						{
							return "";
						}                      
					}

					if (PictureToParse[1] == 'N')	// Numeric and Currency type
					{
						// Numeric and Currency type
						#region Nemeric picture
						int index = 2;
						// symPrefix holds "-" once a minus is found, and strCurrency holds the
						// symbol from either end. PreCr marks a leading currency, SufPr a minus
						// written before the digits, and PrePr an opening bracket.
						string symPrefix = "";
						string strCurrency = "";
						bool PreCr=false, SufPr=false, PrePr=false;
						
						// check if we have a prefix
						if ( PictureToParse[index] == '$' ||
							PictureToParse[index] == '~' )
						{
							// prefix currency found
							if (index==2)
								PreCr = true;
							if (PictureToParse[index] == '$')
							{
								strCurrency = "$";
								index++;
							}
							else if (PictureToParse[index] == '~')
							{
								// index and ind both move past the opening '~'. The loop gathers
								// the symbol up to the closing '~' and leaves ind just after it.
								// The text is upper-cased, so ~eur~ gives "EUR".
								int ind = index = index + 1;
								strCurrency = "";
								for (; ind < PictureToParse.Length-1; ind++)
								{
									if (PictureToParse[ind] != '~')
										strCurrency = strCurrency + PictureToParse[ind];
									else
									{
										ind++;
										break;
									}
								}
								index = ind;
							}
							// A '-' right after a leading currency puts the minus between the
							// symbol and the digits.
							if (PictureToParse[index] == '-')
								SufPr = true;
						}

						// An opening bracket is written in the prefix and, through PrePr, a
						// closing one in the suffix. Both count against the width.
						if (PictureToParse[index] == '(')
						{
							PrePr = true;
							index++;
						}
					
						// A ')' at this point is stepped over and has no effect on the sample.
						if (PictureToParse[index] == ')')
						{
							index++;
						}

						// A minus at index 2 has nothing before it and is written in the prefix.
						// After a '(' it is only recorded in symPrefix and written in the suffix.
						if (PictureToParse[index] == '-')
						{
							if (index==2)
								SufPr = true;
							symPrefix = "-";
							index++;
						}

						// leadChar fills unused integer places, and indicators separates groups of
						// three; by default they are '<' and ','. A '0' flag gives '#' for both,
						// '*' gives '*' for both, and '_' gives '<' for both, so the group
						// separator is shown as '<' too.
						char leadChar = '<', indicators = ',';
						if ( PictureToParse[index] == '0')
						{
							leadChar = '#';
							indicators = '#';
							index++;
						}
						else if ( PictureToParse[index] == '*' )
						{
							leadChar = '*';
							indicators = '*';
							index++;
						}
						else if ( PictureToParse[index] == '_' )
						{
							leadChar = '<';
							indicators = '<';
							index++;
						}

						// Nothing left after the flags means no size, so there is no sample.
						if (PictureToParse.Length <= index)
							return "";

						int val = 0;
						string valb = "";
						// The size digits are read here. An empty run makes Parse throw and gives
						// an empty sample.
						while ( index < PictureToParse.Length && Char.IsDigit(PictureToParse[index]) )
							valb = valb + PictureToParse[index++];
						
						try
						{
							val = int.Parse(valb);
						}
						catch (System.Exception)
						{
							return "";
						}

						char decChar = '.';
						// The character after the size sets the group character; a second one, if
						// at least two characters remain, sets the decimal character. For @N10.2
						// only ".2" is left, so the single '.' becomes the group character,
						// decChar stays '.', and 2 is read below as the decimal count.
						if (PictureToParse.Length-1 >= index)
						{
							if (PictureToParse[index] == '.')
							{
								indicators = '.';
								index++;
							}
							else if (PictureToParse[index] == '_')
							{
								indicators = '<';
								index++;
							}
							else if (PictureToParse[index] == '-')
							{
								indicators = ',';
								index++;
							}
							else if (PictureToParse[index] == '`')
							{
								// '`' swaps the roles: '.' separates groups and ',' marks the
								// decimals.
								indicators = '.';
								decChar = ',';
								index++;
							}
							else if (PictureToParse[index] == 'v' ||
								PictureToParse[index] == 'V')
							{
								// 'v' shows '#' where the decimal character goes.
								decChar = '#';
								index++;
							}

							if (PictureToParse.Length-1 > index)
							{
								if (PictureToParse[index] == '.')
								{
									decChar = '.';
									index++;
								}
								else if (PictureToParse[index] == '`')
								{
									decChar = ',';
									index++;
								}
								else if (PictureToParse[index] == 'v' ||
									PictureToParse[index] == 'V')
								{
									decChar = '#';
									index++;
								}
							}
						}

						int numDec = 0;
						string numDecstr = "";
						// Decimal digits follow. If there are none, the count is 0 and the sample
						// has no decimal part.
						if (PictureToParse.Length > index)
						{
							while ( index < PictureToParse.Length && Char.IsDigit(PictureToParse[index]) )
								numDecstr = numDecstr + PictureToParse[index++];
							try
							{
								if (numDecstr == String.Empty)
									numDec = 0;
								else
									numDec = int.Parse(numDecstr);
							}
							catch (System.Exception)
							{
								return "";
							}
						}

						// A trailing '-' clears SufPr, so the minus is written after the digits
						// together with the closing bracket and trailing currency.
						if (PictureToParse.Length > index && PictureToParse[index] == '-')
						{
							SufPr = false;
							symPrefix = "-";
							index++;
						}

						// A currency after the number leaves PreCr false, so it is written in the
						// suffix.
						if (PictureToParse.Length > index)
						{
							if (PictureToParse[index] == '$' ||
								PictureToParse[index] == '~')
							{
								if (PictureToParse[index] == '$')
								{
									strCurrency = "$";
									index++;
								}
								else if (PictureToParse[index] == '~')
								{
									int ind = index = index + 1;
									strCurrency = "";
									for (; ind < PictureToParse.Length-1; ind++)
									{
										if (PictureToParse[ind] != '~')
											strCurrency = strCurrency + PictureToParse[ind];
										else
										{
											ind++;
											break;
										}
									}
									index = ind;
								}
							}
						}

						// The prefix order is currency, minus, '('. The suffix built below is ')',
						// minus, then a trailing currency.
						if (PreCr)
							output = output + strCurrency;

						if (SufPr)
							output = output + symPrefix;

						if (PrePr)
							output = output + '(';
					
						string czzo = "";
						// This is the width left for the integer part: the size, less the currency
						// symbol, one for a minus, two for brackets, and the decimal digits plus
						// their separator. A negative result means the size cannot hold the
						// symbols and decimals, and the sample is empty.
						int nsh = val - strCurrency.Length - 
							((symPrefix == "-")?1:0) -
							((PrePr)?2:0) -
							((numDec>0)?(numDec+1):0);
						if (nsh < 0)
							return String.Empty;

						// Integer positions come in groups of four: three digits and a separator.
						// For @N20, nsh is 20, dig is 0 and cod is 5. That gives four "<<<,"
						// groups and a final "<<#", 19 characters in all.
						int dig = nsh % 4, cod = nsh / 4;

						if ( dig != 0 || cod != 0 )
						{
							// The dig leftover places come first: dig-1 fill characters, then a
							// group separator when full groups follow, or '#' when none do. For
							// nsh 3, dig is 3 and cod is 0, giving "<<#".
							if ( dig != 0 )
							{
								// add remaning char 
								for ( int i=0; i < dig-1; i++ )
									czzo = czzo + leadChar;

								if ( cod != 0 )
									czzo = czzo + indicators;
								else
									czzo = czzo + "#";
							}

							if ( cod != 0 )
							{
								// Each full group but the last is three fill characters and a
								// separator. The last group ends in '#', so the units place always
								// shows a digit.
								for ( int i=0; i < cod-1; i++ )
								{
									czzo = czzo + leadChar + leadChar + leadChar + indicators;
								}
								czzo = czzo + leadChar + leadChar + "#";
							}
						}
						// For @N10.2, nsh is 10-3 = 7, so dig is 3 and cod is 1, giving "<<." then
						// "<<#"; the decimals add ".##". np then adds one '<', for "<<<.<<#.##",
						// 10 wide.
						if ( numDec > 0 )
						{
							czzo = czzo + decChar;
							for ( int i=0; i < numDec; i++ )
								czzo = czzo + "#";
						}

						// The suffix mirrors the prefix: ')' if bracketed, a minus not already
						// written before the digits, and a currency not already written in front.
						string checks = "";

						if (PrePr)
							checks = checks + ')';

						if (!SufPr && symPrefix == "-")
							checks = checks + symPrefix;

						if (!PreCr && strCurrency.Length > 0)
							checks = checks + strCurrency;

						// At most one leading character fills a slot left after the groups. For
						// @N20, np is 1, so the sample is "<<<<,<<<,<<<,<<<,<<#", 20 wide.
						int np = val - output.Length - czzo.Length - checks.Length;
						output = output + ((np > 0)?leadChar.ToString():"") +
							czzo + checks;

						return output;

						#endregion
					}

					if (PictureToParse[1] == 'D')	// Date type
					{
						// outSep is '/' unless the picture gives a separator. lChar follows the
						// fill flag: '0' shows '#', '*' shows '*', and no flag shows '<'.
						char outSep = '/';
						char lChar = '<';
						int index = 2;
						if (PictureToParse[2] == '0')
						{index++; lChar = '#';}
						else if (PictureToParse[2] == '*')
						{index++; lChar = '*';}
						// Only one format digit is switched on; formats 10 to 18 arrive as '1'
						// followed by their second digit.
						switch (PictureToParse[index])
						{
							case '1': //mm/dd/yy
							{
						        // @D1 alone gives "<#/##/##".
						        if (PictureToParse.Length == index+1)
						        {
								    if (lChar == '*')
										return "**" + outSep + "**" + outSep + "****";
									else
										return lChar + "#" + outSep + "##" + outSep + "##";
						        }
								else
								{
								    // A second digit selects one of formats 10 to 18, and the
								    // character after it is the separator.
								    if (Char.IsDigit(PictureToParse[index+1]))
									{
										// The separator is the character after the two digits and
										// is shown as written, so @D10- gives "####-##-##".
										if (PictureToParse.Length > index+2)
											outSep = PictureToParse[index + 2];
										switch (PictureToParse[index+1])
										{
											case '0': //yyyy/mm/dd
											{
												if (lChar == '*')
													return "****" + outSep + "**" + outSep + "**";
												else
													return "####" + outSep + "##" + outSep + "##";
											}
											case '1': //yymmdd
											{
												if (lChar == '*')
													return "******";
												else
													return "######";
											}case '2': //yyyymmdd
											{
												if (lChar == '*')
													return "********";
												else
													return "########";
											}
											case '3': //mm/yy
											{
												if (lChar == '*')
													return "**" + outSep + "**";
												else
													return "##" + outSep + "##";
											}
											case '4': //mm/yyyy
											{
												if (lChar == '*')
													return "**" + outSep + "****";
												else
													return "##" + outSep + "####";
											}
											case '5': //yy/mm
											{
												if (lChar == '*')
													return "**" + outSep + "**";
												else
													return "##" + outSep + "##";
											}
											case '6': //yyyy/mm
											{
												if (lChar == '*')
													return "****" + outSep + "**";
												else
													return "####" + outSep + "##";
											}
											case '7': //Windows Short
											{
												if (lChar == '*')
													return "**" + outSep + "**" + outSep + "****";
												else
													return "##" + outSep + "##" + outSep + "####";
											}
											case '8': //Windows Long
											{
												outSep = '<';
												// Windows Long maps an apostrophe to ',' and '_' to
												// '<'.
												if (PictureToParse.Length > index+2)
												{
													outSep = PictureToParse[index + 2];
													if (outSep == '\'')
														outSep = ',';
													else if (outSep == '_')
														outSep = '<';
												}
												if (lChar == '<')
													return "<#" + outSep + "<<<<<<<<<" + outSep + "####";
												else if (lChar == '#')
													return "##" + outSep + "#########" + outSep + "####";
												else
													return "**" + outSep + "*********" + outSep + "****";
											}
											// A second digit above 8 is not a format, so the
											// sample is empty.
											default:
												return "";
										}
									}
									else
									{
										// The character after the format digit is shown as the
										// separator exactly as written.
										if (PictureToParse.Length > index+1)
											outSep = PictureToParse[index+1];
										if (lChar == '*')
											return "**" + outSep + "**" + outSep + "****";
										else
											return lChar + "#" + outSep + "##" + outSep + "##";
									}
								}
							}
							case '2': //mm/dd/yyyy
							{
							    if (PictureToParse.Length > index+1)
									outSep = PictureToParse[index+1];
								if (lChar == '*')
									return "**" + outSep + "**" + outSep + "****";
								else
									return lChar + "#" + outSep + "##" + outSep + "####";
							}
							case '3': //mmm dd, yyyy
							{
								// Formats 3 and 4 default to ',' after the day, and any separator
								// written in the picture replaces it.
								outSep = ',';
							    if (PictureToParse.Length > index+1)
									outSep = PictureToParse[index+1];
								if (lChar == '<')
									return "<<< <#" + outSep + "####";
								else if (lChar == '#')
									return "### ##" + outSep + "*####";
								else
									return "*** **" + outSep + "****";
							}
							case '4': //mmmmmmmmm dd, yyyy
							{
								outSep = ',';
							    if (PictureToParse.Length > index+1)
									outSep = PictureToParse[index+1];
								if (lChar == '<')
									return "<<<<<<<<<<<< <#" + outSep + "####";
								else if (lChar == '#')
									return "############ ##" + outSep + "####";
								else
									return "************ **" + outSep + "****";
							}
							case '5': //dd/mm/yy
							{
							    if (PictureToParse.Length > index+1)
									outSep = PictureToParse[index+1];
								if (lChar == '*')
									return "**" + outSep + "**" + outSep + "**";
								else
									return lChar + "#" + outSep + "##" + outSep + "##";
							}
							case '6': //dd/mm/yyyy
							{
							    if (PictureToParse.Length > index+1)
									outSep = PictureToParse[index+1];
								if (lChar == '*')
									return "**" + outSep + "**" + outSep + "****";
								else
									return lChar + "#" + outSep + "##" + outSep + "####";
							}
							case '7': //dd mmm yy
							{
								// Formats 7 and 8 default to '<' between the parts when no
								// separator is written.
								outSep = '<';
							    if (PictureToParse.Length > index+1)
									outSep = PictureToParse[index+1];
								if (lChar == '<')
									return "<#" + outSep + "<<<" + outSep + "##";
								else if (lChar == '#')
									return "##" + outSep + "###" + outSep + "##";
								else
									return "**" + outSep + "***" + outSep + "**";
							}
							case '8': //dd mmm yyyy
							{
								outSep = '<';
							    if (PictureToParse.Length > index+1)
									outSep = PictureToParse[index+1];
								if (lChar == '<')
									return "<#" + outSep + "<<<" + outSep + "####";
								else if (lChar == '#')
									return "##" + outSep + "###" + outSep + "####";
								else
									return "**" + outSep + "***" + outSep + "****";
							}
							case '9': //yy/mm/dd
							{
							    if (PictureToParse.Length > index+1)
									outSep = PictureToParse[index+1];
								if (lChar == '*')
									return "**" + outSep + "**" + outSep + "**";
								else
									return "##" + outSep + "##" + outSep + "##";
							}
							// A format digit outside 1 to 9 has no sample.
							default:
								return "";
						}
					}

					if (PictureToParse[1] == 'T') // Time
					{
					    // defSep starts at ':' and changes only for the separators listed below.
					    char defSep = ':';
						if (PictureToParse.Length == 2)
							return "";

						// The separator is read from the last character once B is gone. A digit
						// there keeps ':'.
						char outSep = PictureToParse[PictureToParse.Length-1];
						if (outSep == '.')
							defSep = '.';
						else if (outSep == '-')
							defSep = '-';
						else if (outSep == '_')
							defSep = '<';
						else if (outSep == '`')
							defSep = ',';

						// A '0' after @T shows the leading hour place as '#' instead of '<'. For
						// @T04. the result is "##.##.##".
						int index = 2;
						char lChar = '<';
						if (PictureToParse[index] == '0')
						{index++; lChar = '#';}
						switch (PictureToParse[index])
						{
					        case '1': //hh:mm
						    {
						        return lChar + "#" + defSep + "##";
					        }
							case '2': //hhmm
							{
								return lChar + "###";
							}
							case '3': //hh:mmXM
							{
								return lChar + "#" + defSep + "##XM";
							}
							case '4': //hh:mm:ss
							{
								return lChar + "#" + defSep + "##" + defSep + "##";
							}
							case '5': //hhmmss
							{
								return lChar + "#####";
							}
							case '6': //hh:mm:ssXM
							{
								return lChar + "#" + defSep + "##" + defSep + "##XM";
							}
							case '7': //Windows Short
							{
								return lChar + "#" + defSep + "##";
							}
							case '8': //Windows Long
							{
								return lChar + "#" + defSep + "##" + defSep + "##";
							}
							// An unknown format digit falls through the remaining checks to the
							// empty result.
							default:
								break;
						}
					}
                
					if (PictureToParse[1] == 'P') // Close return will contain the Pattern string
					{
						// The closing P is checked on the upper-cased copy, so a lowercase @p...p
						// works too. The text between the two letters is returned with B already
						// left out, so @P##-##PB gives "##-##".
						if (PictureToParse[PictureToParse.Length-1] == 'P')
							return PictureString.Substring(2, PictureToParse.Length-3);
						else
							return "";
					}
	
					if (PictureToParse[1] == 'K') // Close return will contain the Key-in string
					{
						if (PictureToParse[PictureToParse.Length-1] == 'K')
						{
							// The template between @K and K is cut from the original text, and the
							// length taken from the B-less copy keeps any trailing B out.
							string tmp = PictureString.Substring(2, PictureToParse.Length-3);
							int len = tmp.Length;
							StringBuilder str = new StringBuilder(len);

							int i = 0;
							// isChInKinToAccept is false only right after a backslash, so an
							// escaped special character is copied as itself.
							bool isChInKinToAccept = true;					
							for (; i < len; i++)
							{
								if (isChInKinToAccept)
								{
									if ( tmp[i] == '?' ||
										tmp[i] == '@' ||
										tmp[i] == '^' ||
										tmp[i] == '_')
									{
										// Look Up support char
										str.Append('<');
										isChInKinToAccept = true;
										continue;
									}
								}
								// '?', '@', '^' and '_' accept input and show as '<'. A backslash
								// is not shown and makes the next character literal, so @K\?#K
								// gives "?#".
								if ( tmp[i] == '\\' )
									isChInKinToAccept = false;
								else
								{
									str.Append(tmp[i]);
									isChInKinToAccept = true;
								}
							}
							return str.ToString();
						}
						else
							return "";
					}

					if ( PictureToParse[1] == 'E' )
					{
						int DecimDigit = 0;
						string DecimDigitstr = "";
						// The width digits come first. If there are none, Parse throws and the
						// sample is empty.
						int index = 2;
						while ( index < PictureToParse.Length && Char.IsDigit(PictureToParse[index]) )
							DecimDigitstr = DecimDigitstr + PictureToParse[index++];
                    
						try
						{
							DecimDigit = int.Parse(DecimDigitstr);
						}
						catch (System.Exception)
						{
							return "";
						}
                        
						// indicator is written before the fraction digits, and outputDec between
						// groups of three. ".." keeps '.' for both, a single '.' pairs '.' with
						// ',' groups, '`' gives ',' with '.' groups, and "_." gives '.' with '<'
						// groups.
						char outputDec = '.', indicator = ',';
						if (index == PictureToParse.Length)
							return String.Empty;
						if (PictureToParse[index] == '.')
						{
							indicator = '.';
							if (index + 1 == PictureToParse.Length)
								return String.Empty;
							if (PictureToParse[index + 1] == '.')
							{
								outputDec = '.';
								index++;
							}
							else
								outputDec = ',';
						}
						if (PictureToParse[index] == '`')
						{
							indicator = ',';
							outputDec = '.';
						}
						if (PictureToParse[index] == '_')
						{
							indicator = '.';
							if (index + 1 == PictureToParse.Length)
								return String.Empty;
							if (PictureToParse[index + 1] == '.')
							{
								outputDec = '<';
								index ++;
							}
						}

						// Steps past the separator. The rest must be only digits, the
						// leading-digit count, or the sample is empty.
						if ((index = index + 1) == PictureToParse.Length)
							return String.Empty;
						int NumDecDigit = 0;
						string NumDecDigitstr = "";
						for (; index < PictureToParse.Length; index++)
						{
							if (!Char.IsDigit(PictureToParse[index]))
								return String.Empty;
							NumDecDigitstr = NumDecDigitstr + PictureToParse[index];
						}
						try
						{
							NumDecDigit = int.Parse(NumDecDigitstr);
						}
						catch (System.Exception)
						{
							return "";
						}

						output = "-";
						// The digits before the decimal character are grouped in threes, separated
						// by outputDec. For example, 4 gives "#,###" when outputDec is ','.
						int e1 = NumDecDigit % 3, e2 = NumDecDigit / 3;
						if (e1 != 0 || e2 != 0)
						{
							if (e1 != 0)
							{
								for (int q = 0; q < e1; q++)
									output = output + '#';
								if (e2 != 0)
									output = output + outputDec;
							}
							if (e2 != 0)
							{
								for (int q = 0; q < e2-1; q++)
								{
									output = output + "###";
									output = output + outputDec;
								}
								output = output + "###";
							}
						}
						output = output + indicator;

						// Seven places go to the sign, the decimal character and the
						// five-character exponent. For @E12.1 there is one digit before the
						// decimal character and no group, so 12-1-7-0 = 4 digits follow it. The
						// sample is "-#.####E±###", 12 wide.
						int numCipher = DecimDigit - NumDecDigit - 7 - e2;
						for (int q = 0; q < numCipher; q++)
							output = output + '#';
						output = output + "E±###";
						return output;
					}
				}
			}
			return output;
		}
		
		/// <summary>
		/// The picture given to the constructor. OnOK replaces it with the accepted text, and
		/// Picture returns it.
		/// </summary>
		private string pictureString;
		/// <summary>
		/// Path of the pool file. Null or empty hides the pool controls and turns off loading and
		/// saving.
		/// </summary>
		private string fileName;
		public string Picture { get { return pictureString; } }
		public string FileName { get  { return fileName; } }
		private bool IsFileName() { return string.IsNullOrEmpty(FileName)?false:true; }
		#endregion

		#region private members

		/// <summary>
		/// The one property panel now shown, or null before the first type is chosen.
		/// </summary>
		private Panel activePanel;
		/// <summary>
		/// Starts as None, so the first real type always passes the equality check in
		/// UpdateEditorState.
		/// </summary>
		private PictureType editorState = PictureEditor.PictureType.None;
		/// <summary>
		/// Direction of the update in progress; see UIUpdateState. Each handler that changes it
		/// resets it to None at its end.
		/// </summary>
		private UIUpdateState uiUpdateState;
		/// <summary>
		/// True while the constructor runs, so OnMove and OnResize do not record the placement.
		/// </summary>
		private bool m_isInitializing;

		#endregion

		protected override void OnMove(EventArgs e)
		{
			// Moves during construction come from InitializeComponent and the placement in the
			// constructor, not from the user, so they are not remembered.
			if (!m_isInitializing)
			{
    			m_XLocation = Left;
    			m_YLocation = Top;
			}
			base.OnMove (e);
		}

		protected override void OnResize(EventArgs e)
		{
			// Resizes during construction are not remembered, for the same reason as moves.
			if (!m_isInitializing)
			{
				m_WSize = Width;
				m_HSize = Height;
			}
			base.OnResize (e);
		}

		public PictureEditor(string pictureString, string fileName)
		{
			this.pictureString = pictureString;
			this.fileName = fileName;
			// Set before InitializeComponent, so the size and location the designer code applies
			// are not remembered.
			m_isInitializing = true;
			InitializeComponent();

			// HACTIVE is the height removed when the pool row is hidden; it stays 0 when there is
			// a pool file.
			int HACTIVE = 0;
			if (IsFileName())
			{
				btnDelete.Enabled = false;
				poolLabel.Enabled =
					poolCombo.Enabled = btnSaveAs.Enabled = true;

				// Loads the pool entries into poolCombo. Its result is not used here.
				FillPicturePool();
			}
			else
			{
				// hide a few controls we don't need them
				poolLabel.Visible =
					poolCombo.Visible = btnSaveAs.Visible =
					btnDelete.Visible = false;

				// Without a file the pool row is hidden and the form shrinks by a button's height.
				// The same amount is taken off a remembered height below.
				HACTIVE = btnDelete.Height;
				Height -= HACTIVE;
				// panelAllControls moves up by the same amount to close the gap left by the hidden
				// row.
				panelAllControls.Top -= HACTIVE;
			}

			// Position and size are static, so the next dialog reopens where the last one was
			// left. -1 in both means nothing was recorded yet.
			if (m_XLocation!=(int)m_DefLocationValue || m_YLocation!=(int)m_DefLocationValue)
			{
				StartPosition = FormStartPosition.Manual;
				Location = new Point(m_XLocation, m_YLocation);
			}
			else
				StartPosition = FormStartPosition.CenterScreen;

			if (m_WSize!=(int)m_DefLocationValue || m_HSize!=(int)m_DefLocationValue)
			{
				Size = new Size(m_WSize, m_HSize-HACTIVE);
			}

			// Cleared before the picture is set, so later moves and resizes are recorded.
			m_isInitializing = false;

			// Tag is set before any picture is loaded, since MakeDatePicture reads it as the range
			// direction.
			dateRangeEdit.Tag = "<";
			// A missing or unrecognised picture starts as a String picture: selecting index 6
			// writes @S20 through OnPictureTypeChanged.
			if (pictureString == null || PictureEditor.IsValidPicture(pictureString) == PictureEditor.PictureType.None)
				typeCombo.SelectedIndex = 6;
			else
				pictureText.Text = pictureString;
		}

		/// <summary>
		/// Shows only the panel for the new type, docked to fill the group. Passing the current
		/// type does nothing.
		/// </summary>
		private void UpdateEditorState(PictureType newState)
		{
			// Returning early keeps a same-type edit from hiding and reshowing the panel on every
			// keystroke.
			if (newState == editorState)
				return;

			editorState = newState;

			// The old panel is hidden and disabled, so only the shown panel's controls take input.
			if (activePanel != null)
			{
				activePanel.Hide();
				activePanel.Enabled = false;
				activePanel = null;
			}

			switch (newState)
			{
				case PictureType.NumericCurrency:
					currencyPanel.Show();
					currencyPanel.Enabled = true;
					// Dock Fill lays the panel over the whole group, whatever its designer
					// location.
					currencyPanel.Dock = DockStyle.Fill;
					activePanel = currencyPanel;
					break;

				case PictureType.Scientific:
					scientificPanel.Show();
					scientificPanel.Enabled = true;
					scientificPanel.Dock = DockStyle.Fill;
					activePanel = scientificPanel;
					break;

				case PictureType.Date:
					datePanel.Show();
					datePanel.Enabled = true;
					datePanel.Dock = DockStyle.Fill;
					activePanel = datePanel;
					break;

				case PictureType.Time:
					timePanel.Show();
					timePanel.Enabled = true;
					timePanel.Dock = DockStyle.Fill;
					activePanel = timePanel;
					break;

				case PictureType.Pattern:
					patternPanel.Show();
					patternPanel.Enabled = true;
					patternPanel.Dock = DockStyle.Fill;
					activePanel = patternPanel;
					break;

				case PictureType.Key:
					keyPanel.Show();
					keyPanel.Enabled = true;
					keyPanel.Dock = DockStyle.Fill;
					activePanel = keyPanel;
					break;

				case PictureType.String:
					stringPanel.Show();
					stringPanel.Enabled = true;
					stringPanel.Dock = DockStyle.Fill;
					activePanel = stringPanel;
					break;
				default:
					// This is reached only with None, and OnPictureTextChanged never passes it.
					throw new ArgumentException("Invalid editor state.");
			}
		}

		private void FillStringPanel()
		{
			string pic = pictureText.Text.ToUpperInvariant();
			if (!pic.StartsWith("@S")) return;
			pic = pic.Remove(0, 2);
			try
			{
				// Text that is not a number throws and is ignored, leaving the control as it was.
				int value = int.Parse(pic);
				// Values outside the control's 1 to 255 range are not applied.
				if (value < 1 || value > 255) return;
				stringLengthEdit.Value = value;
			}
			catch (Exception) {}
		}

		private void FillKeyPanel()
		{
			string pic = pictureText.Text.ToUpperInvariant();
			// An '@' right after @K is the alphabetical-only flag, the same mark
			// OnKeyAlphCharOnlyChanged inserts or removes.
			if (pic.StartsWith("@K@"))
				keyAlphCharOnly.Checked = true;
			else
				keyAlphCharOnly.Checked = false;
			if (pic.EndsWith("B"))
				keyBlankZero.Checked = true;
			else
				keyBlankZero.Checked = false;
		}

		private void FillPatternPanel()
		{
			string pic = pictureText.Text.ToUpperInvariant();
			// Only the B flag has a control; the pattern itself is edited in pictureText.
			if (pic.EndsWith("B"))
				patternBlankZero.Checked = true;
			else
				patternBlankZero.Checked = false;
		}

		private void FillTimePanel()
		{
			string pic = pictureText.Text.ToUpperInvariant();
			if (!pic.StartsWith("@T")) return;
			pic = pic.Remove(0, 2);

			// A '0' after @T selects Zero (index 0), and anything else selects Blank. For @T04.B
			// this leaves "4.B"; the B is then removed, '.' selects Period, and 4 selects the
			// fourth format.
			if (pic.StartsWith("0"))
			{
				timeLeadingCharCombo.SelectedIndex = 0;
				pic = pic.Remove(0, 1);
			}
			else
			{
				timeLeadingCharCombo.SelectedIndex = 1;
			}

			if (pic.EndsWith("B"))
			{
				timeBlankZero.Checked = true;
				pic = pic.Remove(pic.Length-1);
			}
			else
				timeBlankZero.Checked = false;

			// The picture now ends in the format digit or a separator. A separator is mapped to
			// its combo index and removed before the number is parsed.
			if (!Char.IsDigit(pic[pic.Length-1]))
			{
				switch (pic[pic.Length-1])
				{
					case '.':
						timeSeparatorCombo.SelectedIndex = 1;
						break;
					case '-':
						timeSeparatorCombo.SelectedIndex = 2;
						break;
					case '_':
						timeSeparatorCombo.SelectedIndex = 3;
						break;
					case '`':
						timeSeparatorCombo.SelectedIndex = 4;
						break;
					default:
						timeSeparatorCombo.SelectedIndex = 0;
						break;
				}
				pic = pic.Remove(pic.Length-1);
			}
			else
			{
				timeSeparatorCombo.SelectedIndex = 0;
			}

			try
			{
				int value = int.Parse(pic);
				// Only formats 1 to 8 exist in timeFormatCombo.
				if (value < 1 || value > 8) return;
				// The format number maps to index value-1, so 4 selects hh:mm:ss.
				timeFormatCombo.SelectedIndex = value-1;
			}
			catch (Exception) {}
		}

		void MakeTimePicture()
		{
			// Builds the same form FillTimePanel reads: "@T", '0' for Zero, the format number, a
			// separator for indices 1 to 4, then B. Zero, format 4, Period and B give "@T04.B".
			string pic = "@T";
			if (timeLeadingCharCombo.SelectedIndex == 0)
				pic = pic + '0';

			pic = pic + (timeFormatCombo.SelectedIndex + 1).ToString();

			switch (timeSeparatorCombo.SelectedIndex)
			{
				case 1:
					pic = pic + '.';
					break;
				case 2:
					pic = pic + '-';
					break;
				case 3:
					pic = pic + '_';
					break;
				case 4:
					pic = pic + '`';
					break;
				default:
					break;
			}
			if (timeBlankZero.Checked)
				pic = pic + 'B';

			// Setting the text raises OnPictureTextChanged. The callers hold Panel2PictureUpdate,
			// so only the sample and the OK button are refreshed.
			pictureText.Text = pic;
		}

		private void FillDatePanel()
		{
			string pic = pictureText.Text.ToUpperInvariant();
			if (!pic.StartsWith("@D")) return;
			pic = pic.Remove(0, 2);
			// Range and separator are reset first, because a picture may omit them while the
			// controls still hold the previous picture's values.
			dateRangeEdit.Value = 80;
			dateSeparatorCombo.SelectedIndex = 0;
			// '0' selects Zero and '*' Asterisk; no flag selects Blank. For @D*6-<50B this gives
			// Asterisk, B ticked, format 6, Dash, and a range of 50 in the "<" direction.
			if (pic.StartsWith("0"))
			{
				dateLeadingCharCombo.SelectedIndex = 0;
				pic = pic.Remove(0, 1);
			}
			else
				if (pic.StartsWith("*"))
			{
				dateLeadingCharCombo.SelectedIndex = 2;
				pic = pic.Remove(0, 1);
			}
			else
			{
				dateLeadingCharCombo.SelectedIndex = 1;
			}

			if (pic.EndsWith("B"))
			{
				dateBlankZero.Checked = true;
				pic = pic.Remove(pic.Length-1);
			}
			else
				dateBlankZero.Checked = false;

			int i = 0;
			string numstr = String.Empty;
			// The whole run of digits is the format number, so 16 is read as one number.
			while(i < pic.Length && Char.IsDigit(pic[i]))
				numstr = numstr + pic[i++];

			try
			{
				int value = int.Parse(numstr);
				if (value < 1 || value > 18) return;
				// The format number maps to combo index value-1, so 10 selects yyyy/mm/dd.
				dateFormatCombo.SelectedIndex = value-1;
				pic = pic.Remove(0, numstr.Length);
				if (pic.Length == 0) return;
				// A separator character is read only right after the format number.
				switch (pic[0])
				{
					case '.':
						dateSeparatorCombo.SelectedIndex = 1;
						pic = pic.Remove(0, 1);
						break;
					case '-':
						dateSeparatorCombo.SelectedIndex = 2;
						pic = pic.Remove(0, 1);
						break;
					case '_':
						dateSeparatorCombo.SelectedIndex = 3;
						pic = pic.Remove(0, 1);
						break;
					case '`':
						dateSeparatorCombo.SelectedIndex = 4;
						pic = pic.Remove(0, 1);
						break;
					default:
						dateSeparatorCombo.SelectedIndex = 0;
						break;
				}
				if (pic.Length == 0) return;
				// The range digits are read backward from the end, leaving only the direction
				// character in pic.
				i = pic.Length-1;
				numstr = String.Empty;
				while(i >= 0 && Char.IsDigit(pic[i]))
					numstr = numstr.Insert(0,pic[i--].ToString());
				// A bare '<' or '>' carries no number; the editor shows 80 or 20 for them.
				if (numstr.Length == 0)
				{
					if (pic[0] == '<')
					{
						dateRangeEdit.Tag = "<";
						dateRangeEdit.Value = 80;
					}
					else if (pic[0] == '>')
					{
						dateRangeEdit.Tag = ">";
						dateRangeEdit.Value = 20;
					}
				}
				else
				{
					pic = pic.Remove(pic.Length-numstr.Length);
					if (pic.Length == 0) return;
					value = int.Parse(numstr);
					if (value < 0 || value > 99) return;
					if (pic[0] == '<')
					{
						dateRangeEdit.Tag = "<";
						dateRangeEdit.Value = value;
					}
					else if (pic[0] == '>')
					{
						dateRangeEdit.Tag = ">";
						dateRangeEdit.Value = 99 - value;
					}
				}
			}
			catch(Exception){}
		}

		private void MakeDatePicture()
		{
			string pic = "@D";
			// Zero writes '0', Asterisk writes '*', and Blank writes nothing, the inverse of
			// FillDatePanel.
			if (dateLeadingCharCombo.SelectedIndex == 0)
				pic = pic + '0';
			else if (dateLeadingCharCombo.SelectedIndex == 2)
				pic = pic + '*';
            
			pic = pic + (dateFormatCombo.SelectedIndex + 1).ToString();

			switch (dateSeparatorCombo.SelectedIndex)
			{
				case 1:
					pic = pic + '.';
					break;
				case 2:
					pic = pic + '-';
					break;
				case 3:
					pic = pic + '_';
					break;
				case 4:
					pic = pic + '`';
					break;
				default:
					break;
			}
			// The range is stored relative to the direction kept in Tag: "<n" is shown as n, and
			// ">n" as 99-n. The value 20 is written as a bare '>' and 80 as nothing, the values
			// FillDatePanel gives those forms. For example, @D1>30 fills 69 and is rebuilt as
			// ">30".
			if ((int)dateRangeEdit.Value == 20)
				pic = pic + '>';
			else if ((int)dateRangeEdit.Value != 80)
			{
				if ((string)dateRangeEdit.Tag == "<")
					pic = pic + "<" + ((int)dateRangeEdit.Value).ToString();
				else
					pic = pic + ">" + (99-(int)dateRangeEdit.Value).ToString();
			}


			if (dateBlankZero.Checked)
				pic = pic + 'B';

			pictureText.Text = pic;
		}

		private void FillScientificPanel()
		{
			string pic = pictureText.Text.ToUpperInvariant();
			if (!pic.StartsWith("@E")) return;
			pic = pic.Remove(0, 2);

			int i = 0;
			string numstr = String.Empty;
			// The width is the leading run of digits; @E12.1 gives 12.
			while(i < pic.Length && Char.IsDigit(pic[i]))
				numstr = numstr + pic[i++];

			try
			{
				// The 8 to 255 range matches scientificNumCharsEdit's limits.
				int value = int.Parse(numstr);
				if (value < 8 || value > 255) return;
				scientificNumCharsEdit.Value = value;
				pic = pic.Remove(0, numstr.Length);
				// Separator forms map to the combos as follows. '..' is Period decimal with Period
				// separator. A single '.' is the Comma decimal. '`' is the Comma separator. '_'
				// plus one more character is the Space decimal. MakeScientificPicture writes the
				// same forms back.
				switch (pic[0])
				{
					case '.':
						// pic[1] is read without a length check. A text ending in '.' throws, and
						// the catch leaves the panel as filled so far.
						if (pic[1] == '.')
						{
							scientificDecSeparatorCombo.SelectedIndex = 0;
							scientificSeparatorCombo.SelectedIndex = 0;
							pic = pic.Remove(0, 2);
						}
						else
						{
							scientificDecSeparatorCombo.SelectedIndex = 1;
							scientificSeparatorCombo.SelectedIndex = 0;
							pic = pic.Remove(0, 1);
						}
						break;
					case '`':
						scientificDecSeparatorCombo.SelectedIndex = 0;
						scientificSeparatorCombo.SelectedIndex = 1;
						pic = pic.Remove(0, 1);
						break;
					case '_':
						scientificDecSeparatorCombo.SelectedIndex = 2;
						scientificSeparatorCombo.SelectedIndex = 0;
						pic = pic.Remove(0, 2);
						break;
					default:
						break;
				}
				if (pic.EndsWith("B"))
				{
					scientificBlankZero.Checked = true;
					pic = pic.Remove(pic.Length-1);
				}
				else
					scientificBlankZero.Checked = false;
				
				// What remains is the leading-digit count. For @E12.1, '.' followed by '1' selects
				// the Comma decimal, and "1" is left here, giving 1.
				int leading = int.Parse(pic);
				// Leading digits are limited to size minus 7, as in IsValidPicture.
				if (leading < 0 || leading > (value - 7)) return;
				scientificLeadingDigEdit.Value = leading;
			}
			catch(Exception){}
		}

		private void MakeScientificPicture()
		{
			string pic = "@E";
			// Width 12, Period separator, Comma decimal and 1 leading digit give "@E12.1", which
			// FillScientificPanel reads back to the same controls.
			pic = pic + ((int)scientificNumCharsEdit.Value).ToString();
			// Only the Period separator has a choice of decimal character; the Comma separator is
			// always '`'.
			if (scientificSeparatorCombo.SelectedIndex==0)
			{
				switch (scientificDecSeparatorCombo.SelectedIndex)
				{
					case 0:
						pic = pic + "..";
						break;
					case 1:
						pic = pic + '.';
						break;
					case 2:
						pic = pic + "_.";
						break;
					default:
						break;
				}
			}
			else
				pic = pic + '`';
			pic = pic + ((int)scientificLeadingDigEdit.Value).ToString();
            
			if (scientificBlankZero.Checked)
				pic = pic + 'B';

			pictureText.Text = pic;
		}

		private void FillNumCurrencyPanel()
		{
			// Unlike the other Fill methods, the text is not upper-cased, so lowercase 'v' and 'b'
			// are tested for explicitly below.
			string pic = pictureText.Text;
			if (!pic.StartsWith("@N") && !pic.StartsWith("@n")) return;
			pic = pic.Remove(0, 2);

			// Each flag records whether the picture mentioned that setting: currency symbol,
			// negative sign, grouping, decimals, and blank when zero.
			bool prefSym = false, bracketNeg = false, decDig = false,
			grouping = false, blaZe = false;
			
			// For @N$-12.2B: '$' selects Leading currency, '-' a Leading sign, no fill flag Clip,
			// the size is 12, ".2" gives Period decimals of 2, and B ticks Blank when zero.
			if (pic[0] == '$')
			{
				currencyCombo.SelectedIndex = 1;
				currencySymbolEdit.Enabled = true;
				currencySymbolEdit.Text = "$";
				pic = pic.Remove(0, 1);
				prefSym = true;
			}
			else if (pic[0] == '~')
			{
				string CurrPref = String.Empty;
				int jj = 1;
				while (jj < pic.Length && pic[jj] != '~')
					CurrPref += pic[jj++];
				// Removes the symbol and both tildes.
				pic = pic.Remove(0, CurrPref.Length+2);
				currencyCombo.SelectedIndex = 1;
				currencySymbolEdit.Enabled = true;
				currencySymbolEdit.Text = CurrPref;
				prefSym = true;
			}
			// '-' selects Leading (index 1) and '(' selects Brackets (index 0).
			if (pic[0] == '-')
			{
				currencyNegSignCombo.SelectedIndex = 1;
				pic = pic.Remove(0, 1);
				bracketNeg = true;
			}
			else if (pic[0] == '(')
			{
				currencyNegSignCombo.SelectedIndex = 0;
				pic = pic.Remove(0, 1);
				bracketNeg = true;
			}

			// The fill flag maps '0' to Zero, '_' to Space and '*' to Asterisk; no flag means
			// Clip.
			switch (pic[0])
			{
				case '0':
					currencyLeadingCharCombo.SelectedIndex = 1;
					pic = pic.Remove(0, 1);
					break;
				case '_':
					currencyLeadingCharCombo.SelectedIndex = 2;
					pic = pic.Remove(0, 1);
					break;
				case '*':
					currencyLeadingCharCombo.SelectedIndex = 3;
					pic = pic.Remove(0, 1);
					break;
				default:
					currencyLeadingCharCombo.SelectedIndex = 0;
					break;
			}

			int i = 0;
			string numstr = String.Empty;
			while(i < pic.Length && Char.IsDigit(pic[i]))
				numstr = numstr + pic[i++];

			try
			{
				int value = int.Parse(numstr);
				// The size must fit currencySizeEdit's range of 1 to 255.
				if (value < 1 || value > 255) return;
				currencySizeEdit.Value = value;
				pic = pic.Remove(0, numstr.Length);
				// A lone '-' after the size is the trailing negative sign, not the hyphen grouping
				// character.
				if (pic == "-")
				{
					currencyNegSignCombo.SelectedIndex = 2;
					bracketNeg = true;
				}
				else if (pic.Length > 0)
				{
					switch (pic[0])
					{
						case '.':
							// A '.' followed by a digit is the decimal separator, not grouping,
							// and is left for the decimal step below.
							if (pic.Length <= 1 || !Char.IsDigit(pic[1]))
							{
								currencyGroupingCombo.SelectedIndex = 1;
								grouping = true;
								pic = pic.Remove(0, 1);
							}
							break;
						case '_':
							currencyGroupingCombo.SelectedIndex = 2;
							grouping = true;
							pic = pic.Remove(0, 1);
							break;
						case '-':
							currencyGroupingCombo.SelectedIndex = 3;
							grouping = true;
							pic = pic.Remove(0, 1);
							break;
						default:
							break;
					}
					// Decimals need a separator and at least one digit, so fewer than two
					// characters cannot hold them.
					if (pic.Length > 1)
					{
						if (pic[0] == '.' ||
							pic[0] == '`' ||
							pic[0] == 'v' ||
							pic[0] == 'V')
						{
							switch (pic[0])
							{
								case '.':
									currencyDecSeparatorCombo.SelectedIndex = 0;
									break;
								case '`':
									currencyDecSeparatorCombo.SelectedIndex = 1;
									break;
								default:
									currencyDecSeparatorCombo.SelectedIndex = 2;
									break;
							}
							pic = pic.Remove(0, 1);

							decDig = true;

							i = 0;
							numstr = String.Empty;
							while(i < pic.Length && Char.IsDigit(pic[i]))
								numstr = numstr + pic[i++];

							value = int.Parse(numstr);
							// Decimal digits must be fewer than the size, the same limit
							// OnCurrencySizeChanged enforces.
							if (value < 0 || value > (currencySizeEdit.Value - 1)) return;
							currencyDigitsNumEdit.Value = value;
							pic = pic.Remove(0, numstr.Length);
						}
					}

					if (pic.Length > 0)
					{
						if (pic[0] == '$')
						{
							// A currency after the number selects Trailing (index 2).
							currencyCombo.SelectedIndex = 2;
							currencySymbolEdit.Enabled = true;
							currencySymbolEdit.Text = "$";
							pic = pic.Remove(0, 1);
							prefSym = true;
						}
						else if (pic[0] == '~')
						{
							string CurrPref = String.Empty;
							int jj = 1;
							while (jj < pic.Length && pic[jj] != '~')
								CurrPref += pic[jj++];
							pic = pic.Remove(0, CurrPref.Length+2);
							currencyCombo.SelectedIndex = 2;
							currencySymbolEdit.Enabled = true;
							currencySymbolEdit.Text = CurrPref;
							prefSym = true;
						}
					}

					if (pic.EndsWith("B", StringComparison.InvariantCultureIgnoreCase))
					{
						currencyBlankZero.Checked = true;
						pic = pic.Remove(pic.Length-1);
						blaZe = true;
					}

					if (pic == "-")
					{
						currencyNegSignCombo.SelectedIndex = 2;
						bracketNeg = true;
					}
				}
			}
			catch (Exception)
			{
				return;
			}

			// Any setting the picture did not mention is reset, since the controls still hold
			// values from the previous picture.
			if (!prefSym)
			{
				currencyCombo.SelectedIndex = 0;
				currencySymbolEdit.Enabled = false;
			}
			if (!bracketNeg)
			{
				currencyNegSignCombo.SelectedIndex = 3;
			}
			if (!grouping)
			{
				currencyGroupingCombo.SelectedIndex = 0;
			}
			if (!decDig)
			{
				currencyDecSeparatorCombo.SelectedIndex = 0;
				currencyDigitsNumEdit.Value = 0;
			}
			if (!blaZe)
			{
				currencyBlankZero.Checked = false;
			}
		}

		/// <summary>
		/// Parts are written in the order the numeric regex in IsValidPicture expects: leading
		/// currency, '-' or '(', fill, size, grouping, decimals, trailing currency, trailing '-' or
		/// ')', then B.
		/// </summary>
		private void MakeCurrencyPicture()
		{
			string pic = "@N";

			// Index 1 is Leading, so the symbol goes before the sign.
			if (currencyCombo.SelectedIndex == 1)
			{
				// A plain $ is written bare; any other symbol goes between tildes.
				if (currencySymbolEdit.Text == "$")
					pic = pic + '$';
				else
					pic = pic + '~' + currencySymbolEdit.Text + '~';
			}

			if (currencyNegSignCombo.SelectedIndex == 1)
				pic = pic + '-';
			else if (currencyNegSignCombo.SelectedIndex == 0)
				pic = pic + '(';

			// Clip, index 0, writes no fill character.
			switch (currencyLeadingCharCombo.SelectedIndex)
			{
				case 1:
					pic = pic + '0';
					break;
				case 2:
					pic = pic + '_';
					break;
				case 3:
					pic = pic + '*';
					break;
			}

			pic = pic + ((int)currencySizeEdit.Value).ToString();

			// Comma, index 0, is the default and writes no grouping character.
			switch (currencyGroupingCombo.SelectedIndex)
			{
				case 1:
					pic = pic + '.';
					break;
				case 2:
					pic = pic + '_';
					break;
				case 3:
					pic = pic + '-';
					break;
			}
			// With zero decimal digits, no decimal separator is written.
			if (currencyDigitsNumEdit.Value > 0)
			{
				switch (currencyDecSeparatorCombo.SelectedIndex)
				{
					case 0:
						pic = pic + '.';
						break;
					case 1:
						pic = pic + '`';
						break;
					case 2:
						pic = pic + 'v';
						break;
				}
				pic = pic + ((int)currencyDigitsNumEdit.Value).ToString();
			}
			if (currencyCombo.SelectedIndex == 2)
			{
				if (currencySymbolEdit.Text == "$")
					pic = pic + '$';
				else
					pic = pic + '~' + currencySymbolEdit.Text + '~';
			}
			if (currencyNegSignCombo.SelectedIndex == 2)
				pic = pic + '-';
			else if (currencyNegSignCombo.SelectedIndex == 0)
				pic = pic + ')';
			if (currencyBlankZero.Checked)
				pic = pic + 'B';

			// The panel state read from @N$-12.2B writes back the same text.
			pictureText.Text = pic;
		}

		private void OnPictureTypeChanged(object sender, EventArgs e)
		{
			// typeCombo indices equal the PictureType values, so reselecting the current type
			// leaves the text alone.
			if (typeCombo.SelectedIndex == (int)editorState) return;

			// Each default picture passes IsValidPicture, so OnPictureTextChanged then shows the
			// matching panel and fills it.
			switch ((PictureType)typeCombo.SelectedIndex)
			{
				case PictureType.NumericCurrency:
					pictureText.Text = "@N20";
					break;

				case PictureType.Scientific:
					pictureText.Text = "@E12.1";
					break;

				case PictureType.Date:
					pictureText.Text = "@D1";
					break;

				case PictureType.Time:
					pictureText.Text = "@T4";
					break;

				case PictureType.Pattern:
					pictureText.Text = "@PP";
					break;

				case PictureType.Key:
					pictureText.Text = "@KK";
					break;

				case PictureType.String:
					pictureText.Text = "@S20";
					break;
			}
		}

		private void OnPictureTextChanged(object sender, EventArgs e)
		{
			// Save As needs some text and a pool file. Empty text always disables it.
			if (pictureText.Text == string.Empty)
			{
				btnSaveAs.Enabled = false;
			}
			else if (IsFileName())
				btnSaveAs.Enabled = true;

            if (!string.IsNullOrEmpty(poolCombo.Text) && poolCombo.SelectedIndex != -1)
            {
                // Every pool item is a ComboBoxItem. Editing the text away from the chosen entry's
                // value clears the selection, which also disables Delete.
                string p = ((ComboBoxItem)poolCombo.Items[poolCombo.SelectedIndex]).Value;
                if (p != pictureText.Text)
                {
                    poolCombo.SelectedIndex = -1;
                    poolCombo.Text = string.Empty;
                }
            }

			// Invalid text disables OK and clears the sample, but the panel and type stay as they
			// were, so the user can keep typing.
			PictureType current = PictureEditor.IsValidPicture(pictureText.Text);
			if (current == PictureType.None)
			{
				exampleText.Text = "";
				okButt.Enabled = false;
			}
			else
			{
				okButt.Enabled = true;
				exampleText.Text = PictureEditor.GetPictureText(pictureText.Text);
				// Text written by a panel handler already matches the controls, so the sample and
				// OK state are refreshed above and the panels are not refilled from it.
				if (uiUpdateState == UIUpdateState.Panel2PictureUpdate) return;

				// The state is switched before typeCombo is synced. The resulting
				// OnPictureTypeChanged then finds the index equal to editorState and does not
				// replace the text with a default picture.
				UpdateEditorState(current);
				if (typeCombo.SelectedIndex != (int)editorState)
				{
					typeCombo.SelectedIndex = (int)editorState;
				}
				// While the panel is filled from the text, every control handler sees
				// Picture2PanelUpdate and returns at once, so setting controls here never writes a
				// new picture back.
				uiUpdateState = UIUpdateState.Picture2PanelUpdate;
				switch (current)
				{
					case PictureEditor.PictureType.NumericCurrency:
						FillNumCurrencyPanel();
						break;
					case PictureEditor.PictureType.Scientific:
						FillScientificPanel();
						break;
					case PictureEditor.PictureType.Date:
						FillDatePanel();
						break;
					case PictureEditor.PictureType.Time:
						FillTimePanel();
						break;
					case PictureEditor.PictureType.Pattern:
						FillPatternPanel();
						break;
					case PictureEditor.PictureType.Key:
						FillKeyPanel();
						break;
					case PictureEditor.PictureType.String:
						FillStringPanel();
						break;
				}
				uiUpdateState = UIUpdateState.None;
			}
		}

		private void OnOK(object sender, EventArgs e)
		{
			// okButt's DialogResult is OK, so the form closes after this handler, and Picture then
			// returns the accepted text.
			pictureString = pictureText.Text;
			// The pool file is written only here, so Save As and Delete changes are not written if
			// the dialog is cancelled.
			SavePicturePool();
		}

		// String panel

		private void OnStringLengthChanged(object sender, EventArgs e)
		{
			if (uiUpdateState == UIUpdateState.Picture2PanelUpdate) return;
			// Panel2PictureUpdate tells OnPictureTextChanged not to refill the panels from the
			// text this handler writes.
			uiUpdateState = UIUpdateState.Panel2PictureUpdate;

			// A length of 30 writes "@S30".
			pictureText.Text = "@S" + ((int)stringLengthEdit.Value).ToString();

			uiUpdateState = UIUpdateState.None;
		}

		// Key-in Editor panel

		private void OnKeyBlankZeroChanged(object sender, EventArgs e)
		{
			if (uiUpdateState == UIUpdateState.Picture2PanelUpdate)return;
			uiUpdateState = UIUpdateState.Panel2PictureUpdate;
	        
			PictureType current = PictureEditor.IsValidPicture(pictureText.Text);
			if (current != PictureType.Key)
			{
				// When the text is not yet a key picture, a minimal one is built from both check
				// boxes, e.g. "@K@KB" with both ticked.
				string pic = "@K";
				pic = pic + (keyAlphCharOnly.Checked ? "@K" : "K");
				pic = pic + (keyBlankZero.Checked ? "B" : "");
				pictureText.Text = pic;
			}
			else
			{
				string pic = pictureText.Text.ToUpperInvariant();
				if (keyBlankZero.Checked)
				{
					// Only the B is appended or removed, so the template text is kept.
					if (!pic.EndsWith("B"))
						pictureText.Text = pictureText.Text + 'B';
				}
				else
				{
					if (pic.EndsWith("B"))
						pictureText.Text = pictureText.Text.Remove(pictureText.Text.Length-1);
				}
			}
			uiUpdateState = UIUpdateState.None;
		}

		private void OnKeyAlphCharOnlyChanged(object sender, EventArgs e)
		{
			if (uiUpdateState == UIUpdateState.Picture2PanelUpdate)return;
			uiUpdateState = UIUpdateState.Panel2PictureUpdate;
            
			PictureType current = PictureEditor.IsValidPicture(pictureText.Text);
			if (current != PictureType.Key)
			{
				// The same minimal picture as in OnKeyBlankZeroChanged, so either box can start a
				// key picture.
				string pic = "@K";
				pic = pic + (keyAlphCharOnly.Checked ? "@K" : "K");
				pic = pic + (keyBlankZero.Checked ? "B" : "");
				pictureText.Text = pic;
			}
			else
			{
				string pic = pictureText.Text.ToUpperInvariant();
				if (keyAlphCharOnly.Checked)
				{
					// The '@' after "@K" marks alphabetical-only input. It is inserted or removed
					// in place so the rest of the template is kept.
					if (!pic.StartsWith("@K@"))
						pictureText.Text = pictureText.Text.Insert(2, "@");
				}
				else
				{
					if (pic.StartsWith("@K@"))
						pictureText.Text = pictureText.Text.Remove(2, 1);
				}
			}
			uiUpdateState = UIUpdateState.None;
		}

		// Pattern Editor panel

		private void OnPatternBlankZeroChanged(object sender, EventArgs e)
		{
			if (uiUpdateState == UIUpdateState.Picture2PanelUpdate)return;
			uiUpdateState = UIUpdateState.Panel2PictureUpdate;

			PictureType current = PictureEditor.IsValidPicture(pictureText.Text);
			if(current != PictureType.Pattern)
			{
				// When the text is not yet a pattern picture, an empty "@PP" is started, with B if
				// ticked.
				string pic = "@PP";
				pic = pic + (patternBlankZero.Checked?"B":"");
				pictureText.Text = pic;
			}
			else
			{
				string pic = pictureText.Text.ToUpperInvariant();
				if (patternBlankZero.Checked)
				{
					if (!pic.EndsWith("B"))
						pictureText.Text = pictureText.Text + 'B';
				}
				else
				{
					if (pic.EndsWith("B"))
						pictureText.Text = pictureText.Text.Remove(pictureText.Text.Length-1);
				}
			}
			uiUpdateState = UIUpdateState.None;
		}
        		
		// Time Editor panel

		private void OnTimeFormatChanged(object sender, EventArgs e)
		{
		    if (uiUpdateState == UIUpdateState.Picture2PanelUpdate) return;
			uiUpdateState = UIUpdateState.Panel2PictureUpdate;

		    // Each time control rebuilds the whole picture from all four time controls.
		    this.MakeTimePicture();

			uiUpdateState = UIUpdateState.None;
		}

		private void OnTimeSeparatorChanged(object sender, EventArgs e)
		{
			if (uiUpdateState == UIUpdateState.Picture2PanelUpdate)return;
			uiUpdateState = UIUpdateState.Panel2PictureUpdate;

		    this.MakeTimePicture();

			uiUpdateState = UIUpdateState.None;
		}

		private void OnTimeLeadCharChanged(object sender, EventArgs e)
		{
			if (uiUpdateState == UIUpdateState.Picture2PanelUpdate)return;
			uiUpdateState = UIUpdateState.Panel2PictureUpdate;

		    this.MakeTimePicture();

			uiUpdateState = UIUpdateState.None;
		}

		private void OnTimeBlankZeroChanged(object sender, EventArgs e)
		{
			if (uiUpdateState == UIUpdateState.Picture2PanelUpdate)return;
			uiUpdateState = UIUpdateState.Panel2PictureUpdate;

		    this.MakeTimePicture();

			uiUpdateState = UIUpdateState.None;
		}

		private void OnDateFormatChanged(object sender, EventArgs e)
		{
			if (uiUpdateState == UIUpdateState.Picture2PanelUpdate)return;
			uiUpdateState = UIUpdateState.Panel2PictureUpdate;

		    // Each date control rebuilds the whole picture from all the date controls, including
		    // the range direction kept in Tag.
		    this.MakeDatePicture();

			uiUpdateState = UIUpdateState.None;
		}
        
		private void OnDateSeparatorChanged(object sender, EventArgs e)
		{
			if (uiUpdateState == UIUpdateState.Picture2PanelUpdate)return;
			uiUpdateState = UIUpdateState.Panel2PictureUpdate;

		    this.MakeDatePicture();

			uiUpdateState = UIUpdateState.None;
		}

		private void OnDateLeadCharChanged(object sender, EventArgs e)
		{
			if (uiUpdateState == UIUpdateState.Picture2PanelUpdate)return;
			uiUpdateState = UIUpdateState.Panel2PictureUpdate;

		    this.MakeDatePicture();

			uiUpdateState = UIUpdateState.None;
		}

		private void OnDateRangeChanged(object sender, EventArgs e)
		{
			if (uiUpdateState == UIUpdateState.Picture2PanelUpdate)return;
			uiUpdateState = UIUpdateState.Panel2PictureUpdate;

		    this.MakeDatePicture();

			uiUpdateState = UIUpdateState.None;
		}

		private void OnDateBlankZeroChanged(object sender, EventArgs e)
		{
			if (uiUpdateState == UIUpdateState.Picture2PanelUpdate)return;
			uiUpdateState = UIUpdateState.Panel2PictureUpdate;

		    this.MakeDatePicture();

			uiUpdateState = UIUpdateState.None;
		}

		private void OnScientificCharNumChanged(object sender, EventArgs e)
		{
			if (uiUpdateState == UIUpdateState.Picture2PanelUpdate)return;
			// With a size of 8, at most 1 leading digit is allowed, so a larger value is set back
			// to 1.
			if (scientificLeadingDigEdit.Value > scientificNumCharsEdit.Value-7)
			{
				// Leading digits are clamped to size minus 7, the room left after the sign,
				// decimal character and exponent. The flag makes the nested
				// OnScientificLeadingDigitsChanged return, so the picture is built once below.
				uiUpdateState = UIUpdateState.Picture2PanelUpdate;
				scientificLeadingDigEdit.Value = scientificNumCharsEdit.Value-7;
			}
			uiUpdateState = UIUpdateState.Panel2PictureUpdate;

		    this.MakeScientificPicture();

			uiUpdateState = UIUpdateState.None;
		}

		private void OnScientificLeadingDigitsChanged(object sender, EventArgs e)
		{
			if (uiUpdateState == UIUpdateState.Picture2PanelUpdate)return;
			// The same clamp as in OnScientificCharNumChanged, so too many leading digits are set
			// back to the size minus 7.
			if (scientificLeadingDigEdit.Value > scientificNumCharsEdit.Value-7)
			{
				uiUpdateState = UIUpdateState.Picture2PanelUpdate;
				scientificLeadingDigEdit.Value = scientificNumCharsEdit.Value-7;
			}
			uiUpdateState = UIUpdateState.Panel2PictureUpdate;

		    this.MakeScientificPicture();

			uiUpdateState = UIUpdateState.None;
		}

		private void OnScientificDecSeparatorChanged(object sender, EventArgs e)
		{
			if (uiUpdateState == UIUpdateState.Picture2PanelUpdate)return;
			if (scientificDecSeparatorCombo.SelectedIndex != 0 && 
				scientificSeparatorCombo.SelectedIndex != 0)
			{
				// The Comma separator has only a Period decimal form in the picture. Choosing
				// another decimal character therefore switches the separator back to Period. That
				// change fires OnScientificSeparatorChanged, which builds the picture, so this
				// call returns.
				scientificSeparatorCombo.SelectedIndex = 0;
				return;
			}
			uiUpdateState = UIUpdateState.Panel2PictureUpdate;

		    this.MakeScientificPicture();

			uiUpdateState = UIUpdateState.None;
		}

		private void OnScientificSeparatorChanged(object sender, EventArgs e)
		{
			if (uiUpdateState == UIUpdateState.Picture2PanelUpdate)return;
			if (scientificSeparatorCombo.SelectedIndex == 1 && 
				scientificDecSeparatorCombo.SelectedIndex != 0)
			{
				// Choosing Comma forces the decimal choice to Period. The nested
				// OnScientificDecSeparatorChanged then builds the picture, because its own check
				// no longer holds.
				scientificDecSeparatorCombo.SelectedIndex = 0;
				return;
			}
			uiUpdateState = UIUpdateState.Panel2PictureUpdate;

		    this.MakeScientificPicture();

			uiUpdateState = UIUpdateState.None;
		}

		private void OnScientificBlankZeroChanged(object sender, EventArgs e)
		{
			if (uiUpdateState == UIUpdateState.Picture2PanelUpdate)return;
			uiUpdateState = UIUpdateState.Panel2PictureUpdate;

		    this.MakeScientificPicture();

			uiUpdateState = UIUpdateState.None;
		}

		private void OnCurrencySizeChanged(object sender, EventArgs e)
		{
			if (uiUpdateState == UIUpdateState.Picture2PanelUpdate)return;
			// Decimal digits are kept below the size. The flag stops the nested
			// OnCurrencyDecDigitsChanged from building the picture a second time.
			if (currencyDigitsNumEdit.Value > currencySizeEdit.Value-1)
			{
				uiUpdateState = UIUpdateState.Picture2PanelUpdate;
				currencyDigitsNumEdit.Value = currencySizeEdit.Value-1;
			}
			uiUpdateState = UIUpdateState.Panel2PictureUpdate;

			MakeCurrencyPicture();

			uiUpdateState = UIUpdateState.None;
		}

		private void OnCurrencyDecDigitsChanged(object sender, EventArgs e)
		{
			if (uiUpdateState == UIUpdateState.Picture2PanelUpdate)return;
			// With a size of 5, at most 4 decimals are allowed; a larger value is set back before
			// the picture is built.
			if (currencyDigitsNumEdit.Value > currencySizeEdit.Value-1)
			{
				uiUpdateState = UIUpdateState.Picture2PanelUpdate;
				currencyDigitsNumEdit.Value = currencySizeEdit.Value-1;
			}
			uiUpdateState = UIUpdateState.Panel2PictureUpdate;

			MakeCurrencyPicture();

			uiUpdateState = UIUpdateState.None;
		}

		private void OnCurrencyChanged(object sender, EventArgs e)
		{
			if (uiUpdateState == UIUpdateState.Picture2PanelUpdate)return;
			// The symbol box is enabled only for Leading or Trailing currency.
			if (currencyCombo.SelectedIndex == 0)
			{
				currencySymbolEdit.Enabled = false;
			}
			else
			{
				currencySymbolEdit.Enabled = true;
			}
			uiUpdateState = UIUpdateState.Panel2PictureUpdate;

			MakeCurrencyPicture();

			uiUpdateState = UIUpdateState.None;
		}

		private void OnCurrencyTextChanged(object sender, EventArgs e)
		{
			if (uiUpdateState == UIUpdateState.Picture2PanelUpdate)return;
			// Each edit of the symbol rebuilds the picture, so the text follows the symbol as it
			// is typed.
			uiUpdateState = UIUpdateState.Panel2PictureUpdate;

			MakeCurrencyPicture();

			uiUpdateState = UIUpdateState.None;
		}

		private void OnCurrencySignChanged(object sender, EventArgs e)
		{
			if (uiUpdateState == UIUpdateState.Picture2PanelUpdate)return;
			uiUpdateState = UIUpdateState.Panel2PictureUpdate;

			MakeCurrencyPicture();

			uiUpdateState = UIUpdateState.None;
		}

		private void OnCurrencyDecSeparatorChanged(object sender, EventArgs e)
		{
			if (uiUpdateState == UIUpdateState.Picture2PanelUpdate)return;
			uiUpdateState = UIUpdateState.Panel2PictureUpdate;

			MakeCurrencyPicture();

			uiUpdateState = UIUpdateState.None;
		}

		private void OnCurrencyLeadCharChanged(object sender, EventArgs e)
		{
			if (uiUpdateState == UIUpdateState.Picture2PanelUpdate)return;
			uiUpdateState = UIUpdateState.Panel2PictureUpdate;

			MakeCurrencyPicture();

			uiUpdateState = UIUpdateState.None;
		}

		private void OnCurrencyGroupingChanged(object sender, EventArgs e)
		{
			if (uiUpdateState == UIUpdateState.Picture2PanelUpdate)return;
			uiUpdateState = UIUpdateState.Panel2PictureUpdate;

			MakeCurrencyPicture();

			uiUpdateState = UIUpdateState.None;
		}

		private void OnCurrencyBlankZeroChanged(object sender, EventArgs e)
		{
			if (uiUpdateState == UIUpdateState.Picture2PanelUpdate)return;
			uiUpdateState = UIUpdateState.Panel2PictureUpdate;

			MakeCurrencyPicture();

			uiUpdateState = UIUpdateState.None;
		}

		#region Save pool functions

		/// <summary>
		/// UInt32.MaxValue cast to int is -1 in an unchecked context. That value marks position and
		/// size as not yet recorded.
		/// </summary>
		private static uint m_DefLocationValue = UInt32.MaxValue;
		/// <summary>
		/// These are static, so one placement is shared by all editors in the process; OnMove and
		/// OnResize update them.
		/// </summary>
		private static int m_XLocation = (int)m_DefLocationValue;
		private static int m_YLocation = (int)m_DefLocationValue;
		private static int m_WSize = (int)m_DefLocationValue;
		private static int m_HSize = (int)m_DefLocationValue;

		/// <summary>
		/// The pool in memory. Save As and Delete change it, and SavePicturePool writes it.
		/// </summary>
		private XmlDocument poolDocument = new XmlDocument();
		/// <summary>
		/// Null when an existing file could not be used. Save As then adds nothing, and Delete
		/// removes only the combo entry.
		/// </summary>
		private XmlElement rootElement = null;

		private bool FillPicturePool()
		{
			//This will fill the combo with the items listed in the picture file
			//if it exists. otherwise it will create a root element
			bool ret = false;
			if( IsFileName() )
			{
				try
				{
					// A null resolver means no DTD or external entity is fetched while loading.
					poolDocument.XmlResolver = null;
					// A missing or malformed file throws here and is handled in the catch below.
					poolDocument.Load(FileName);
					rootElement = poolDocument.DocumentElement;
					// Only a PicturesFavourites root is accepted. Its Picture children become
					// combo items, and other nodes are ignored.
					if (rootElement.Name == "PicturesFavourites")
					{
						foreach (XmlNode child in rootElement.ChildNodes)
						{
							if (child.Name == "Picture")
								poolCombo.Items.Add(new ComboBoxItem(child));
						}
					}
					else
						throw new System.Exception("Bad Root");
					ret = true;
				}
				catch
				{
					// When the file does not exist, a new empty root is started so Save As still
					// has somewhere to add entries. An existing file that cannot be used is left
					// as it is and not saved over.
					if (!File.Exists(FileName))
					{
						rootElement = poolDocument.CreateElement("PicturesFavourites");
						poolDocument.AppendChild(rootElement);
					}
					else
						rootElement = null;
					ret = false;
				}
			}
			else
			    return false;
		    return ret;
		}

		private bool SavePicturePool()
		{
			if (IsFileName())
			{
				if (!File.Exists(FileName))
				{
				    // A missing file is first created empty; the save below then writes the whole
				    // document over it.
				    FileStream fs = File.Create(FileName);
				    fs.Close();
					fs = null;
				}
				if (rootElement != null)
					poolDocument.Save(FileName);
			}
			// The result is always false.
			return false;
		}

		#endregion

		#region Picture pool's events

		private void btnDelete_Click(object sender, EventArgs e)
		{
		    DeleteComboItem(poolCombo.SelectedIndex);
		}

	    private bool DeleteComboItem( int ind )
		{
	        // -1, meaning no selection, is ignored; the result is true either way.
	        if(ind > -1)
	        {
	            // The item is read before RemoveAt, so its node can still be reached.
	            ComboBoxItem delit = poolCombo.Items[ind] as ComboBoxItem;
                poolCombo.Items.RemoveAt(ind);
                // The XML node is removed along with the combo item, so the next save drops it.
                if(rootElement != null && delit != null)
					rootElement.RemoveChild(delit.Node);
	        }
			return true;
		}

		private void btnSaveAs_Click(object sender, EventArgs e)
		{
			//This is called when the user wants to save the picture which is loaded into the textbox
			//onto the favourite pictures pool... otherwise known as the favourite.xml file
			ArrayList comboList = new ArrayList(poolCombo.Items.Count);
			// Existing names are upper-cased for the dialog's case-insensitive duplicate check.
			foreach (object it in poolCombo.Items)
			{
				if (it is ComboBoxItem)
					comboList.Add(((ComboBoxItem)it).Name.ToUpper());
			}

			using (PESaveAsDlg dlg = new PESaveAsDlg(comboList))
			{
				if (dlg.ShowDialog() == DialogResult.OK)
				{
					if (rootElement != null)
					{
						// Names compare case-insensitively. An entry with the same name is removed
						// before the new one is appended, which the name dialog has already
						// confirmed. The stored name keeps the user's case.
						string nameTxt = dlg.PictureName.ToUpper();
						int existeix = -1;
						foreach (object it in poolCombo.Items)
						{
							if (it is ComboBoxItem)
							{
								if (((ComboBoxItem)it).Name.ToUpper() == nameTxt.ToUpper())
								{
									existeix = poolCombo.Items.IndexOf(it);
									break;
								}
							}
						}
						if (existeix != -1)
							DeleteComboItem(existeix);
					
						// The new entry always goes at the end of both the document and the combo.
						XmlElement xmlel = poolDocument.CreateElement("Picture");
						xmlel.SetAttribute("name",dlg.PictureName);
						xmlel.SetAttribute("value",pictureText.Text);
						rootElement.AppendChild(xmlel);
						// Selecting the new item loads its value back into pictureText, which
						// already holds that text.
						int pos = poolCombo.Items.Add(new ComboBoxItem(xmlel));
						// Selecting it also enables Delete through poolCombo_SelectedIndexChanged.
						poolCombo.SelectedIndex = pos;
					}
				}
			}
		}

		private void poolCombo_SelectedIndexChanged(object sender, EventArgs e)
		{
			//This is called when the user selects a different picture from the favourites pool to be loaded
			// into the Picture text box
			if (poolCombo.Text == string.Empty) btnDelete.Enabled = false;
			else btnDelete.Enabled = true;

			// poolCombo is a drop-down list, so Text is empty exactly when nothing is selected.
			if (poolCombo.SelectedIndex != -1)
				pictureText.Text = ((ComboBoxItem)poolCombo.Items[poolCombo.SelectedIndex]).Value;
		}
		#endregion

		#region enums
		/// <summary>
		/// None means no syncing is in progress. Picture2PanelUpdate means the panels are being
		/// filled from the text, or a value is being clamped, and control handlers return at once.
		/// Panel2PictureUpdate means a handler is writing the text, and OnPictureTextChanged
		/// refreshes only the sample and OK.
		/// </summary>
		private enum UIUpdateState
		{
			None,
			Picture2PanelUpdate,
			Panel2PictureUpdate
		}

		/// <summary>
		/// Values 0 to 6 must stay in the order of the typeCombo items, since they are cast to and
		/// from its SelectedIndex. None (-1) matches no item.
		/// </summary>
		public enum PictureType
		{
			None = -1,
			NumericCurrency = 0,
			Scientific = 1,
			Date = 2,
			Time = 3,
			Pattern = 4,
			Key = 5,
			String = 6,
		}
		#endregion

		#region Dispose
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
					components.Dispose();
			}
			base.Dispose( disposing );
		}
		#endregion

		#region Designer fields
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.Label exampleLabel;
		private System.Windows.Forms.Label exampleText;
		private System.Windows.Forms.Label pictureLabel;
		/// <summary>
		/// Holds the picture being edited. The panels and the pool both write to it, and its
		/// TextChanged drives all syncing.
		/// </summary>
		private System.Windows.Forms.TextBox pictureText;
		private System.Windows.Forms.Label typeLabel;
		/// <summary>
		/// Its item order must follow PictureType; see the enum.
		/// </summary>
		private System.Windows.Forms.ComboBox typeCombo;
		private System.Windows.Forms.GroupBox propertyGroup;
		private System.Windows.Forms.Panel currencyPanel;
		private System.Windows.Forms.NumericUpDown currencySizeEdit;
		private System.Windows.Forms.Label currencySizeLabel;
		private System.Windows.Forms.NumericUpDown currencyDigitsNumEdit;
		private System.Windows.Forms.Label currencyDigitsNumLabel;
		private System.Windows.Forms.TextBox currencySymbolEdit;
		private System.Windows.Forms.ComboBox currencyNegSignCombo;
		private System.Windows.Forms.ComboBox currencyCombo;
		private System.Windows.Forms.Label currencySymbolLabel;
		private System.Windows.Forms.Label currencyNegSignLabel;
		private System.Windows.Forms.Label currencyLabel;
		private System.Windows.Forms.ComboBox currencyGroupingCombo;
		private System.Windows.Forms.ComboBox currencyLeadingCharCombo;
		private System.Windows.Forms.ComboBox currencyDecSeparatorCombo;
		private System.Windows.Forms.Label currencyGroupingLabel;
		private System.Windows.Forms.Label currencyLeadingCharLabel;
		private System.Windows.Forms.Label currencyDecSeparatorLabel;
		private System.Windows.Forms.CheckBox currencyBlankZero;
		private System.Windows.Forms.Panel scientificPanel;
		private System.Windows.Forms.Label scientificNumCharsLabel;
		private System.Windows.Forms.Label scientificSeparatorLabel;
		private System.Windows.Forms.Label scientificDecSeparatorLabel;
		private System.Windows.Forms.Label scientificLeadingDigLabel;
		private System.Windows.Forms.NumericUpDown scientificLeadingDigEdit;
		private System.Windows.Forms.NumericUpDown scientificNumCharsEdit;
		private System.Windows.Forms.ComboBox scientificSeparatorCombo;
		private System.Windows.Forms.ComboBox scientificDecSeparatorCombo;
		private System.Windows.Forms.Panel datePanel;
		private System.Windows.Forms.Label dateFormatLabel;
		private System.Windows.Forms.ComboBox dateFormatCombo;
		private System.Windows.Forms.Label dateSeparatorLabel;
		private System.Windows.Forms.ComboBox dateSeparatorCombo;
		private System.Windows.Forms.Label dateLeadingCharLabel;
		private System.Windows.Forms.ComboBox dateLeadingCharCombo;
		private System.Windows.Forms.Label dateRangeLabel;
		/// <summary>
		/// Its Tag holds "&lt;" or "&gt;", the range direction that MakeDatePicture writes.
		/// </summary>
		private System.Windows.Forms.NumericUpDown dateRangeEdit;
		private System.Windows.Forms.CheckBox scientificBlankZero;
		private System.Windows.Forms.CheckBox dateBlankZero;
		private System.Windows.Forms.Label dateYearsLabel;
		private System.Windows.Forms.Panel timePanel;
		private System.Windows.Forms.CheckBox timeBlankZero;
		private System.Windows.Forms.ComboBox timeFormatCombo;
		private System.Windows.Forms.ComboBox timeSeparatorCombo;
		private System.Windows.Forms.Label timeLeadingCharLable;
		private System.Windows.Forms.ComboBox timeLeadingCharCombo;
		private System.Windows.Forms.Label timeSeparatorLable;
		private System.Windows.Forms.Label timeFormatLabel;
		private System.Windows.Forms.Panel patternPanel;
		private System.Windows.Forms.GroupBox patternLegendGroup;
		private System.Windows.Forms.Label patternLegend1;
		private System.Windows.Forms.CheckBox patternBlankZero;
		private System.Windows.Forms.Panel keyPanel;
		private System.Windows.Forms.GroupBox keyLegendGroup;
		private System.Windows.Forms.Label keyLegend3;
		private System.Windows.Forms.Label keyLegend2;
		private System.Windows.Forms.Label keyLegend1;
		private System.Windows.Forms.CheckBox keyBlankZero;
		private System.Windows.Forms.Label patternLegend3;
		private System.Windows.Forms.Label patternLegend2;
		private System.Windows.Forms.Label keyLegend6;
		private System.Windows.Forms.Label keyLegend5;
		private System.Windows.Forms.Label keyLegend4;
		private System.Windows.Forms.Label keyLegend8;
		private System.Windows.Forms.Label keyLegend7;
		private System.Windows.Forms.Panel stringPanel;
		private System.Windows.Forms.NumericUpDown stringLengthEdit;
		private System.Windows.Forms.Label stringLengthLabel;
		private System.Windows.Forms.Button okButt;
		private System.Windows.Forms.Button cancelButt;
		private System.Windows.Forms.CheckBox keyAlphCharOnly;
		private System.Windows.Forms.Label poolLabel;
		/// <summary>
		/// Holds only ComboBoxItem entries, which OnPictureTextChanged and
		/// poolCombo_SelectedIndexChanged cast to.
		/// </summary>
		private System.Windows.Forms.ComboBox poolCombo;
		private System.Windows.Forms.Button btnSaveAs;
		private System.Windows.Forms.Button btnDelete;
		/// <summary>
		/// Wraps the editing controls, so the constructor can move them up when the pool row is
		/// hidden.
		/// </summary>
		private System.Windows.Forms.Panel panelAllControls;
		#endregion

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.exampleLabel = new System.Windows.Forms.Label();
			this.exampleText = new System.Windows.Forms.Label();
			this.pictureLabel = new System.Windows.Forms.Label();
			this.pictureText = new System.Windows.Forms.TextBox();
			this.typeLabel = new System.Windows.Forms.Label();
			this.typeCombo = new System.Windows.Forms.ComboBox();
			this.propertyGroup = new System.Windows.Forms.GroupBox();
			this.timePanel = new System.Windows.Forms.Panel();
			this.timeBlankZero = new System.Windows.Forms.CheckBox();
			this.timeFormatCombo = new System.Windows.Forms.ComboBox();
			this.timeSeparatorCombo = new System.Windows.Forms.ComboBox();
			this.timeLeadingCharLable = new System.Windows.Forms.Label();
			this.timeLeadingCharCombo = new System.Windows.Forms.ComboBox();
			this.timeSeparatorLable = new System.Windows.Forms.Label();
			this.timeFormatLabel = new System.Windows.Forms.Label();
			this.stringPanel = new System.Windows.Forms.Panel();
			this.stringLengthEdit = new System.Windows.Forms.NumericUpDown();
			this.stringLengthLabel = new System.Windows.Forms.Label();
			this.keyPanel = new System.Windows.Forms.Panel();
			this.keyLegendGroup = new System.Windows.Forms.GroupBox();
			this.keyLegend8 = new System.Windows.Forms.Label();
			this.keyLegend7 = new System.Windows.Forms.Label();
			this.keyLegend6 = new System.Windows.Forms.Label();
			this.keyLegend5 = new System.Windows.Forms.Label();
			this.keyLegend4 = new System.Windows.Forms.Label();
			this.keyLegend3 = new System.Windows.Forms.Label();
			this.keyLegend2 = new System.Windows.Forms.Label();
			this.keyLegend1 = new System.Windows.Forms.Label();
			this.keyAlphCharOnly = new System.Windows.Forms.CheckBox();
			this.keyBlankZero = new System.Windows.Forms.CheckBox();
			this.patternPanel = new System.Windows.Forms.Panel();
			this.patternLegendGroup = new System.Windows.Forms.GroupBox();
			this.patternLegend3 = new System.Windows.Forms.Label();
			this.patternLegend2 = new System.Windows.Forms.Label();
			this.patternLegend1 = new System.Windows.Forms.Label();
			this.patternBlankZero = new System.Windows.Forms.CheckBox();
			this.scientificPanel = new System.Windows.Forms.Panel();
			this.scientificBlankZero = new System.Windows.Forms.CheckBox();
			this.scientificSeparatorLabel = new System.Windows.Forms.Label();
			this.scientificDecSeparatorLabel = new System.Windows.Forms.Label();
			this.scientificLeadingDigLabel = new System.Windows.Forms.Label();
			this.scientificNumCharsLabel = new System.Windows.Forms.Label();
			this.scientificSeparatorCombo = new System.Windows.Forms.ComboBox();
			this.scientificDecSeparatorCombo = new System.Windows.Forms.ComboBox();
			this.scientificLeadingDigEdit = new System.Windows.Forms.NumericUpDown();
			this.scientificNumCharsEdit = new System.Windows.Forms.NumericUpDown();
			this.datePanel = new System.Windows.Forms.Panel();
			this.dateBlankZero = new System.Windows.Forms.CheckBox();
			this.dateYearsLabel = new System.Windows.Forms.Label();
			this.dateRangeLabel = new System.Windows.Forms.Label();
			this.dateLeadingCharLabel = new System.Windows.Forms.Label();
			this.dateSeparatorLabel = new System.Windows.Forms.Label();
			this.dateFormatLabel = new System.Windows.Forms.Label();
			this.dateFormatCombo = new System.Windows.Forms.ComboBox();
			this.dateLeadingCharCombo = new System.Windows.Forms.ComboBox();
			this.dateSeparatorCombo = new System.Windows.Forms.ComboBox();
			this.dateRangeEdit = new System.Windows.Forms.NumericUpDown();
			this.currencyPanel = new System.Windows.Forms.Panel();
			this.currencyBlankZero = new System.Windows.Forms.CheckBox();
			this.currencySymbolEdit = new System.Windows.Forms.TextBox();
			this.currencyGroupingCombo = new System.Windows.Forms.ComboBox();
			this.currencyLeadingCharCombo = new System.Windows.Forms.ComboBox();
			this.currencyDecSeparatorCombo = new System.Windows.Forms.ComboBox();
			this.currencyNegSignCombo = new System.Windows.Forms.ComboBox();
			this.currencyCombo = new System.Windows.Forms.ComboBox();
			this.currencyDigitsNumEdit = new System.Windows.Forms.NumericUpDown();
			this.currencySizeEdit = new System.Windows.Forms.NumericUpDown();
			this.currencyGroupingLabel = new System.Windows.Forms.Label();
			this.currencyDigitsNumLabel = new System.Windows.Forms.Label();
			this.currencyLeadingCharLabel = new System.Windows.Forms.Label();
			this.currencySymbolLabel = new System.Windows.Forms.Label();
			this.currencyDecSeparatorLabel = new System.Windows.Forms.Label();
			this.currencyNegSignLabel = new System.Windows.Forms.Label();
			this.currencyLabel = new System.Windows.Forms.Label();
			this.currencySizeLabel = new System.Windows.Forms.Label();
			this.okButt = new System.Windows.Forms.Button();
			this.cancelButt = new System.Windows.Forms.Button();
			this.poolLabel = new System.Windows.Forms.Label();
			this.poolCombo = new System.Windows.Forms.ComboBox();
			this.btnSaveAs = new System.Windows.Forms.Button();
			this.btnDelete = new System.Windows.Forms.Button();
			this.panelAllControls = new System.Windows.Forms.Panel();
			this.propertyGroup.SuspendLayout();
			this.timePanel.SuspendLayout();
			this.stringPanel.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.stringLengthEdit)).BeginInit();
			this.keyPanel.SuspendLayout();
			this.keyLegendGroup.SuspendLayout();
			this.patternPanel.SuspendLayout();
			this.patternLegendGroup.SuspendLayout();
			this.scientificPanel.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.scientificLeadingDigEdit)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.scientificNumCharsEdit)).BeginInit();
			this.datePanel.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.dateRangeEdit)).BeginInit();
			this.currencyPanel.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.currencyDigitsNumEdit)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.currencySizeEdit)).BeginInit();
			this.panelAllControls.SuspendLayout();
			this.SuspendLayout();
			// 
			// exampleLabel
			// 
			this.exampleLabel.Location = new System.Drawing.Point(9, 10);
			this.exampleLabel.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
			this.exampleLabel.Name = "exampleLabel";
			this.exampleLabel.Size = new System.Drawing.Size(57, 13);
			this.exampleLabel.TabIndex = 0;
			this.exampleLabel.Text = "Example:";
			// 
			// exampleText
			// 
			this.exampleText.Location = new System.Drawing.Point(69, 10);
			this.exampleText.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
			this.exampleText.Name = "exampleText";
			this.exampleText.Size = new System.Drawing.Size(274, 13);
			this.exampleText.TabIndex = 1;
			// 
			// pictureLabel
			// 
			this.pictureLabel.Location = new System.Drawing.Point(6, 7);
			this.pictureLabel.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
			this.pictureLabel.Name = "pictureLabel";
			this.pictureLabel.Size = new System.Drawing.Size(48, 19);
			this.pictureLabel.TabIndex = 4;
			this.pictureLabel.Text = "&Picture:";
			// 
			// pictureText
			// 
			this.pictureText.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.pictureText.Location = new System.Drawing.Point(66, 7);
			this.pictureText.Margin = new System.Windows.Forms.Padding(2);
			this.pictureText.Name = "pictureText";
			this.pictureText.Size = new System.Drawing.Size(284, 20);
			this.pictureText.TabIndex = 5;
			this.pictureText.TextChanged += new System.EventHandler(this.OnPictureTextChanged);
			// 
			// typeLabel
			// 
			this.typeLabel.Location = new System.Drawing.Point(6, 36);
			this.typeLabel.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
			this.typeLabel.Name = "typeLabel";
			this.typeLabel.Size = new System.Drawing.Size(42, 19);
			this.typeLabel.TabIndex = 6;
			this.typeLabel.Text = "&Type:";
			// 
			// typeCombo
			// 
			this.typeCombo.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.typeCombo.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.typeCombo.FormattingEnabled = true;
			this.typeCombo.Items.AddRange(new object[] {
														"Numeric and Currency",
														"Scientific",
														"Date",
														"Time",
														"Pattern",
														"Key-in Template",
														"String"});
			this.typeCombo.Location = new System.Drawing.Point(66, 36);
			this.typeCombo.Margin = new System.Windows.Forms.Padding(2);
			this.typeCombo.Name = "typeCombo";
			this.typeCombo.Size = new System.Drawing.Size(284, 21);
			this.typeCombo.TabIndex = 7;
			this.typeCombo.SelectedIndexChanged += new System.EventHandler(this.OnPictureTypeChanged);
			// 
			// propertyGroup
			// 
			this.propertyGroup.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.propertyGroup.Controls.Add(this.timePanel);
			this.propertyGroup.Controls.Add(this.stringPanel);
			this.propertyGroup.Controls.Add(this.keyPanel);
			this.propertyGroup.Controls.Add(this.patternPanel);
			this.propertyGroup.Controls.Add(this.scientificPanel);
			this.propertyGroup.Controls.Add(this.datePanel);
			this.propertyGroup.Controls.Add(this.currencyPanel);
			this.propertyGroup.Location = new System.Drawing.Point(6, 64);
			this.propertyGroup.Margin = new System.Windows.Forms.Padding(2);
			this.propertyGroup.Name = "propertyGroup";
			this.propertyGroup.Padding = new System.Windows.Forms.Padding(2);
			this.propertyGroup.Size = new System.Drawing.Size(345, 270);
			this.propertyGroup.TabIndex = 8;
			this.propertyGroup.TabStop = false;
			this.propertyGroup.Text = "Properties";
			// 
			// timePanel
			// 
			this.timePanel.Controls.Add(this.timeBlankZero);
			this.timePanel.Controls.Add(this.timeFormatCombo);
			this.timePanel.Controls.Add(this.timeSeparatorCombo);
			this.timePanel.Controls.Add(this.timeLeadingCharLable);
			this.timePanel.Controls.Add(this.timeLeadingCharCombo);
			this.timePanel.Controls.Add(this.timeSeparatorLable);
			this.timePanel.Controls.Add(this.timeFormatLabel);
			this.timePanel.Enabled = false;
			this.timePanel.Location = new System.Drawing.Point(42, 72);
			this.timePanel.Margin = new System.Windows.Forms.Padding(2);
			this.timePanel.Name = "timePanel";
			this.timePanel.Size = new System.Drawing.Size(312, 218);
			this.timePanel.TabIndex = 6;
			this.timePanel.Visible = false;
			// 
			// timeBlankZero
			// 
			this.timeBlankZero.AutoSize = true;
			this.timeBlankZero.Location = new System.Drawing.Point(9, 88);
			this.timeBlankZero.Margin = new System.Windows.Forms.Padding(2);
			this.timeBlankZero.Name = "timeBlankZero";
			this.timeBlankZero.Size = new System.Drawing.Size(105, 17);
			this.timeBlankZero.TabIndex = 6;
			this.timeBlankZero.Text = "&Blank when zero";
			this.timeBlankZero.UseVisualStyleBackColor = true;
			this.timeBlankZero.CheckedChanged += new System.EventHandler(this.OnTimeBlankZeroChanged);
			// 
			// timeFormatCombo
			// 
			this.timeFormatCombo.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.timeFormatCombo.FormattingEnabled = true;
			this.timeFormatCombo.Location = new System.Drawing.Point(132, 6);
			this.timeFormatCombo.Margin = new System.Windows.Forms.Padding(2);
			this.timeFormatCombo.Name = "timeFormatCombo";
			this.timeFormatCombo.Size = new System.Drawing.Size(117, 21);
			this.timeFormatCombo.TabIndex = 1;
			this.timeFormatCombo.Items.AddRange(new object[] {
													 "hh:mm",
													 "hhmm",
													 "hh:mmXM",
													 "hh:mm:ss",
													 "hhmmss",
													 "hh:mm:ssXM",
													 "Windows Short",
													 "Windows Long"});
			this.timeFormatCombo.SelectedIndexChanged += new System.EventHandler(this.OnTimeFormatChanged);
			// 
			// timeSeparatorCombo
			// 
			this.timeSeparatorCombo.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.timeSeparatorCombo.FormattingEnabled = true;
			this.timeSeparatorCombo.Items.AddRange(new object[] {
														"Standard",
														"Period",
														"Dash",
														"Space",
														"Comma"});
			this.timeSeparatorCombo.Location = new System.Drawing.Point(132, 32);
			this.timeSeparatorCombo.Margin = new System.Windows.Forms.Padding(2);
			this.timeSeparatorCombo.Name = "timeSeparatorCombo";
			this.timeSeparatorCombo.Size = new System.Drawing.Size(117, 21);
			this.timeSeparatorCombo.TabIndex = 3;
			this.timeSeparatorCombo.SelectedIndexChanged += new System.EventHandler(this.OnTimeSeparatorChanged);
			// 
			// timeLeadingCharLable
			// 
			this.timeLeadingCharLable.Location = new System.Drawing.Point(9, 62);
			this.timeLeadingCharLable.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
			this.timeLeadingCharLable.Name = "timeLeadingCharLable";
			this.timeLeadingCharLable.Size = new System.Drawing.Size(102, 19);
			this.timeLeadingCharLable.TabIndex = 4;
			this.timeLeadingCharLable.Text = "&Leading character:";
			// 
			// timeLeadingCharCombo
			// 
			this.timeLeadingCharCombo.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.timeLeadingCharCombo.FormattingEnabled = true;
			this.timeLeadingCharCombo.Items.AddRange(new object[] {
															"Zero",
															"Blank"});
			this.timeLeadingCharCombo.Location = new System.Drawing.Point(132, 58);
			this.timeLeadingCharCombo.Margin = new System.Windows.Forms.Padding(2);
			this.timeLeadingCharCombo.Name = "timeLeadingCharCombo";
			this.timeLeadingCharCombo.Size = new System.Drawing.Size(117, 21);
			this.timeLeadingCharCombo.TabIndex = 5;
			this.timeLeadingCharCombo.SelectedIndexChanged += new System.EventHandler(this.OnTimeLeadCharChanged);
			// 
			// timeSeparatorLable
			// 
			this.timeSeparatorLable.Location = new System.Drawing.Point(9, 36);
			this.timeSeparatorLable.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
			this.timeSeparatorLable.Name = "timeSeparatorLable";
			this.timeSeparatorLable.Size = new System.Drawing.Size(66, 19);
			this.timeSeparatorLable.TabIndex = 2;
			this.timeSeparatorLable.Text = "&Separator:";
			// 
			// timeFormatLabel
			// 
			this.timeFormatLabel.Location = new System.Drawing.Point(9, 10);
			this.timeFormatLabel.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
			this.timeFormatLabel.Name = "timeFormatLabel";
			this.timeFormatLabel.Size = new System.Drawing.Size(48, 19);
			this.timeFormatLabel.TabIndex = 0;
			this.timeFormatLabel.Text = "&Format:";
			// 
			// stringPanel
			// 
			this.stringPanel.Controls.Add(this.stringLengthEdit);
			this.stringPanel.Controls.Add(this.stringLengthLabel);
			this.stringPanel.Enabled = false;
			this.stringPanel.Location = new System.Drawing.Point(9, 20);
			this.stringPanel.Margin = new System.Windows.Forms.Padding(2);
			this.stringPanel.Name = "stringPanel";
			this.stringPanel.Size = new System.Drawing.Size(186, 42);
			this.stringPanel.TabIndex = 0;
			this.stringPanel.Visible = false;
			// 
			// stringLengthEdit
			// 
			this.stringLengthEdit.Location = new System.Drawing.Point(99, 10);
			this.stringLengthEdit.Margin = new System.Windows.Forms.Padding(2);
			this.stringLengthEdit.Maximum = new System.Decimal(new int[] {
																			255,
																			0,
																			0,
																			0});
			this.stringLengthEdit.Minimum = new System.Decimal(new int[] {
																			1,
																			0,
																			0,
																			0});
			this.stringLengthEdit.Name = "stringLengthEdit";
			this.stringLengthEdit.Size = new System.Drawing.Size(66, 20);
			this.stringLengthEdit.TabIndex = 1;
			this.stringLengthEdit.Value = new System.Decimal(new int[] {
																		  1,
																		  0,
																		  0,
																		  0});
			this.stringLengthEdit.ValueChanged += new System.EventHandler(this.OnStringLengthChanged);
			// 
			// stringLengthLabel
			// 
			this.stringLengthLabel.Location = new System.Drawing.Point(9, 10);
			this.stringLengthLabel.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
			this.stringLengthLabel.Name = "stringLengthLabel";
			this.stringLengthLabel.Size = new System.Drawing.Size(90, 19);
			this.stringLengthLabel.TabIndex = 0;
			this.stringLengthLabel.Text = "&Length of string:";
			// 
			// keyPanel
			// 
			this.keyPanel.Controls.Add(this.keyLegendGroup);
			this.keyPanel.Controls.Add(this.keyAlphCharOnly);
			this.keyPanel.Controls.Add(this.keyBlankZero);
			this.keyPanel.Enabled = false;
			this.keyPanel.Location = new System.Drawing.Point(102, 88);
			this.keyPanel.Margin = new System.Windows.Forms.Padding(2);
			this.keyPanel.Name = "keyPanel";
			this.keyPanel.Size = new System.Drawing.Size(330, 234);
			this.keyPanel.TabIndex = 4;
			this.keyPanel.Visible = false;
			// 
			// keyLegendGroup
			// 
			this.keyLegendGroup.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.keyLegendGroup.Controls.Add(this.keyLegend8);
			this.keyLegendGroup.Controls.Add(this.keyLegend7);
			this.keyLegendGroup.Controls.Add(this.keyLegend6);
			this.keyLegendGroup.Controls.Add(this.keyLegend5);
			this.keyLegendGroup.Controls.Add(this.keyLegend4);
			this.keyLegendGroup.Controls.Add(this.keyLegend3);
			this.keyLegendGroup.Controls.Add(this.keyLegend2);
			this.keyLegendGroup.Controls.Add(this.keyLegend1);
			this.keyLegendGroup.Location = new System.Drawing.Point(9, 0);
			this.keyLegendGroup.Margin = new System.Windows.Forms.Padding(2);
			this.keyLegendGroup.Name = "keyLegendGroup";
			this.keyLegendGroup.Padding = new System.Windows.Forms.Padding(2);
			this.keyLegendGroup.Size = new System.Drawing.Size(312, 182);
			this.keyLegendGroup.TabIndex = 0;
			this.keyLegendGroup.TabStop = false;
			this.keyLegendGroup.Text = "Legend";
			// 
			// keyLegend8
			// 
			this.keyLegend8.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.keyLegend8.Location = new System.Drawing.Point(9, 156);
			this.keyLegend8.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
			this.keyLegend8.Name = "keyLegend8";
			this.keyLegend8.Size = new System.Drawing.Size(294, 19);
			this.keyLegend8.TabIndex = 0;
			this.keyLegend8.Text = "\\ : Accept next character (including <#?^_| and \\)";
			// 
			// keyLegend7
			// 
			this.keyLegend7.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.keyLegend7.Location = new System.Drawing.Point(9, 136);
			this.keyLegend7.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
			this.keyLegend7.Name = "keyLegend7";
			this.keyLegend7.Size = new System.Drawing.Size(294, 19);
			this.keyLegend7.TabIndex = 7;
			this.keyLegend7.Text = "character : Any character except <#?^_| and \\";
			// 
			// keyLegend6
			// 
			this.keyLegend6.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.keyLegend6.Location = new System.Drawing.Point(9, 117);
			this.keyLegend6.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
			this.keyLegend6.Name = "keyLegend6";
			this.keyLegend6.Size = new System.Drawing.Size(294, 19);
			this.keyLegend6.TabIndex = 6;
			this.keyLegend6.Text = "| : Previous character can be the last accepted";
			// 
			// keyLegend5
			// 
			this.keyLegend5.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.keyLegend5.Location = new System.Drawing.Point(9, 98);
			this.keyLegend5.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
			this.keyLegend5.Name = "keyLegend5";
			this.keyLegend5.Size = new System.Drawing.Size(294, 19);
			this.keyLegend5.TabIndex = 5;
			this.keyLegend5.Text = "_ : Accept a lower case character";
			// 
			// keyLegend4
			// 
			this.keyLegend4.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.keyLegend4.Location = new System.Drawing.Point(9, 78);
			this.keyLegend4.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
			this.keyLegend4.Name = "keyLegend4";
			this.keyLegend4.Size = new System.Drawing.Size(294, 19);
			this.keyLegend4.TabIndex = 4;
			this.keyLegend4.Text = "^ : Accept an upper case character";
			// 
			// keyLegend3
			// 
			this.keyLegend3.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.keyLegend3.Location = new System.Drawing.Point(9, 58);
			this.keyLegend3.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
			this.keyLegend3.Name = "keyLegend3";
			this.keyLegend3.Size = new System.Drawing.Size(294, 19);
			this.keyLegend3.TabIndex = 3;
			this.keyLegend3.Text = "? : Accept any character (even non-display)";
			// 
			// keyLegend2
			// 
			this.keyLegend2.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.keyLegend2.Location = new System.Drawing.Point(9, 39);
			this.keyLegend2.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
			this.keyLegend2.Name = "keyLegend2";
			this.keyLegend2.Size = new System.Drawing.Size(294, 19);
			this.keyLegend2.TabIndex = 2;
			this.keyLegend2.Text = "# : Accept an integer";
			// 
			// keyLegend1
			// 
			this.keyLegend1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.keyLegend1.Location = new System.Drawing.Point(9, 20);
			this.keyLegend1.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
			this.keyLegend1.Name = "keyLegend1";
			this.keyLegend1.Size = new System.Drawing.Size(294, 19);
			this.keyLegend1.TabIndex = 1;
			this.keyLegend1.Text = "< : Accept an integer (blank if zero)";
			// 
			// keyAlphCharOnly
			// 
			this.keyAlphCharOnly.AutoSize = true;
			this.keyAlphCharOnly.Location = new System.Drawing.Point(9, 188);
			this.keyAlphCharOnly.Margin = new System.Windows.Forms.Padding(2);
			this.keyAlphCharOnly.Name = "keyAlphCharOnly";
			this.keyAlphCharOnly.Size = new System.Drawing.Size(159, 17);
			this.keyAlphCharOnly.TabIndex = 1;
			this.keyAlphCharOnly.Text = "&Alphabetical characters only";
			this.keyAlphCharOnly.UseVisualStyleBackColor = true;
			this.keyAlphCharOnly.CheckedChanged += new System.EventHandler(this.OnKeyAlphCharOnlyChanged);
			// 
			// keyBlankZero
			// 
			this.keyBlankZero.AutoSize = true;
			this.keyBlankZero.Location = new System.Drawing.Point(9, 208);
			this.keyBlankZero.Margin = new System.Windows.Forms.Padding(2);
			this.keyBlankZero.Name = "keyBlankZero";
			this.keyBlankZero.Size = new System.Drawing.Size(105, 17);
			this.keyBlankZero.TabIndex = 2;
			this.keyBlankZero.Text = "&Blank when zero";
			this.keyBlankZero.UseVisualStyleBackColor = true;
			this.keyBlankZero.CheckedChanged += new System.EventHandler(this.OnKeyBlankZeroChanged);
			// 
			// patternPanel
			// 
			this.patternPanel.Controls.Add(this.patternLegendGroup);
			this.patternPanel.Controls.Add(this.patternBlankZero);
			this.patternPanel.Enabled = false;
			this.patternPanel.Location = new System.Drawing.Point(147, 78);
			this.patternPanel.Margin = new System.Windows.Forms.Padding(2);
			this.patternPanel.Name = "patternPanel";
			this.patternPanel.Size = new System.Drawing.Size(300, 214);
			this.patternPanel.TabIndex = 5;
			this.patternPanel.Visible = false;
			// 
			// patternLegendGroup
			// 
			this.patternLegendGroup.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.patternLegendGroup.Controls.Add(this.patternLegend3);
			this.patternLegendGroup.Controls.Add(this.patternLegend2);
			this.patternLegendGroup.Controls.Add(this.patternLegend1);
			this.patternLegendGroup.Location = new System.Drawing.Point(9, 0);
			this.patternLegendGroup.Margin = new System.Windows.Forms.Padding(2);
			this.patternLegendGroup.Name = "patternLegendGroup";
			this.patternLegendGroup.Padding = new System.Windows.Forms.Padding(2);
			this.patternLegendGroup.Size = new System.Drawing.Size(282, 94);
			this.patternLegendGroup.TabIndex = 0;
			this.patternLegendGroup.TabStop = false;
			this.patternLegendGroup.Text = "Legend";
			// 
			// patternLegend3
			// 
			this.patternLegend3.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.patternLegend3.Location = new System.Drawing.Point(9, 58);
			this.patternLegend3.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
			this.patternLegend3.Name = "patternLegend3";
			this.patternLegend3.Size = new System.Drawing.Size(264, 19);
			this.patternLegend3.TabIndex = 2;
			this.patternLegend3.Text = "x : Any Displayable Character";
			// 
			// patternLegend2
			// 
			this.patternLegend2.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.patternLegend2.Location = new System.Drawing.Point(9, 39);
			this.patternLegend2.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
			this.patternLegend2.Name = "patternLegend2";
			this.patternLegend2.Size = new System.Drawing.Size(264, 19);
			this.patternLegend2.TabIndex = 1;
			this.patternLegend2.Text = "# : Integer Position";
			// 
			// patternLegend1
			// 
			this.patternLegend1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.patternLegend1.Location = new System.Drawing.Point(9, 20);
			this.patternLegend1.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
			this.patternLegend1.Name = "patternLegend1";
			this.patternLegend1.Size = new System.Drawing.Size(264, 19);
			this.patternLegend1.TabIndex = 0;
			this.patternLegend1.Text = "< : Integer Position (blank if zero)";
			// 
			// patternBlankZero
			// 
			this.patternBlankZero.AutoSize = true;
			this.patternBlankZero.Location = new System.Drawing.Point(9, 101);
			this.patternBlankZero.Margin = new System.Windows.Forms.Padding(2);
			this.patternBlankZero.Name = "patternBlankZero";
			this.patternBlankZero.Size = new System.Drawing.Size(105, 17);
			this.patternBlankZero.TabIndex = 1;
			this.patternBlankZero.Text = "&Blank when zero";
			this.patternBlankZero.UseVisualStyleBackColor = true;
			this.patternBlankZero.CheckedChanged += new System.EventHandler(this.OnPatternBlankZeroChanged);
			// 
			// scientificPanel
			// 
			this.scientificPanel.Controls.Add(this.scientificBlankZero);
			this.scientificPanel.Controls.Add(this.scientificSeparatorLabel);
			this.scientificPanel.Controls.Add(this.scientificDecSeparatorLabel);
			this.scientificPanel.Controls.Add(this.scientificLeadingDigLabel);
			this.scientificPanel.Controls.Add(this.scientificNumCharsLabel);
			this.scientificPanel.Controls.Add(this.scientificSeparatorCombo);
			this.scientificPanel.Controls.Add(this.scientificDecSeparatorCombo);
			this.scientificPanel.Controls.Add(this.scientificLeadingDigEdit);
			this.scientificPanel.Controls.Add(this.scientificNumCharsEdit);
			this.scientificPanel.Enabled = false;
			this.scientificPanel.Location = new System.Drawing.Point(216, 29);
			this.scientificPanel.Margin = new System.Windows.Forms.Padding(2);
			this.scientificPanel.Name = "scientificPanel";
			this.scientificPanel.Size = new System.Drawing.Size(279, 150);
			this.scientificPanel.TabIndex = 3;
			this.scientificPanel.Visible = false;
			// 
			// scientificBlankZero
			// 
			this.scientificBlankZero.AutoSize = true;
			this.scientificBlankZero.Location = new System.Drawing.Point(9, 114);
			this.scientificBlankZero.Margin = new System.Windows.Forms.Padding(2);
			this.scientificBlankZero.Name = "scientificBlankZero";
			this.scientificBlankZero.Size = new System.Drawing.Size(105, 17);
			this.scientificBlankZero.TabIndex = 8;
			this.scientificBlankZero.Text = "&Blank when zero";
			this.scientificBlankZero.UseVisualStyleBackColor = true;
			this.scientificBlankZero.CheckedChanged += new System.EventHandler(this.OnScientificBlankZeroChanged);
			// 
			// scientificSeparatorLabel
			// 
			this.scientificSeparatorLabel.Location = new System.Drawing.Point(9, 88);
			this.scientificSeparatorLabel.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
			this.scientificSeparatorLabel.Name = "scientificSeparatorLabel";
			this.scientificSeparatorLabel.Size = new System.Drawing.Size(66, 19);
			this.scientificSeparatorLabel.TabIndex = 6;
			this.scientificSeparatorLabel.Text = "&Separator:";
			// 
			// scientificDecSeparatorLabel
			// 
			this.scientificDecSeparatorLabel.Location = new System.Drawing.Point(9, 62);
			this.scientificDecSeparatorLabel.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
			this.scientificDecSeparatorLabel.Name = "scientificDecSeparatorLabel";
			this.scientificDecSeparatorLabel.Size = new System.Drawing.Size(105, 19);
			this.scientificDecSeparatorLabel.TabIndex = 4;
			this.scientificDecSeparatorLabel.Text = "&Decimal separator:";
			// 
			// scientificLeadingDigLabel
			// 
			this.scientificLeadingDigLabel.Location = new System.Drawing.Point(9, 36);
			this.scientificLeadingDigLabel.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
			this.scientificLeadingDigLabel.Name = "scientificLeadingDigLabel";
			this.scientificLeadingDigLabel.Size = new System.Drawing.Size(81, 19);
			this.scientificLeadingDigLabel.TabIndex = 2;
			this.scientificLeadingDigLabel.Text = "&Leading digits:";
			// 
			// scientificNumCharsLabel
			// 
			this.scientificNumCharsLabel.Location = new System.Drawing.Point(9, 10);
			this.scientificNumCharsLabel.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
			this.scientificNumCharsLabel.Name = "scientificNumCharsLabel";
			this.scientificNumCharsLabel.Size = new System.Drawing.Size(129, 19);
			this.scientificNumCharsLabel.TabIndex = 0;
			this.scientificNumCharsLabel.Text = "&Numbers and characters:";
			// 
			// scientificSeparatorCombo
			// 
			this.scientificSeparatorCombo.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.scientificSeparatorCombo.FormattingEnabled = true;
			this.scientificSeparatorCombo.Items.AddRange(new object[] {
																"Period",
																"Comma"});
			this.scientificSeparatorCombo.Location = new System.Drawing.Point(141, 88);
			this.scientificSeparatorCombo.Margin = new System.Windows.Forms.Padding(2);
			this.scientificSeparatorCombo.Name = "scientificSeparatorCombo";
			this.scientificSeparatorCombo.Size = new System.Drawing.Size(92, 21);
			this.scientificSeparatorCombo.TabIndex = 7;
			this.scientificSeparatorCombo.SelectedIndexChanged += new System.EventHandler(this.OnScientificSeparatorChanged);
			// 
			// scientificDecSeparatorCombo
			// 
			this.scientificDecSeparatorCombo.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.scientificDecSeparatorCombo.FormattingEnabled = true;
			this.scientificDecSeparatorCombo.Items.AddRange(new object[] {
																   "Period",
																   "Comma",
																   "Space"});
			this.scientificDecSeparatorCombo.Location = new System.Drawing.Point(141, 62);
			this.scientificDecSeparatorCombo.Margin = new System.Windows.Forms.Padding(2);
			this.scientificDecSeparatorCombo.Name = "scientificDecSeparatorCombo";
			this.scientificDecSeparatorCombo.Size = new System.Drawing.Size(92, 21);
			this.scientificDecSeparatorCombo.TabIndex = 5;
			this.scientificDecSeparatorCombo.SelectedIndexChanged += new System.EventHandler(this.OnScientificDecSeparatorChanged);
			// 
			// scientificLeadingDigEdit
			// 
			this.scientificLeadingDigEdit.Location = new System.Drawing.Point(141, 36);
			this.scientificLeadingDigEdit.Margin = new System.Windows.Forms.Padding(2);
			this.scientificLeadingDigEdit.Maximum = new System.Decimal(new int[] {
																				   255,
																				   0,
																				   0,
																				   0});
			this.scientificLeadingDigEdit.Name = "scientificLeadingDigEdit";
			this.scientificLeadingDigEdit.Size = new System.Drawing.Size(63, 20);
			this.scientificLeadingDigEdit.TabIndex = 3;
			this.scientificLeadingDigEdit.Value = new System.Decimal(new int[] {
																				   8,
																				   0,
																				   0,
																				   0});
			this.scientificLeadingDigEdit.ValueChanged += new System.EventHandler(this.OnScientificLeadingDigitsChanged);
			// 
			// scientificNumCharsEdit
			// 
			this.scientificNumCharsEdit.Location = new System.Drawing.Point(141, 10);
			this.scientificNumCharsEdit.Margin = new System.Windows.Forms.Padding(2);
			this.scientificNumCharsEdit.Maximum = new System.Decimal(new int[] {
																				   255,
																				   0,
																				   0,
																				   0});
			this.scientificNumCharsEdit.Minimum = new System.Decimal(new int[] {
																				   8,
																				   0,
																				   0,
																				   0});
			this.scientificNumCharsEdit.Name = "scientificNumCharsEdit";
			this.scientificNumCharsEdit.Size = new System.Drawing.Size(63, 20);
			this.scientificNumCharsEdit.TabIndex = 1;
			this.scientificNumCharsEdit.Value = new System.Decimal(new int[] {
																				 8,
																				 0,
																				 0,
																				 0});
			this.scientificNumCharsEdit.ValueChanged += new System.EventHandler(this.OnScientificCharNumChanged);
			// 
			// datePanel
			// 
			this.datePanel.Controls.Add(this.dateBlankZero);
			this.datePanel.Controls.Add(this.dateYearsLabel);
			this.datePanel.Controls.Add(this.dateRangeLabel);
			this.datePanel.Controls.Add(this.dateLeadingCharLabel);
			this.datePanel.Controls.Add(this.dateSeparatorLabel);
			this.datePanel.Controls.Add(this.dateFormatLabel);
			this.datePanel.Controls.Add(this.dateFormatCombo);
			this.datePanel.Controls.Add(this.dateLeadingCharCombo);
			this.datePanel.Controls.Add(this.dateSeparatorCombo);
			this.datePanel.Controls.Add(this.dateRangeEdit);
			this.datePanel.Enabled = false;
			this.datePanel.Location = new System.Drawing.Point(201, 46);
			this.datePanel.Margin = new System.Windows.Forms.Padding(2);
			this.datePanel.Name = "datePanel";
			this.datePanel.Size = new System.Drawing.Size(327, 234);
			this.datePanel.TabIndex = 2;
			this.datePanel.Visible = false;
			// 
			// dateBlankZero
			// 
			this.dateBlankZero.AutoSize = true;
			this.dateBlankZero.Location = new System.Drawing.Point(9, 114);
			this.dateBlankZero.Margin = new System.Windows.Forms.Padding(2);
			this.dateBlankZero.Name = "dateBlankZero";
			this.dateBlankZero.RightToLeft = System.Windows.Forms.RightToLeft.No;
			this.dateBlankZero.Size = new System.Drawing.Size(105, 17);
			this.dateBlankZero.TabIndex = 9;
			this.dateBlankZero.Text = "&Blank when zero";
			this.dateBlankZero.UseVisualStyleBackColor = true;
			this.dateBlankZero.CheckedChanged += new System.EventHandler(this.OnDateBlankZeroChanged);
			// 
			// dateYearsLabel
			// 
			this.dateYearsLabel.Location = new System.Drawing.Point(177, 88);
			this.dateYearsLabel.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
			this.dateYearsLabel.Name = "dateYearsLabel";
			this.dateYearsLabel.Size = new System.Drawing.Size(120, 19);
			this.dateYearsLabel.TabIndex = 8;
			this.dateYearsLabel.Text = "Years before current";
			// 
			// dateRangeLabel
			// 
			this.dateRangeLabel.Location = new System.Drawing.Point(9, 88);
			this.dateRangeLabel.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
			this.dateRangeLabel.Name = "dateRangeLabel";
			this.dateRangeLabel.Size = new System.Drawing.Size(120, 19);
			this.dateRangeLabel.TabIndex = 6;
			this.dateRangeLabel.Text = "Two &digits date range:";
			// 
			// dateLeadingCharLabel
			// 
			this.dateLeadingCharLabel.Location = new System.Drawing.Point(9, 62);
			this.dateLeadingCharLabel.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
			this.dateLeadingCharLabel.Name = "dateLeadingCharLabel";
			this.dateLeadingCharLabel.Size = new System.Drawing.Size(102, 19);
			this.dateLeadingCharLabel.TabIndex = 4;
			this.dateLeadingCharLabel.Text = "&Leading character:";
			// 
			// dateSeparatorLabel
			// 
			this.dateSeparatorLabel.Location = new System.Drawing.Point(9, 36);
			this.dateSeparatorLabel.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
			this.dateSeparatorLabel.Name = "dateSeparatorLabel";
			this.dateSeparatorLabel.Size = new System.Drawing.Size(66, 19);
			this.dateSeparatorLabel.TabIndex = 2;
			this.dateSeparatorLabel.Text = "&Separator:";
			// 
			// dateFormatLabel
			// 
			this.dateFormatLabel.Location = new System.Drawing.Point(9, 10);
			this.dateFormatLabel.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
			this.dateFormatLabel.Name = "dateFormatLabel";
			this.dateFormatLabel.Size = new System.Drawing.Size(48, 19);
			this.dateFormatLabel.TabIndex = 0;
			this.dateFormatLabel.Text = "&Format:";
			// 
			// dateFormatCombo
			// 
			this.dateFormatCombo.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.dateFormatCombo.FormattingEnabled = true;
			this.dateFormatCombo.Items.AddRange(new object[] {
														 "mm/dd/yy",
														 "mm/dd/yyyy",
														 "mmm dd, yyyy",
														 "mmmmmmmmm dd, yyyy",
														 "dd/mm/yy",
														 "dd/mm/yyyy",
														 "dd mmm yy",
														 "dd mmm yyyy",
														 "yy/mm/dd",
														 "yyyy/mm/dd",
														 "yymmdd",
														 "yyyymmdd",
														 "mm/yy",
														 "mm/yyyy",
														 "yy/mm",
														 "yyyy/mm",
														 "Windows Short",
														 "Windows Long"});
			this.dateFormatCombo.Location = new System.Drawing.Point(132, 10);
			this.dateFormatCombo.Margin = new System.Windows.Forms.Padding(2);
			this.dateFormatCombo.Name = "dateFormatCombo";
			this.dateFormatCombo.Size = new System.Drawing.Size(148, 21);
			this.dateFormatCombo.TabIndex = 1;
			this.dateFormatCombo.SelectedIndexChanged += new System.EventHandler(this.OnDateFormatChanged);
			// 
			// dateLeadingCharCombo
			// 
			this.dateLeadingCharCombo.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.dateLeadingCharCombo.FormattingEnabled = true;
			this.dateLeadingCharCombo.Items.AddRange(new object[] {
															  "Zero",
															  "Blank",
															  "Asterisk"});
			this.dateLeadingCharCombo.Location = new System.Drawing.Point(132, 62);
			this.dateLeadingCharCombo.Margin = new System.Windows.Forms.Padding(2);
			this.dateLeadingCharCombo.Name = "dateLeadingCharCombo";
			this.dateLeadingCharCombo.Size = new System.Drawing.Size(148, 21);
			this.dateLeadingCharCombo.TabIndex = 5;
			this.dateLeadingCharCombo.SelectedIndexChanged += new System.EventHandler(this.OnDateLeadCharChanged);
			// 
			// dateSeparatorCombo
			// 
			this.dateSeparatorCombo.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.dateSeparatorCombo.FormattingEnabled = true;
			this.dateSeparatorCombo.Items.AddRange(new object[] {
														  "Standard",
														  "Period",
														  "Dash",
														  "Space",
														  "Comma"});
			this.dateSeparatorCombo.Location = new System.Drawing.Point(132, 36);
			this.dateSeparatorCombo.Margin = new System.Windows.Forms.Padding(2);
			this.dateSeparatorCombo.Name = "dateSeparatorCombo";
			this.dateSeparatorCombo.Size = new System.Drawing.Size(148, 21);
			this.dateSeparatorCombo.TabIndex = 3;
			this.dateSeparatorCombo.SelectedIndexChanged += new System.EventHandler(this.OnDateSeparatorChanged);
			// 
			// dateRangeEdit
			// 
			this.dateRangeEdit.Location = new System.Drawing.Point(132, 88);
			this.dateRangeEdit.Margin = new System.Windows.Forms.Padding(2);
			this.dateRangeEdit.Maximum = new System.Decimal(new int[] {
																		  99,
																		  0,
																		  0,
																		  0});
			this.dateRangeEdit.Name = "dateRangeEdit";
			this.dateRangeEdit.Size = new System.Drawing.Size(39, 20);
			this.dateRangeEdit.TabIndex = 7;
			this.dateRangeEdit.Value = new System.Decimal(new int[] {
																		8,
																		0,
																		0,
																		0});
			this.dateRangeEdit.ValueChanged += new System.EventHandler(this.OnDateRangeChanged);
			// 
			// currencyPanel
			// 
			this.currencyPanel.Controls.Add(this.currencyBlankZero);
			this.currencyPanel.Controls.Add(this.currencySymbolEdit);
			this.currencyPanel.Controls.Add(this.currencyGroupingCombo);
			this.currencyPanel.Controls.Add(this.currencyLeadingCharCombo);
			this.currencyPanel.Controls.Add(this.currencyDecSeparatorCombo);
			this.currencyPanel.Controls.Add(this.currencyNegSignCombo);
			this.currencyPanel.Controls.Add(this.currencyCombo);
			this.currencyPanel.Controls.Add(this.currencyDigitsNumEdit);
			this.currencyPanel.Controls.Add(this.currencySizeEdit);
			this.currencyPanel.Controls.Add(this.currencyGroupingLabel);
			this.currencyPanel.Controls.Add(this.currencyDigitsNumLabel);
			this.currencyPanel.Controls.Add(this.currencyLeadingCharLabel);
			this.currencyPanel.Controls.Add(this.currencySymbolLabel);
			this.currencyPanel.Controls.Add(this.currencyDecSeparatorLabel);
			this.currencyPanel.Controls.Add(this.currencyNegSignLabel);
			this.currencyPanel.Controls.Add(this.currencyLabel);
			this.currencyPanel.Controls.Add(this.currencySizeLabel);
			this.currencyPanel.Enabled = false;
			this.currencyPanel.Location = new System.Drawing.Point(234, 16);
			this.currencyPanel.Margin = new System.Windows.Forms.Padding(2);
			this.currencyPanel.Name = "currencyPanel";
			this.currencyPanel.Size = new System.Drawing.Size(340, 210);
			this.currencyPanel.TabIndex = 1;
			this.currencyPanel.Visible = false;
			// 
			// currencyBlankZero
			// 
			this.currencyBlankZero.AutoSize = true;
			this.currencyBlankZero.Location = new System.Drawing.Point(9, 166);
			this.currencyBlankZero.Margin = new System.Windows.Forms.Padding(2);
			this.currencyBlankZero.Name = "currencyBlankZero";
			this.currencyBlankZero.Size = new System.Drawing.Size(105, 17);
			this.currencyBlankZero.TabIndex = 16;
			this.currencyBlankZero.Text = "&Blank when zero";
			this.currencyBlankZero.UseVisualStyleBackColor = true;
			this.currencyBlankZero.CheckedChanged += new System.EventHandler(this.OnCurrencyBlankZeroChanged);
			// 
			// currencySymbolEdit
			// 
			this.currencySymbolEdit.Location = new System.Drawing.Point(258, 36);
			this.currencySymbolEdit.Margin = new System.Windows.Forms.Padding(2);
			this.currencySymbolEdit.Name = "currencySymbolEdit";
			this.currencySymbolEdit.Size = new System.Drawing.Size(55, 20);
			this.currencySymbolEdit.TabIndex = 7;
			this.currencySymbolEdit.Text = "$";
			this.currencySymbolEdit.TextChanged += new System.EventHandler(this.OnCurrencyTextChanged);
			// 
			// currencyGroupingCombo
			// 
			this.currencyGroupingCombo.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.currencyGroupingCombo.FormattingEnabled = true;
			this.currencyGroupingCombo.Items.AddRange(new object[] {
															 "Comma",
															 "Period",
															 "Space",
															 "Hyphen"});
			this.currencyGroupingCombo.Location = new System.Drawing.Point(111, 140);
			this.currencyGroupingCombo.Margin = new System.Windows.Forms.Padding(2);
			this.currencyGroupingCombo.Name = "currencyGroupingCombo";
			this.currencyGroupingCombo.Size = new System.Drawing.Size(92, 21);
			this.currencyGroupingCombo.TabIndex = 15;
			this.currencyGroupingCombo.SelectedIndexChanged += new System.EventHandler(this.OnCurrencyGroupingChanged);
			// 
			// currencyLeadingCharCombo
			// 
			this.currencyLeadingCharCombo.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.currencyLeadingCharCombo.FormattingEnabled = true;
			this.currencyLeadingCharCombo.Items.AddRange(new object[] {
																  "Clip",
																  "Zero",
																  "Space",
																  "Asterisk"});
			this.currencyLeadingCharCombo.Location = new System.Drawing.Point(111, 114);
			this.currencyLeadingCharCombo.Margin = new System.Windows.Forms.Padding(2);
			this.currencyLeadingCharCombo.Name = "currencyLeadingCharCombo";
			this.currencyLeadingCharCombo.Size = new System.Drawing.Size(92, 21);
			this.currencyLeadingCharCombo.TabIndex = 13;
			this.currencyLeadingCharCombo.SelectedIndexChanged += new System.EventHandler(this.OnCurrencyLeadCharChanged);
			// 
			// currencyDecSeparatorCombo
			// 
			this.currencyDecSeparatorCombo.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.currencyDecSeparatorCombo.FormattingEnabled = true;
			this.currencyDecSeparatorCombo.Items.AddRange(new object[] {
																	"Period",
																	"Comma",
																	"None"});
			this.currencyDecSeparatorCombo.Location = new System.Drawing.Point(111, 88);
			this.currencyDecSeparatorCombo.Margin = new System.Windows.Forms.Padding(2);
			this.currencyDecSeparatorCombo.Name = "currencyDecSeparatorCombo";
			this.currencyDecSeparatorCombo.Size = new System.Drawing.Size(92, 21);
			this.currencyDecSeparatorCombo.TabIndex = 11;
			this.currencyDecSeparatorCombo.SelectedIndexChanged += new System.EventHandler(this.OnCurrencyDecSeparatorChanged);
			// 
			// currencyNegSignCombo
			// 
			this.currencyNegSignCombo.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.currencyNegSignCombo.FormattingEnabled = true;
			this.currencyNegSignCombo.Items.AddRange(new object[] {
															   "Brackets",
															   "Leading",
															   "Trailing",
															   "None"});
			this.currencyNegSignCombo.Location = new System.Drawing.Point(111, 62);
			this.currencyNegSignCombo.Margin = new System.Windows.Forms.Padding(2);
			this.currencyNegSignCombo.Name = "currencyNegSignCombo";
			this.currencyNegSignCombo.Size = new System.Drawing.Size(92, 21);
			this.currencyNegSignCombo.TabIndex = 9;
			this.currencyNegSignCombo.SelectedIndexChanged += new System.EventHandler(this.OnCurrencySignChanged);
			// 
			// currencyCombo
			// 
			this.currencyCombo.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.currencyCombo.FormattingEnabled = true;
			this.currencyCombo.Items.AddRange(new object[] {
														"None",
														"Leading",
														"Trailing"});
			this.currencyCombo.Location = new System.Drawing.Point(111, 36);
			this.currencyCombo.Margin = new System.Windows.Forms.Padding(2);
			this.currencyCombo.Name = "currencyCombo";
			this.currencyCombo.Size = new System.Drawing.Size(64, 21);
			this.currencyCombo.TabIndex = 5;
			this.currencyCombo.SelectedIndexChanged += new System.EventHandler(this.OnCurrencyChanged);
			// 
			// currencyDigitsNumEdit
			// 
			this.currencyDigitsNumEdit.Location = new System.Drawing.Point(258, 10);
			this.currencyDigitsNumEdit.Margin = new System.Windows.Forms.Padding(2);
			this.currencyDigitsNumEdit.Maximum = new System.Decimal(new int[] {
																				  254,
																				  0,
																				  0,
																				  0});
			this.currencyDigitsNumEdit.Name = "currencyDigitsNumEdit";
			this.currencyDigitsNumEdit.Size = new System.Drawing.Size(54, 20);
			this.currencyDigitsNumEdit.TabIndex = 3;
			this.currencyDigitsNumEdit.Value = new System.Decimal(new int[] {
																				1,
																				0,
																				0,
																				0});
			this.currencyDigitsNumEdit.ValueChanged += new System.EventHandler(this.OnCurrencyDecDigitsChanged);
			// 
			// currencySizeEdit
			// 
			this.currencySizeEdit.Location = new System.Drawing.Point(111, 10);
			this.currencySizeEdit.Margin = new System.Windows.Forms.Padding(2);
			this.currencySizeEdit.Maximum = new System.Decimal(new int[] {
																			 255,
																			 0,
																			 0,
																			 0});
			this.currencySizeEdit.Minimum = new System.Decimal(new int[] {
																			 1,
																			 0,
																			 0,
																			 0});
			this.currencySizeEdit.Name = "currencySizeEdit";
			this.currencySizeEdit.Size = new System.Drawing.Size(63, 20);
			this.currencySizeEdit.TabIndex = 1;
			this.currencySizeEdit.Value = new System.Decimal(new int[] {
																		   1,
																		   0,
																		   0,
																		   0});
			this.currencySizeEdit.ValueChanged += new System.EventHandler(this.OnCurrencySizeChanged);
			// 
			// currencyGroupingLabel
			// 
			this.currencyGroupingLabel.Location = new System.Drawing.Point(9, 140);
			this.currencyGroupingLabel.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
			this.currencyGroupingLabel.Name = "currencyGroupingLabel";
			this.currencyGroupingLabel.Size = new System.Drawing.Size(63, 19);
			this.currencyGroupingLabel.TabIndex = 14;
			this.currencyGroupingLabel.Text = "&Grouping:";
			// 
			// currencyDigitsNumLabel
			// 
			this.currencyDigitsNumLabel.Location = new System.Drawing.Point(180, 10);
			this.currencyDigitsNumLabel.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
			this.currencyDigitsNumLabel.Name = "currencyDigitsNumLabel";
			this.currencyDigitsNumLabel.Size = new System.Drawing.Size(78, 19);
			this.currencyDigitsNumLabel.TabIndex = 2;
			this.currencyDigitsNumLabel.Text = "&Decimal digits:";
			// 
			// currencyLeadingCharLabel
			// 
			this.currencyLeadingCharLabel.Location = new System.Drawing.Point(9, 114);
			this.currencyLeadingCharLabel.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
			this.currencyLeadingCharLabel.Name = "currencyLeadingCharLabel";
			this.currencyLeadingCharLabel.Size = new System.Drawing.Size(102, 19);
			this.currencyLeadingCharLabel.TabIndex = 12;
			this.currencyLeadingCharLabel.Text = "&Leading character:";
			// 
			// currencySymbolLabel
			// 
			this.currencySymbolLabel.Location = new System.Drawing.Point(180, 36);
			this.currencySymbolLabel.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
			this.currencySymbolLabel.Name = "currencySymbolLabel";
			this.currencySymbolLabel.Size = new System.Drawing.Size(45, 19);
			this.currencySymbolLabel.TabIndex = 6;
			this.currencySymbolLabel.Text = "Sy&mbol:";
			// 
			// currencyDecSeparatorLabel
			// 
			this.currencyDecSeparatorLabel.Location = new System.Drawing.Point(9, 88);
			this.currencyDecSeparatorLabel.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
			this.currencyDecSeparatorLabel.Name = "currencyDecSeparatorLabel";
			this.currencyDecSeparatorLabel.Size = new System.Drawing.Size(102, 19);
			this.currencyDecSeparatorLabel.TabIndex = 10;
			this.currencyDecSeparatorLabel.Text = "D&ecimal separator:";
			// 
			// currencyNegSignLabel
			// 
			this.currencyNegSignLabel.Location = new System.Drawing.Point(9, 62);
			this.currencyNegSignLabel.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
			this.currencyNegSignLabel.Name = "currencyNegSignLabel";
			this.currencyNegSignLabel.Size = new System.Drawing.Size(78, 19);
			this.currencyNegSignLabel.TabIndex = 8;
			this.currencyNegSignLabel.Text = "&Negative sign:";
			// 
			// currencyLabel
			// 
			this.currencyLabel.Location = new System.Drawing.Point(9, 36);
			this.currencyLabel.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
			this.currencyLabel.Name = "currencyLabel";
			this.currencyLabel.Size = new System.Drawing.Size(60, 19);
			this.currencyLabel.TabIndex = 4;
			this.currencyLabel.Text = "&Currency:";
			// 
			// currencySizeLabel
			// 
			this.currencySizeLabel.Location = new System.Drawing.Point(9, 10);
			this.currencySizeLabel.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
			this.currencySizeLabel.Name = "currencySizeLabel";
			this.currencySizeLabel.Size = new System.Drawing.Size(33, 19);
			this.currencySizeLabel.TabIndex = 0;
			this.currencySizeLabel.Text = "&Size:";
			// 
			// okButt
			// 
			this.okButt.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.okButt.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.okButt.Location = new System.Drawing.Point(210, 348);
			this.okButt.Margin = new System.Windows.Forms.Padding(2);
			this.okButt.Name = "okButt";
			this.okButt.Size = new System.Drawing.Size(70, 23);
			this.okButt.TabIndex = 9;
			this.okButt.Text = "OK";
			this.okButt.UseVisualStyleBackColor = true;
			this.okButt.Click += new System.EventHandler(this.OnOK);
			// 
			// cancelButt
			// 
			this.cancelButt.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.cancelButt.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.cancelButt.Location = new System.Drawing.Point(282, 348);
			this.cancelButt.Margin = new System.Windows.Forms.Padding(2);
			this.cancelButt.Name = "cancelButt";
			this.cancelButt.Size = new System.Drawing.Size(70, 23);
			this.cancelButt.TabIndex = 10;
			this.cancelButt.Text = "Cancel";
			this.cancelButt.UseVisualStyleBackColor = true;
			// 
			// poolLabel
			// 
			this.poolLabel.Enabled = false;
			this.poolLabel.Location = new System.Drawing.Point(9, 31);
			this.poolLabel.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
			this.poolLabel.Name = "poolLabel";
			this.poolLabel.Size = new System.Drawing.Size(42, 14);
			this.poolLabel.TabIndex = 11;
			this.poolLabel.Text = "P&ool:";
			// 
			// poolCombo
			// 
			this.poolCombo.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.poolCombo.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.poolCombo.Enabled = false;
			this.poolCombo.FormattingEnabled = true;
			this.poolCombo.Location = new System.Drawing.Point(69, 28);
			this.poolCombo.Margin = new System.Windows.Forms.Padding(2);
			this.poolCombo.Name = "poolCombo";
			this.poolCombo.Size = new System.Drawing.Size(143, 21);
			this.poolCombo.TabIndex = 12;
			this.poolCombo.SelectedIndexChanged += new System.EventHandler(this.poolCombo_SelectedIndexChanged);
			// 
			// btnSaveAs
			// 
			this.btnSaveAs.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.btnSaveAs.Enabled = false;
			this.btnSaveAs.Location = new System.Drawing.Point(228, 26);
			this.btnSaveAs.Name = "btnSaveAs";
			this.btnSaveAs.Size = new System.Drawing.Size(62, 23);
			this.btnSaveAs.TabIndex = 13;
			this.btnSaveAs.Text = "Sa&ve As";
			this.btnSaveAs.UseVisualStyleBackColor = true;
			this.btnSaveAs.Click += new System.EventHandler(this.btnSaveAs_Click);
			// 
			// btnDelete
			// 
			this.btnDelete.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.btnDelete.Enabled = false;
			this.btnDelete.Location = new System.Drawing.Point(292, 26);
			this.btnDelete.Name = "btnDelete";
			this.btnDelete.Size = new System.Drawing.Size(62, 23);
			this.btnDelete.TabIndex = 13;
			this.btnDelete.Text = "&Delete";
			this.btnDelete.UseVisualStyleBackColor = true;
			this.btnDelete.Click += new System.EventHandler(this.btnDelete_Click);
			// 
			// panelAllControls
			// 
			this.panelAllControls.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.panelAllControls.Controls.Add(this.propertyGroup);
			this.panelAllControls.Controls.Add(this.typeCombo);
			this.panelAllControls.Controls.Add(this.pictureText);
			this.panelAllControls.Controls.Add(this.typeLabel);
			this.panelAllControls.Controls.Add(this.pictureLabel);
			this.panelAllControls.Controls.Add(this.cancelButt);
			this.panelAllControls.Controls.Add(this.okButt);
			this.panelAllControls.Location = new System.Drawing.Point(3, 50);
			this.panelAllControls.Name = "panelAllControls";
			this.panelAllControls.Size = new System.Drawing.Size(353, 376);
			this.panelAllControls.TabIndex = 14;
			// 
			// PictureEditor
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(362, 432);
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
																		  this.panelAllControls,
																		  this.btnDelete,
																		  this.btnSaveAs,
																		  this.poolCombo,
																		  this.poolLabel,
																		  this.exampleText,
																		  this.exampleLabel});
			this.CancelButton = this.cancelButt;
			this.Margin = new System.Windows.Forms.Padding(2);
			this.Name = "PictureEditor";
			this.Text = "Edit Picture";
			this.MinimumSize = new System.Drawing.Size(370, 437);
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.propertyGroup.ResumeLayout(false);
			this.timePanel.ResumeLayout(false);
			this.timePanel.PerformLayout();
			this.stringPanel.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.stringLengthEdit)).EndInit();
			this.keyPanel.ResumeLayout(false);
			this.keyPanel.PerformLayout();
			this.keyLegendGroup.ResumeLayout(false);
			this.patternPanel.ResumeLayout(false);
			this.patternPanel.PerformLayout();
			this.patternLegendGroup.ResumeLayout(false);
			this.scientificPanel.ResumeLayout(false);
			this.scientificPanel.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.scientificLeadingDigEdit)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.scientificNumCharsEdit)).EndInit();
			this.datePanel.ResumeLayout(false);
			this.datePanel.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.dateRangeEdit)).EndInit();
			this.currencyPanel.ResumeLayout(false);
			this.currencyPanel.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.currencyDigitsNumEdit)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.currencySizeEdit)).EndInit();
			this.panelAllControls.ResumeLayout(false);
			this.panelAllControls.PerformLayout();
			this.ResumeLayout(false);

		}
		#endregion

	}
}
