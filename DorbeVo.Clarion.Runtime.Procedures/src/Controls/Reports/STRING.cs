/*
 * A report string control that prints fixed text, its USE value or a running aggregate (count,
 * sum, average, minimum, maximum or page number), formatted through an optional picture. The
 * running state lives in m_Count and m_Total. DoTally updates it when Tally is called with a mode,
 * and the Reset overloads clear it on a break, on a new page or at Init, with m_FuncVar receiving
 * each new result. Page-scoped controls are deferred through AddDelay until the final pass.
 * Property get/set map runtime property ids onto these fields, and the nested validator rejects
 * conflicting aggregate attributes.
 */
using System;
using System.Windows.Forms;
using System.Collections;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Reflection;

namespace Clarion.Controls.Reports
{
	public class STRING : CRepControl
	{
		public static CValidator GetValidator()
		{
			return new CStringValidator();
		}
		CObjectPicture m_pict = null;
		string m_text = "";
		/// <summary>
		/// Number of values tallied since the last reset, also used as the divisor for AVE.
		/// </summary>
		public int m_Count = 0;
		/// <summary>
		/// Running aggregate result; for PAGENO it holds the page number set by Reset(int).
		/// </summary>
		public ClaAny m_Total = new ClaAny();
		/// <summary>
		/// Indent given with whichever of LEFT, RIGHT, CENTER or DECIMAL was set last. Init
		/// converts it to pixels in m_AlignIndent.
		/// </summary>
		ClaAlign m_Indent = null;
		bool m_bPage = false;
		EAggrFunc m_Func = EAggrFunc.FN_NA;
		/// <summary>
		/// Variable that receives each new aggregate result and is zeroed on reset.
		/// </summary>
		public ClaVar m_FuncVar = null;
		ClaTALLY m_Tally = null;
		/// <summary>
		/// Tally points for this control; null means none were set.
		/// </summary>
		tallydesc m_TallyInfo = null;
		ClaRESET m_Reset = null;
		/// <summary>
		/// Containing band, set in Init and used by TestTally when the control has no tally points
		/// of its own.
		/// </summary>
		CRepControlContainer m_inband = null;

		public STRING() { m_text = ""; }
		public STRING(string text) { m_text = text; }
		public STRING(CObjectPicture pict) { m_pict = pict; }
		public string Text { get { return m_text; } set { m_text = value; } }

		[ClaAttributeAttribute]
		public int ANGLE { get { return m_nAngle; } set { m_nAngle = value; } }
		[ClaAttributeAttribute]
		public bool SKIP { get { return (ClaFlags & CtrlFlags.DFskip) != 0; } set { if (value) ClaFlags |= CtrlFlags.DFskip; else ClaFlags &= ~CtrlFlags.DFskip; } }

