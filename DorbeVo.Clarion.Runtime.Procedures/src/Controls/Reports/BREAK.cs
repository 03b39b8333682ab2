/*
 * Detects group changes in a watched variable and drives group headers, footers and running totals
 * for one level of report grouping. IsChanged compares the variable with a stored copy. OpenBreak
 * opens any unopened ancestors first, then resets and pushes tallies and prints the header.
 * FormatFooter renders the footer ahead of time into a metafile, with tallies pushed around the
 * render. CloseBreak later pops the tallies, prints that stored footer and makes the parent the
 * report's current break.
 */
using System;
using System.Diagnostics;

namespace Clarion.Controls.Reports
{
	public class BREAK : CRepControlContainer
	{
		/// <summary>
		/// Reuses the container validator and retargets it at BREAK, so BREAK gets the container's
		/// checks under its own type.
		/// </summary>
		public static CValidator GetValidator()
		{
			CSimpleValidator cc = (CSimpleValidator)CRepControlContainer.GetValidator();
			cc.SetType(typeof(BREAK));
			return cc;
		}

		/// <summary>
		/// m_var is the watched variable, and m_prevval is the copy of its last seen value, which
		/// stays null until the first IsChanged call.
		/// </summary>
		ClaAny m_var;
		ClaAny m_prevval;
		bool m_bNoCase;
		// printiinfo
		ClaMetafile m_groupfootermeta = null;
		int m_groupfooterheight = 0;
		int m_groupfooterwidth = 0;

		public BREAK([ParamType(EParamType.AnyRef)]ClaAny var) { m_var = var; }
		public ClaAny Variable { get { return m_var; } set { m_var = value; } }

		[ClaAttributeAttribute]
		public bool NOCASE { get { return m_bNoCase; }  set { m_bNoCase = value; } }

		/// <summary>
		/// The first call only records the value and returns false. With var "A" then "A" then "B",
		/// the calls return false, false, true, and the stored copy becomes "B".
		/// </summary>
		public bool IsChanged()
		{
			if (m_prevval == null)
			{
				m_prevval = new ClaAny();
				m_prevval.Value = m_var.Value;
				return false;
			}
			
			// The NOCASE flag is passed through to the comparison, and the stored copy is
			// refreshed only when the value differs.
			bool changed = !(ClaAny.Equals(m_prevval, m_var, m_bNoCase));
			if (changed)
			{
				m_prevval.Value = m_var.Value;
			}
			return changed;
		}

		/// <summary>
		/// Must be called on the report's current break, since anything else trips the assertion.
		/// The footer printed here is the metafile that FormatFooter produced.
		/// </summary>
		public void CloseBreak()
		{
			REPORT rep = GetReport();
			if (this != rep.m_CurrentBreak)
				Trace.Assert(false);

			TallyFields(this, ETallyMode.tallypop);

			// print footer
			// Create a print record, finish it, and print it with delay on.
			PrintRecord pr = new PrintRecord(this.Footer, m_groupfootermeta, m_groupfooterwidth, m_groupfooterheight, rep);
			// The record is printed with delay and then the metafile reference is dropped, so a
			// fresh FormatFooter is needed before the next close.
			pr.delay(this);
			m_groupfootermeta = null;
			rep.Print(pr);

			// Closing moves the current break up one level, so nested breaks must close innermost
			// first.
			rep.m_CurrentBreak = GetParentBreak();
		}

		/// <summary>
		/// The render is wrapped in tallypush2 and tallypop, and the parent is formatted between
		/// them, so the pushes nest and unwind in reverse order.
		/// </summary>
		public void FormatFooter()
		{
			// resets and formats footer
			// also formats footers of open ancestors
			kill();		// formatting detail sections (all)
			TallyFields(this, ETallyMode.tallypush2);
			if (Footer != null)
			{
				// GetMeta fills the footer width and height through the ref arguments; with no
				// footer both become 0 and there is no metafile.
				m_groupfootermeta = Footer.GetMeta(ref m_groupfooterwidth, ref m_groupfooterheight, null);
			}
			else
			{
				m_groupfooterheight = m_groupfooterwidth = 0;
				m_groupfootermeta = null;
			}
			if (GetParentBreak() != null) GetParentBreak().FormatFooter();
			TallyFields(this, ETallyMode.tallypop);
		}

		/// <summary>
		/// Walks from test up through its parents and returns true if test is this break or one of
		/// its descendants; a null test returns false.
		/// </summary>
		public bool IsParent(BREAK test)
		{
			for (; test != null; test = test.GetParentBreak())
				if (test == this)
					return true;
			return false;
		}

		public void OpenBreak(BREAK oldopen)
		{
			// Calling it with the already open break does nothing. Recursion up the parents stops
			// at oldopen or at the root, so ancestor headers print outermost first.
			if (this != oldopen)
			{
				BREAK parent = GetParentBreak();
				if (parent != null) parent.OpenBreak(oldopen);

				ResetFields();
				// Seeds the stored value so the next IsChanged compares against the value at the
				// point the group opened.
				IsChanged();
				TallyFields(this, ETallyMode.tallypush);

				REPORT rep = GetReport();
				PrintRecord pout = new PrintRecord(this.Header, PRFlags.PRFgroupheader | PRFlags.PRFgroupbreak, rep);
				rep.Print(pout);
			}
		}

		public void ResetFields()
		{
			REPORT rep = GetReport();
			rep.m_Tallies.resetfields(this);
		}
		public void TallyFields(delayinfo di, ETallyMode mode)
		{
			REPORT rep = GetReport();
			rep.m_Tallies.tallyfields(this, di, mode);
		}

		/// <summary>
		/// Returns true whether or not the property was recognised; a nonzero nocase value turns
		/// NOCASE on.
		/// </summary>
		protected override bool SetProperty(EProp prop, object val)
		{
			bool handled = base.SetProperty(prop, val);
			if (!handled)
			{
				switch (prop)
				{
					case EProp.nocase:
						{
							int num = RTLSupport.CastObjectToInt(val);
							this.NOCASE = (num != 0);
							break;
						}
				}
			}
			return true;
		}

		protected override object GetProperty(EProp prop)
		{
			switch (prop)
			{
				case EProp.nocase: return (NOCASE ? 1 : 0);
				default: return base.GetProperty(prop);
			}
		}
	}
}