		/// <summary>
		/// The four alignment properties share m_Align and m_Indent. Setting one to non-null
		/// selects it, and setting it to null clears the alignment only if it is the active one. A
		/// getter returns the indent only while its alignment is active.
		/// </summary>
		[ClaAttributeAttribute]
		public ClaAlign LEFT
		{
			get { return m_Align == EStrAlign.AL_LEFT ? m_Indent : null; }
			set
			{
				if (value != null)
				{
					m_Align = EStrAlign.AL_LEFT;
					m_Indent = value;
				}
				else
				{
					if (m_Align == EStrAlign.AL_LEFT)
						m_Align = EStrAlign.AL_NA;
				}
			}
		}
		[ClaAttributeAttribute]
		public ClaAlign RIGHT
		{
			get { return m_Align == EStrAlign.AL_RIGHT ? m_Indent : null; }
			set
			{
				if (value != null)
				{
					m_Align = EStrAlign.AL_RIGHT;
					m_Indent = value;
				}
				else
				{
					if (m_Align == EStrAlign.AL_RIGHT)
						m_Align = EStrAlign.AL_NA;
				}
			}
		}
		[ClaAttributeAttribute]
		public ClaAlign CENTER
		{
			get { return m_Align == EStrAlign.AL_CENTER ? m_Indent : null; }
			set
			{
				if (value != null)
				{
					m_Align = EStrAlign.AL_CENTER;
					m_Indent = value;
				}
				else
				{
					if (m_Align == EStrAlign.AL_CENTER)
						m_Align = EStrAlign.AL_NA;
				}
			}
		}
		[ClaAttributeAttribute]
		public ClaAlign DECIMAL
		{
			get { return m_Align == EStrAlign.AL_DECIMAL ? m_Indent : null; }
			set
			{
				if (value != null)
				{
					m_Align = EStrAlign.AL_DECIMAL;
					m_Indent = value;
				}
				else
				{
					if (m_Align == EStrAlign.AL_DECIMAL)
						m_Align = EStrAlign.AL_NA;
				}
			}
		}
		[ClaAttributeAttribute]
		public bool PAGE { get { return m_bPage; } set { m_bPage = true; } }
		/// <summary>
		/// Clearing PAGENO only takes effect when PAGENO is the active function.
		/// </summary>
		[ClaAttributeAttribute]
		public bool PAGENO { get { return (m_Func == EAggrFunc.FN_PAGENO); } set { if (value) m_Func = EAggrFunc.FN_PAGENO; else if (m_Func == EAggrFunc.FN_PAGENO) m_Func = EAggrFunc.FN_NA; } }

		[ClaAttributeAttribute]
		public ClaRESET RESET { get { return m_Reset; } set { m_Reset = value; } }
		[ClaAttributeAttribute]
		public ClaTALLY TALLY { get { return m_Tally; } set { m_Tally = value; } }

		/// <summary>
		/// For CNT, SUM, AVE, MIN and MAX, a non-null value selects the function, and null clears
		/// it only if it is active. m_FuncVar is overwritten in every case, including with null.
		/// </summary>
		[ClaAttributeAttribute]
		public ClaVar CNT { get { return (m_Func == EAggrFunc.FN_CNT) ? m_FuncVar : null; } set { if (value != null) m_Func = EAggrFunc.FN_CNT; else if (m_Func == EAggrFunc.FN_CNT) m_Func = EAggrFunc.FN_NA; m_FuncVar = value; } }
		[ClaAttributeAttribute]
		public ClaVar SUM { get { return (m_Func == EAggrFunc.FN_SUM) ? m_FuncVar : null; } set { if (value != null) m_Func = EAggrFunc.FN_SUM; else if (m_Func == EAggrFunc.FN_SUM) m_Func = EAggrFunc.FN_NA; m_FuncVar = value; } }
		[ClaAttributeAttribute]
		public ClaVar AVE { get { return (m_Func == EAggrFunc.FN_AVE) ? m_FuncVar : null; } set { if (value != null) m_Func = EAggrFunc.FN_AVE; else if (m_Func == EAggrFunc.FN_AVE) m_Func = EAggrFunc.FN_NA; m_FuncVar = value; } }
		[ClaAttributeAttribute]
		public ClaVar MIN { get { return (m_Func == EAggrFunc.FN_MIN) ? m_FuncVar : null; } set { if (value != null) m_Func = EAggrFunc.FN_MIN; else if (m_Func == EAggrFunc.FN_MIN) m_Func = EAggrFunc.FN_NA; m_FuncVar = value; } }
		[ClaAttributeAttribute]
		public ClaVar MAX { get { return (m_Func == EAggrFunc.FN_MAX) ? m_FuncVar : null; } set { if (value != null) m_Func = EAggrFunc.FN_MAX; else if (m_Func == EAggrFunc.FN_MAX) m_Func = EAggrFunc.FN_NA; m_FuncVar = value; } }

		/// <summary>
		/// Returns the control's area after SetDefaultSize has been applied to a copy of it.
		/// </summary>
		public override Rectangle GetAreaReal(Graphics gr)
		{
			Rectangle rc = m_Area;
			SetDefaultSize(ref rc, gr);
			return rc;
		}
		/// <summary>
		/// Returns true when a page-scoped control has been deferred or when text was drawn.
		/// </summary>
		public override bool Print(ClaGraphics cgr)
		{
			Graphics gr = cgr.m_Graphics;
			// Page totals and page numbers are unknown until the page is complete. On the
			// non-final pass the control is only registered for delay, and on the final pass it is
			// drawn at the delayed origin.
			if (m_bPage || m_Func == EAggrFunc.FN_PAGENO)
			{
				if (!cgr.m_bFinal)
				{
					cgr.AddDelay(this);
					return true;
				}
				else
				{
					return PrintOut(gr, m_pict, cgr.m_Origin, true);
				}
			}
			else
			{
				// The position is recorded with the graphics before drawing, which is why PrintOut
				// draws at the zero origin here.
				cgr.AddCtlPos(m_Area.X, m_Area.Y, m_Area.Height);
				return PrintOut(gr, m_pict, new Point(0, 0), false);
			}
		}

		private string Format(ClaAny val, CObjectPicture pic)
		{
			if (pic.Value != null)
			{
				// The picture is trimmed and upper-cased first, so " @s5" behaves like "@S5".
				string p = pic.Value.Trim().ToUpper();
				if (p.StartsWith("@S"))
				{
					string s = val.ToString();
					int len = s.Length;
					if (p.Length > 2)
					{
						int len2 = (int)RTLSupport.CastStringToLong(p.Substring(2));
						if (len2 < len)
							return s.Substring(0, len2);
					}
					return s;
				}
				else
				{
					double _val = RTLSupport.CastObjectToReal(val.Value);
					return ClaString.Format(_val, p);
				}
			}
			return val.ToString();
		}
		/// <summary>
		/// Chooses the text and then draws it. With a picture the text depends on the aggregate
		/// function, and without one m_text is drawn raw. Returns true only when non-blank text was
		/// drawn.
		/// </summary>
		private bool PrintOut(Graphics gr, CObjectPicture pic, Point origin, bool delayed)
		{
			string txt = "";
			if (pic != null)
			{
				switch (m_Func)
				{
					case EAggrFunc.FN_CNT:
					case EAggrFunc.FN_SUM:
					case EAggrFunc.FN_MIN:
					case EAggrFunc.FN_MAX:
					case EAggrFunc.FN_PAGENO:
						txt = Format(m_Total, pic);
						break;
					// The average is computed at print time from m_Total and m_Count, so a total
					// of 30 over 4 values prints 30 divided by 4. With no values it prints 0
					// rather than dividing by zero.
					case EAggrFunc.FN_AVE:
						{
							ClaAny ave_cnt = new ClaAny();
							ave_cnt.Value = m_Count;
							ClaAny ave = new ClaAny();
							ave.Value = 0;
							if (m_Count != 0)
							{
								ave = ClaAny.Divide(m_Total, ave_cnt);
							}
							txt = Format(ave, pic);
						}
						break;
					// With no aggregate, the USE value takes precedence, then the literal text,
					// and otherwise the text stays empty.
					case EAggrFunc.FN_NA:
						if (m_Use != null)
						{
							txt = Format(m_Use, pic);
						}
						else if (m_text != null && m_text.Length > 0)
						{
							ClaAny _val = new ClaAny();
							_val.Value = m_text;
							txt = Format(_val, pic);
						}
						break;
				}
			}
			else
				txt = m_text;

			bool ret = false;
			// With no graphics, or with text that is blank after trimming, nothing is drawn and
			// false is returned.
			if (gr != null && txt.Trim().Length > 0)
			{
				int omitval = 0;
				Rectangle rcwhere = m_Area;
				rcwhere.X = m_Area.X + origin.X;
				rcwhere.Y = m_Area.Y + origin.Y;
				// In the non-delayed case the rectangle is moved to 0,0, because Print has already
				// passed the real position to AddCtlPos. In the delayed case it is offset by the
				// origin.
				if (!delayed)
				{
					rcwhere.X = 0; rcwhere.Y = 0;
				}
				SetDefaultSize(ref rcwhere, gr);
				FormatOutText(gr, txt, rcwhere, 0, omitval);
				ret = true;
			}
			return ret;
		}

		/// <summary>
		/// A picture sizes the control in preference to its text, and only when both are null does
		/// the base sizing apply.
		/// </summary>
		public void SetDefaultSize(ref Rectangle rect, Graphics gr)
		{
			if (m_pict == null)
			{
				if (m_text == null)
				{
					base.SetDefaultSize(ref rect, gr);
					return;
				}
				else
				{
					SetStringDefaultSize(ref rect, gr, m_text);
				}
			}
			else
			{
				SetPictureDefaultSize(ref rect, gr, m_pict.Value);
			}
		}
		/// <summary>
		/// Public entry to DoTally that tallies an explicit value instead of the USE value.
		/// </summary>
		public void ReTally(ClaAny val)
		{
			DoTally(val);
		}

		/// <summary>
		/// Applies one value to the running aggregate and then copies m_Total into m_FuncVar when
		/// there is one. The only exit before that copy is a non-first AVE value with a target
		/// variable set, which stores the average instead.
		/// </summary>
		private void DoTally(ClaAny val)
		{
			switch (m_Func)
			{
				case EAggrFunc.FN_PAGENO:
					break;
				// CNT counts every call, whatever the value and even without USE. For example,
				// three calls give m_Total 3.
				case EAggrFunc.FN_CNT:
					m_Count++;
					m_Total.Value = m_Count;
					break;
				default:
					// The other functions need a USE variable; without one the call does nothing,
					// and a null val means the current USE value is tallied.
					if (m_Use == null)
						return;
					if (val == null)
						val = m_Use;
					// The first value after a reset seeds the total. For SUM over 5 then 7, the
					// total becomes 5 and then 12.
					if (m_Count++ == 0)
					{
						m_Total.Value = val.Value;
					}
					else
					{
						switch (m_Func)
						{
							case EAggrFunc.FN_MIN:
								if (ClaAny.Compare(m_Total, val) > 0)
									m_Total.Value = val.Value;
								break;
							case EAggrFunc.FN_MAX:
								if (ClaAny.Compare(m_Total, val) < 0)
									m_Total.Value = val.Value;
								break;
							case EAggrFunc.FN_NA:
								m_Total.Value = val.Value;
								break;
							// For AVE, m_Total keeps the sum and m_FuncVar gets the average. With
							// 4 then 8, the first call copies 4, and the second stores 12 / 2 = 6.
							case EAggrFunc.FN_SUM:
							case EAggrFunc.FN_AVE:
								m_Total.Value = ClaAny.Add(m_Total, val).Value;
								if (m_Func == EAggrFunc.FN_AVE && m_FuncVar != null)
								{
									ClaAny cnt = new ClaAny();
									cnt.Value = m_Count;
									m_FuncVar.Assign(ClaAny.Divide(m_Total, cnt));
									return;
								}
								break;
						}
					}
					break;
			}
			if (m_FuncVar != null)
				m_FuncVar.Assign(m_Total);
		}
		private bool IsPerPage()
		{
			if (m_bPage || m_Func == EAggrFunc.FN_PAGENO)
				return true;
			return false;
		}
		/// <summary>
		/// Page-scoped controls are not tallied through the tally stack. For normal and push2 modes
		/// they return their USE value, or 0 without USE, and for other modes null. The other
		/// controls apply the mode to their tally points and return null.
		/// </summary>
		public ClaAny Tally(ETallyMode mode)
		{
			if (IsPerPage())
			{
				// Page style functions: return val or delay
				if (mode == ETallyMode.tallynormal || mode == ETallyMode.tallypush2)
				{
					ClaAny val = new ClaAny();
					val.Value = 0;
					if (m_Use == null)
						return val;
					else
						return m_Use;
				}
				else
					return null;
			}
			switch (mode)
			{
				case ETallyMode.tallyswap:
					m_TallyInfo.swap();
					break;
				case ETallyMode.tallydiscard:
					m_TallyInfo.discard();
					break;
				case ETallyMode.tallypop:
					m_TallyInfo.pop(this);
					break;
				case ETallyMode.tallypush:
					m_TallyInfo.push(this);
					break;
				// Discards, pushes, applies one tally, pushes again and swaps, so both the state
				// before and the state after the pending value are kept for the matching pop.
				case ETallyMode.tallypush2:
					m_TallyInfo.discard();
					m_TallyInfo.push(this);
					DoTally(null);
					m_TallyInfo.push(this);
					m_TallyInfo.swap();
					break;
				case ETallyMode.tallynormal:
					DoTally(null);
					break;
				default:
					Trace.Assert(false);
					break;
			}
			return null;
		}
		/// <summary>
		/// Zeroes the count, the total and any target variable, so the next DoTally seeds a fresh
		/// aggregate.
		/// </summary>
		private void Reset()
		{
			m_Count = 0;
			m_Total.Value = 0;
			if (m_FuncVar != null)
			{
				ClaAny val = new ClaAny();
				val.Value = 0;
				m_FuncVar.Assign(val);
			}
		}
		/// <summary>
		/// A null trigger resets every such control; otherwise only controls whose RESET names that
		/// break are reset.
		/// </summary>
		public void Reset(BREAK trigger)
		{
			if (trigger == null || (m_Reset != null && trigger == m_Reset.BreakValue))
				Reset();
		}
		/// <summary>
		/// Only page-scoped controls reset on a new page. For PAGENO, Reset(3) leaves m_Total at 3,
		/// which is then printed.
		/// </summary>
		public void Reset(int pageno)
		{
			if (IsPerPage())
			{
				Reset();
				if (m_Func == EAggrFunc.FN_PAGENO)
				{
					m_Total.Value = pageno;
				}
			}
		}
		/// <summary>
		/// The trigger must be a DETAIL. The control's own tally points decide when it has any, and
		/// otherwise its band's answer is used.
		/// </summary>
		public bool TestTally(CRepControlContainer trigger)
		{
			Trace.Assert(trigger.GetType() == typeof(DETAIL));
			if (m_TallyInfo != null)
				return m_TallyInfo.testtally(trigger.ControlID);
			return m_inband.TestTally(trigger);
		}
		/// <summary>
		/// A control without tally points never tallies on a break.
		/// </summary>
		public bool TestTally(BREAK trigger)
		{
			return (m_TallyInfo != null && m_TallyInfo.testtally(trigger.ControlID));
		}
		/// <summary>
		/// Registers an aggregate control with the report, builds its tally points from the TALLY
		/// attribute, records the containing band, converts the indent to pixels and starts from a
		/// zeroed state.
		/// </summary>
		public override void Init()
		{
			base.Init();

			REPORT rep = GetReport();

			if (m_Func != EAggrFunc.FN_NA)
			{
				rep.AddTally(this);
				if (m_Tally != null)
				{
					// The list is created lazily, so a TALLY with no points leaves m_TallyInfo
					// null.
					foreach (CRepControlContainer cc in m_Tally.Points)
					{
						if (m_TallyInfo == null)
							m_TallyInfo = new tallydesc();
						m_TallyInfo.Add(new tallyrec(cc.ControlID));
					}
				}
			}

			m_inband = (CRepControlContainer)Parent;
			if (m_Indent != null)
				m_AlignIndent = rep.AtToPixelX(m_Indent.Indent);

			Reset();
		}

		/// <summary>
		/// Runs only after the base has declined the property; unknown properties return false.
		/// </summary>
		protected override bool SetProperty(EProp prop, object val)
		{
			bool handled = base.SetProperty(prop, val);
			if (!handled)
			{
				switch (prop)
				{
					case EProp.sum: handleAggr(EAggrFunc.FN_SUM, val); break;
					case EProp.ave: handleAggr(EAggrFunc.FN_AVE, val); break;
					case EProp.max: handleAggr(EAggrFunc.FN_MAX, val); break;
					case EProp.min: handleAggr(EAggrFunc.FN_MIN, val); break;
					case EProp.cnt: handleAggr(EAggrFunc.FN_CNT, val); break;
					case EProp.pageno: handleAggr(EAggrFunc.FN_PAGENO, val); break;
					// PAGE and RESET exclude each other. Turning PAGE on drops RESET, and setting
					// RESET to a break clears PAGE.
					case EProp.page:
						{
							int v = RTLSupport.CastObjectToInt(val);
							if (v != 0)
							{
								m_bPage = true;
								m_Reset = null;
							}
							else
							{
								m_bPage = false;
							}
							break;
						}
					// The value is a control id. If it does not resolve to a BREAK, RESET is
					// cleared instead.
					case EProp.reset:
						{
							int v = RTLSupport.CastObjectToInt(val);
							IClaControl bc = GetReport().FindByID(v);
							if (bc != null && bc is BREAK)
							{
								m_Reset = new ClaRESET((BREAK)bc);
								m_bPage = false;
							}
							else
							{
								m_Reset = null;
							}
							break;
						}
					case EProp.angle:
						{
							int v = RTLSupport.CastObjectToInt(val);
							this.ANGLE = v;
							break;
						}
					case EProp.decimaloffset: handleAlignOffset(EStrAlign.AL_DECIMAL, val); break;
					case EProp._decimal: handleAlign(EStrAlign.AL_DECIMAL, val); break;
					case EProp.rightoffset: handleAlignOffset(EStrAlign.AL_RIGHT, val); break;
					case EProp.right: handleAlign(EStrAlign.AL_RIGHT, val); break;
					case EProp.leftoffset: handleAlignOffset(EStrAlign.AL_LEFT, val); break;
					case EProp.left: handleAlign(EStrAlign.AL_LEFT, val); break;
					case EProp.centeroffset: handleAlignOffset(EStrAlign.AL_CENTER, val); break;
					case EProp.center: handleAlign(EStrAlign.AL_CENTER, val); break;
					case EProp.skip:
						{
							int v = RTLSupport.CastObjectToInt(val);
							this.SKIP = (v != 0);
							break;
						}
					case EProp.trn:
						{
							int v = RTLSupport.CastObjectToInt(val);
							this.TRN = (v != 0);
							break;
						}
					case EProp.text:
						{
							string v = val.ToString();
							m_text = v;
							break;
						}
					default: return false;
				}
			}
			return true;
		}

		/// <summary>
		/// A nonzero value selects the alignment. Zero clears it only if it is the active one, and
		/// also zeroes the pixel indent. AL_NA is treated as AL_CENTER.
		/// </summary>
		void handleAlign(EStrAlign align, object val)
		{
			if (align == EStrAlign.AL_NA)
				align = EStrAlign.AL_CENTER;
			
			int v = RTLSupport.CastObjectToInt(val);
			if (v != 0)
			{
				m_Align = align;
			}
			else
			{
				if (m_Align == align)
				{
					m_Align = EStrAlign.AL_NA;
					m_AlignIndent = 0;
				}
			}
		}
		/// <summary>
		/// Always selects the alignment and sets its indent, converting the value from report units
		/// to pixels.
		/// </summary>
		void handleAlignOffset(EStrAlign align, object val)
		{
			if (align == EStrAlign.AL_NA)
				align = EStrAlign.AL_CENTER;

			m_Align = align;
			int v = RTLSupport.CastObjectToInt(val);
			m_AlignIndent = GetReport().AtToPixelX(v);
		}
		/// <summary>
		/// A nonzero value makes this the active function, zeroes the running state and registers
		/// the control with the report. Zero unregisters it only if this function is the active
		/// one.
		/// </summary>
		void handleAggr(EAggrFunc func, object val)
		{
			if (func == EAggrFunc.FN_NA)
				func = EAggrFunc.FN_PAGENO;

			int num = RTLSupport.CastObjectToInt(val);
			if (num != 0)
			{
				m_Func = func;
				Reset();
				GetReport().AddTally(this);
			}
			else
			{
				if (m_Func == func)
				{
					m_Func = EAggrFunc.FN_NA;
					GetReport().RemoveTally(this);
				}
			}
		}

		/// <summary>
		/// The index selects which tally point is set or cleared; unrecognised properties return
		/// false.
		/// </summary>
		protected override bool SetProperty(EProp prop, int index, object val)
		{
			bool handled = base.SetProperty(prop, index, val);
			if (!handled)
			{
				switch (prop)
				{
					case EProp.tally:
						{
							int num = RTLSupport.CastObjectToInt(val);
							if (num != 0)
							{
								if (m_TallyInfo == null)
									m_TallyInfo = new tallydesc();
								m_TallyInfo.SetIndex(index, num);
							}
							else
							{
								if (m_TallyInfo != null)
								{
									// When RemoveIndex returns true, the whole list is dropped,
									// and m_TallyInfo returns to null.
									if (m_TallyInfo.RemoveIndex(index))
										m_TallyInfo = null;
								}
							}
							break;
						}

					default: return false;
				}
			}
			return true;
		}

		/// <summary>
		/// Flag properties read back as 1 or 0.
		/// </summary>
		protected override object GetProperty(EProp prop)
		{
			switch (prop)
			{
				case EProp.sum: return handleAggr(EAggrFunc.FN_SUM);
				case EProp.ave: return handleAggr(EAggrFunc.FN_AVE);
				case EProp.max: return handleAggr(EAggrFunc.FN_MAX);
				case EProp.min: return handleAggr(EAggrFunc.FN_MIN);
				case EProp.cnt: return handleAggr(EAggrFunc.FN_CNT);
				case EProp.pageno: return handleAggr(EAggrFunc.FN_PAGENO);
				case EProp.page: return (m_bPage ? 1 : 0);
				// RESET reads back as the break's control id, or 0 when there is none.
				case EProp.reset: return (this.RESET == null ? 0 : this.RESET.BreakValue.ControlID);
	
				case EProp.angle: return ANGLE;
				case EProp.decimaloffset: return handleAlignOffset(EStrAlign.AL_DECIMAL);
				case EProp._decimal: return handleAlign(EStrAlign.AL_DECIMAL);
				case EProp.rightoffset: return handleAlignOffset(EStrAlign.AL_RIGHT);
				case EProp.right: return handleAlign(EStrAlign.AL_RIGHT);
				case EProp.leftoffset: return handleAlignOffset(EStrAlign.AL_LEFT);
				case EProp.left: return handleAlign(EStrAlign.AL_LEFT);
				case EProp.centeroffset: return handleAlignOffset(EStrAlign.AL_CENTER);
				case EProp.center: return handleAlign(EStrAlign.AL_CENTER);
				case EProp.skip: return (this.SKIP ? 1 : 0);
				case EProp.trn: return (this.TRN ? 1 : 0);
				case EProp.text: return m_text;

				default: return base.GetProperty(prop);
			}
		}

		object handleAggr(EAggrFunc func)
		{
			if (func == EAggrFunc.FN_NA)
				func = EAggrFunc.FN_PAGENO;

			return (m_Func == func ? 1 : 0);
		}
		object handleAlign(EStrAlign align)
		{
			if (align == EStrAlign.AL_NA)
				align = EStrAlign.AL_CENTER;

			return (m_Align == align ? 1 : 0);
		}
		/// <summary>
		/// Returns the indent converted back to report units when this alignment is active,
		/// otherwise an empty string.
		/// </summary>
		object handleAlignOffset(EStrAlign align)
		{
			if (align == EStrAlign.AL_NA)
				align = EStrAlign.AL_CENTER;

			if (m_Align == align)
			{
				return GetReport().PixelToAtX(m_AlignIndent);
			}
			return "";
		}
		/// <summary>
		/// A tally point index that PushIndex does not find reads back as an empty string rather
		/// than -1.
		/// </summary>
		protected override object GetProperty(EProp prop, int index)
		{
			switch (prop)
			{
				case EProp.tally:
					{
						int num = -1;
						if (m_TallyInfo != null)
							num = m_TallyInfo.PushIndex(index);
						if (num == -1)
							return ""; //field is tally point, but not that tally point, return nothing
						return num;
					}

				default: return base.GetProperty(prop, index);
			}
		}


		/// <summary>
		/// Adds the STRING-specific checks, single alignment and aggregate conflicts, to the base
		/// validator's results.
		/// </summary>
		public class CStringValidator : CRepControl.CSimpleValidator
		{
			public CStringValidator()
			{
				SetType(typeof(STRING));
			}

			public override CValidateResult[] Validate()
			{
				ArrayList cvrs = new ArrayList();
				CValidateResult[] orig_cvrs = base.Validate();
				if (orig_cvrs != null)
				{
					foreach (CValidateResult cvr in orig_cvrs)
					{
						cvrs.Add(cvr);
					}
				}
				FindAttr("STRING");

				CValidateResult cvr2 = SingleAlign();
				if (cvr2 != null) cvrs.Add(cvr2);
				cvr2 = CheckAggregate();
				if (cvr2 != null) cvrs.Add(cvr2);

				return (CValidateResult[])cvrs.ToArray(typeof(CValidateResult));
			}
			/// <summary>
			/// Walks the attributes in order and returns the first conflict, or null. Each
			/// attribute is judged only against those before it. For example, SUM then CNT fails at
			/// CNT, and PAGENO then TALLY fails at TALLY.
			/// </summary>
			private CValidateResult CheckAggregate()
			{
				CValidateResult cvr = null;
				bool bAlign = false;
				bool bPageno = false;
				bool bOther = false;
				foreach (CValidator.ClaAttribute attr in m_Attrs)
				{
					switch (attr.Name)
					{
						case "PAGENO":
						case "CNT":
						case "MAX":
						case "MIN":
						case "SUM":
						case "AVE":
							break;
						// PAGE or RESET is rejected after PAGENO or after another PAGE or RESET.
						case "PAGE":
						case "RESET":
							if (bPageno || bOther)
							{
								cvr = new CValidateResult();
								cvr.AttrCol = attr.Col;
								cvr.AttrLine = attr.Line;
								string s;
								cvr.Message = CErr.GetStr(ErrorMsg.MSG_AttrNotHere, out s, attr.Name);
								cvr.Code = s;
								return cvr;
							}
							bOther = true;
							continue;
						case "TALLY":
							if (bPageno)
							{
								cvr = new CValidateResult();
								cvr.AttrCol = attr.Col;
								cvr.AttrLine = attr.Line;
								string s;
								cvr.Message = CErr.GetStr(ErrorMsg.MSG_AttrNotHere, out s, attr.Name);
								cvr.Code = s;
								return cvr;
							}
							continue;
						default:
							continue;
					}
					//respective aggregate function (also not usefull with page and reset)
					if (attr.Name == "PAGENO")
						bPageno = true;
					// Only aggregate names reach this point, so a second aggregate of any kind is
					// rejected.
					if (bAlign)	//already use aggregate
					{
						cvr = new CValidateResult();
						cvr.AttrCol = attr.Col;
						cvr.AttrLine = attr.Line;
						string s;
						cvr.Message = CErr.GetStr(ErrorMsg.MSG_AttrNotHere, out s, attr.Name);
						cvr.Code = s;
						return cvr;
					}
					bAlign = true;
				}
				return cvr;
			}
		}
	}
}
