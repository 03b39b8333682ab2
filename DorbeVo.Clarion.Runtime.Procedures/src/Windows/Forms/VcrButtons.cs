namespace Clarion.Windows.Forms
{
	#region Using directives
	
	using System;
	using System.ComponentModel;
	using System.Drawing;
	using System.Windows.Forms;
	
	#endregion

	/// <summary>
	/// Represents a Windows control that displays VCR buttons.
	/// </summary>
	/// <remarks>
	/// <para>
	/// The Windows VCR buttons control (<see cref="VcrButtons"/>) provides a
	/// selection of buttons that you can show and hide, enable and disable.
	/// </para>
	/// <para>
	/// The button types to be shown or hidden are specified by the
	/// <see cref="VisibleButtons"/> property; the button types to be enabled or
	/// disabled are specified by the <see cref="EnabledButtons"/> property. A
	/// button can only be enabled if it is also visible; if a button type
	/// specified in the <see cref="VisibleButtons"/> property is not also
	/// specified in the <see cref="EnabledButtons"/> property, it will be
	/// drawn grayed on the VCR buttons control and will not be able to
	/// be clicked.
	/// </para>
	/// <para>
	/// By default, all button types are visible and enabled on the control.
	/// </para>
	/// <para>
	/// Each button can be in one of five states, as shown in the following
	/// table.
	/// </para>
	/// <list type="table">
	/// <listheader>
	/// <term>Visible</term>
	/// <term>Enabled</term>
	/// <term>Under mouse</term>
	/// <term>Pressed</term>
	/// <term>State</term>
	/// </listheader>
	/// <item>
	/// <term>
	/// No
	/// </term>
	/// <term>
	/// No
	/// </term>
	/// <term>
	/// No
	/// </term>
	/// <term>
	/// No
	/// </term>
	/// <term>
	/// Hidden
	/// </term>
	/// </item>
	/// <item>
	/// <term>
	/// Yes
	/// </term>
	/// <term>
	/// No
	/// </term>
	/// <term>
	/// No
	/// </term>
	/// <term>
	/// No
	/// </term>
	/// <term>
	/// Grayed
	/// </term>
	/// </item>
	/// <item>
	/// <term>
	/// Yes
	/// </term>
	/// <term>
	/// Yes
	/// </term>
	/// <term>
	/// No
	/// </term>
	/// <term>
	/// No
	/// </term>
	/// <term>
	/// Normal
	/// </term>
	/// </item>
	/// <item>
	/// <term>
	/// Yes
	/// </term>
	/// <term>
	/// Yes
	/// </term>
	/// <term>
	/// Yes
	/// </term>
	/// <term>
	/// No
	/// </term>
	/// <term>
	/// Highlighted
	/// </term>
	/// </item>
	/// <item>
	/// <term>
	/// Yes
	/// </term>
	/// <term>
	/// Yes
	/// </term>
	/// <term>
	/// Yes
	/// </term>
	/// <term>
	/// Yes
	/// </term>
	/// <term>
	/// Pressed
	/// </term>
	/// </item>
	/// </list>
	/// </remarks>
	[ToolboxItem(false)]
	public class VcrButtons : Control
	{
		#region Member Variables
		private ImageList m_buttonImages;
		private IContainer components;
		private VcrButtonType m_visibleButtons;
		private VcrButtonType m_enabledButtons;
		private Rectangle[] m_buttonRects;
		private bool[] m_buttonEnabled;
		private static readonly Button[] s_buttons;
		private Size m_buttonSize;
		private int m_highlightedButton;
		private int m_pressedButton;
		private ToolTip m_toolTip;
		private ImageList m_disabledButtonImages;
		private Timer m_timer;
		#endregion

		#region Static Members
		#region Button
		private struct Button
		{
			public VcrButtonType Type;
			public string ToolTip;
			public bool UseTimer;

			public Button
			(
				VcrButtonType type,
				string toolTip,
				bool useTimer
			)
			{
				Type = type;
				ToolTip = toolTip;
				UseTimer = useTimer;
			}
		}
		#endregion

		#region Events
		private static readonly object s_firstClickedEvent;
		private static readonly object s_prevPageClickedEvent;
		private static readonly object s_prevClickedEvent;
		private static readonly object s_questionClickedEvent;
		private static readonly object s_nextClickedEvent;
		private static readonly object s_nextPageClickedEvent;
		private static readonly object s_lastClickedEvent;
		private static readonly object s_addClickedEvent;
		private static readonly object s_addSubClickedEvent;
		private static readonly object s_deleteClickedEvent;
		private static readonly object s_clickedEvent;
		#endregion
		#endregion

		#region Construction

		/// <summary>
		/// This static constructor initialises the static members.
		/// </summary>
		static VcrButtons()
		{
			s_firstClickedEvent = new object();
			s_prevPageClickedEvent = new object();
			s_prevClickedEvent = new object();
			s_questionClickedEvent = new object();
			s_nextClickedEvent = new object();
			s_nextPageClickedEvent = new object();
			s_lastClickedEvent = new object();
			s_addClickedEvent = new object();
			s_addSubClickedEvent = new object();
			s_deleteClickedEvent = new object();
			s_clickedEvent = new object();

			// The entries are indexed in parallel with m_buttonRects, m_buttonEnabled and both
			// image lists. Their order is First, PrevPage, Prev, Question, Next, NextPage, Last,
			// AddRecord, AddSubRecord, DeleteRecord, and it must stay in step with the image key
			// order in InitializeComponent. This order is also the left-to-right layout order.
			// Only the paging and single-step buttons repeat while held.
			s_buttons = new Button[]
			{
				new Button(
					VcrButtonType.FirstRecord,
					"First record",
					false),
				new Button(
					VcrButtonType.PreviousPage,
					"Previous page",
					true),
				new Button(
					VcrButtonType.PreviousRecord,
					"Previous record",
					true),
				new Button(
					VcrButtonType.Question,
					"Search",
					false),
				new Button(
					VcrButtonType.NextRecord,
					"Next record",
					true),
				new Button(
					VcrButtonType.NextPage,
					"Next page",
					true),
				new Button(
					VcrButtonType.LastRecord,
					"Last record",
					false),
				new Button(
					VcrButtonType.AddRecord,
					"Add new record",
					false),
				new Button(
					VcrButtonType.AddIntoRecord,
					"Add new subrecord",
					false),
				new Button(
					VcrButtonType.DeleteRecord,
					"Delete record",
					false)
			};
		}
		#endregion

		#region Construction

		/// <summary>
		/// This constructor initializes an instance of this class.
		/// </summary>
		public VcrButtons()
		{
			InitializeComponent();

			// Double buffering avoids flicker, since every hover or press change repaints a button
			// rectangle.
			DoubleBuffered = true;
			m_visibleButtons = VcrButtonType.All;
			m_enabledButtons = VcrButtonType.All;
			m_buttonSize = new Size(16, 16);
			m_buttonRects = new Rectangle[s_buttons.Length];
			m_buttonEnabled = new bool[s_buttons.Length];
			m_highlightedButton = -1;
			m_pressedButton = -1;
			AutoSize = true;
			m_toolTip = new ToolTip();
			m_timer = new Timer(components);
			m_timer.Enabled = false;
			m_timer.Tick += TimerTick;

			// The layout must be computed before Size is read from MinimumSize, because
			// ComputeLayout is what sets MinimumSize.
			ComputeLayout();
			
			Size = MinimumSize;
			BackColor = SystemColors.Control;
			TabStop = false;
		}
		#endregion

		#region Public Interface
		
		/// <summary>
		/// <para>
		/// Gets or sets which buttons should be visible on the control.
		/// </para>
		/// <para>
		/// For a visible button to appear dark, it must be specified in the
		/// <see cref="EnabledButtons"/> property.
		/// </para>
		/// </summary>
		/// <value>
		/// A combination of <see cref="VcrButtonType"/> values indicating
		/// which buttons should be visible.
		/// </value>
		[
			DefaultValue(VcrButtonType.All)
		]
		public VcrButtonType VisibleButtons
		{
			get { return m_visibleButtons; }
			set
			{
				if (m_visibleButtons != value)
				{
					m_visibleButtons = value;
					ComputeLayout();
					Invalidate();
				}
			}
		}
		
		/// <summary>
		/// <para>
		/// Gets or sets which buttons should be enabled on the control.
		/// </para>
		/// <para>
		/// Only buttons specified in the <see cref="VisibleButtons"/> property
		/// will be visible; if a button in the <see cref="VisibleButtons"/>
		/// property is not specified in the <see cref="EnabledButtons"/> property,
		/// it will appear light, and will not be able to be clicked. It will not
		/// be possible to use the <see cref="VisibleButtons"/> property to make
		/// a button appear dark, if it is not specified in the
		/// <see cref="EnabledButtons"/> property.
		/// </para>
		/// </summary>
		/// <value>
		/// A combination of <see cref="VcrButtonType"/> values indicating
		/// which buttons should be enabled.
		/// </value>
		[
			DefaultValue(VcrButtonType.All)
		]
		public VcrButtonType EnabledButtons
		{
			get { return m_enabledButtons; }
			set
			{
				if (m_enabledButtons != value)
				{
					m_enabledButtons = value;
					ComputeLayout();
					Invalidate();
				}
			}
		}

		[
			DefaultValue(true),
			Browsable(true)
		]
		public override bool AutoSize
		{
			get { return base.AutoSize; }
			set { base.AutoSize = value; }
		}

		public Size ButtonSize
		{
			get { return m_buttonSize; }
			set
			{
				if (m_buttonSize != value)
				{
					m_buttonSize = value;
					// Unlike the other setters this one does not invalidate. The repaint comes
					// from the Size change in ComputeLayout when AutoSize is on.
					ComputeLayout();
				}
			}
		}

		[
			Browsable(false)
		]
		public override Size MinimumSize
		{
			get { return base.MinimumSize; }
			set { base.MinimumSize = value; }
		}

		[
			Browsable(false)
		]
		public override string Text
		{
			get { return base.Text; }
			set { base.Text = value; }
		}

		#region Events

		public event EventHandler FirstClicked
		{
			add { Events.AddHandler(s_firstClickedEvent, value); }
			remove { Events.RemoveHandler(s_firstClickedEvent, value); }
		}

		public event EventHandler PrevPageClicked
		{
			add { Events.AddHandler(s_prevPageClickedEvent, value); }
			remove { Events.RemoveHandler(s_prevPageClickedEvent, value); }
		}

		public event EventHandler PrevClicked
		{
			add { Events.AddHandler(s_prevClickedEvent, value); }
			remove { Events.RemoveHandler(s_prevClickedEvent, value); }
		}

		public event EventHandler QuestionClicked
		{
			add { Events.AddHandler(s_questionClickedEvent, value); }
			remove { Events.RemoveHandler(s_questionClickedEvent, value); }
		}

		public event EventHandler NextClicked
		{
			add { Events.AddHandler(s_nextClickedEvent, value); }
			remove { Events.RemoveHandler(s_nextClickedEvent, value); }
		}

		public event EventHandler NextPageClicked
		{
			add { Events.AddHandler(s_nextPageClickedEvent, value); }
			remove { Events.RemoveHandler(s_nextPageClickedEvent, value); }
		}

		public event EventHandler LastClicked
		{
			add { Events.AddHandler(s_lastClickedEvent, value); }
			remove { Events.RemoveHandler(s_lastClickedEvent, value); }
		}

		public event EventHandler AddClicked
		{
			add { Events.AddHandler(s_addClickedEvent, value); }
			remove { Events.RemoveHandler(s_addClickedEvent, value); }
		}

		public event EventHandler AddSubClicked
		{
			add { Events.AddHandler(s_addSubClickedEvent, value); }
			remove { Events.RemoveHandler(s_addSubClickedEvent, value); }
		}

		public event EventHandler DeleteClicked
		{
			add { Events.AddHandler(s_deleteClickedEvent, value); }
			remove { Events.RemoveHandler(s_deleteClickedEvent, value); }
		}

		public event ClickedEventHandler Clicked
		{
			add { Events.AddHandler(s_clickedEvent, value); }
			remove { Events.RemoveHandler(s_clickedEvent, value); }
		}
		#endregion
		#endregion

		#region Protected Members

		protected void FireEvent(object eventKey)
		{
			// The cast is to EventHandler, so it only matches the per-button events. Clicked uses
			// a different delegate type and is raised in OnClicked instead.
			EventHandler ev = Events[eventKey] as EventHandler;
			if (ev != null)
				ev(this, EventArgs.Empty);
		}
		#endregion

		#region Control Implementation
		protected override void OnResize(EventArgs e)
		{
			ComputeLayout();

			base.OnResize(e);
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			for (int i = 0; i < s_buttons.Length; ++i)
			{
				Rectangle rect = m_buttonRects[i];
				// Hidden buttons have empty rectangles and are never drawn. Drawing is also
				// limited to buttons that touch the clip region.
				if (!rect.IsEmpty && rect.IntersectsWith(e.ClipRectangle))
				{
					// Disabled wins over pressed and highlighted, so a disabled button under the
					// mouse or held down still draws grayed.
					if (!m_buttonEnabled[i])
					{
						Image img = m_disabledButtonImages.Images[i];
						ButtonRenderer.DrawButton(
							e.Graphics,
							rect,
							img,
							GetImageRect(img, rect),
							false,
							System.Windows.Forms.VisualStyles.PushButtonState.Disabled);
					}
					else if (i == m_pressedButton)
					{
						Image img = m_buttonImages.Images[i];
						Rectangle imgRect = GetImageRect(img, rect);
						// The image shifts by one pixel right and down so the button looks pushed
						// in.
						imgRect.Offset(1, 1);
						ButtonRenderer.DrawButton(e.Graphics, rect, m_buttonImages.Images[i], imgRect, false, System.Windows.Forms.VisualStyles.PushButtonState.Pressed);
					}
					else if (i == m_highlightedButton)
					{
						Image img = m_buttonImages.Images[i];
						ButtonRenderer.DrawButton(
							e.Graphics,
							rect,
							img,
							GetImageRect(img, rect),
							false,
							System.Windows.Forms.VisualStyles.PushButtonState.Hot);
					}
					else
					{
						Image img = m_buttonImages.Images[i];
						ButtonRenderer.DrawButton(
							e.Graphics,
							rect,
							img,
							GetImageRect(img, rect),
							false,
							System.Windows.Forms.VisualStyles.PushButtonState.Normal);
					}
				}
			}
		}

		protected override void OnMouseMove(MouseEventArgs e)
		{
			// While the mouse is captured during a press, the highlight stays fixed on the pressed
			// button rather than following the pointer.
			if (!Capture)
			{
				int highlightedButton = -1;
				for (int i = 0;  i < s_buttons.Length;  ++i)
				{
					if
					(
						!m_buttonRects[i].IsEmpty &&
						m_buttonRects[i].Contains(e.Location)
					)
					{
						highlightedButton = i;
						break;
					}
				}
				SetHighlightedButton(highlightedButton);
			}

			base.OnMouseMove(e);
		}

		protected override void OnMouseLeave(EventArgs e)
		{
			SetHighlightedButton(-1);

			base.OnMouseLeave(e);
		}

		/// <summary>
		/// Only the left button presses. A press that lands on no button still calls
		/// SetPressedButton(-1), which ends any press already in progress.
		/// </summary>
		protected override void OnMouseDown(MouseEventArgs e)
		{
			if ((e.Button & MouseButtons.Left) != 0)
			{
				int pressedButton = -1;
				for (int i = 0; i < s_buttons.Length; ++i)
				{
					if
					(
						!m_buttonRects[i].IsEmpty &&
						m_buttonRects[i].Contains(e.Location)
					)
					{
						pressedButton = i;
						// Capture keeps the mouse-up delivered to this control even if it is
						// released outside it, so the press always ends.
						Capture = true;
						break;
					}
				}
				SetPressedButton(pressedButton);
			}

			base.OnMouseDown(e);
		}

		protected override void OnMouseUp(MouseEventArgs e)
		{
			// The click is decided in SetPressedButton(-1), so releasing anywhere, including
			// outside the button, still clicks it.
			if (m_pressedButton > -1)
			{
				Capture = false;
				SetPressedButton(-1);
			}

			base.OnMouseUp(e);
		}

		protected virtual void OnFirstClicked()
		{
			FireEvent(s_firstClickedEvent);
		}

		protected virtual void OnPrevPageClicked()
		{
			FireEvent(s_prevPageClickedEvent);
		}

		protected virtual void OnPrevClicked()
		{
			FireEvent(s_prevClickedEvent);
		}

		protected virtual void OnQuestionClicked()
		{
			FireEvent(s_questionClickedEvent);
		}

		protected virtual void OnNextClicked()
		{
			FireEvent(s_nextClickedEvent);
		}

		protected virtual void OnNextPageClicked()
		{
			FireEvent(s_nextPageClickedEvent);
		}

		protected virtual void OnLastClicked()
		{
			FireEvent(s_lastClickedEvent);
		}

		protected virtual void OnAddClicked()
		{
			FireEvent(s_addClickedEvent);
		}

		protected virtual void OnAddSubClicked()
		{
			FireEvent(s_addSubClickedEvent);
		}

		protected virtual void OnDeleteClicked()
		{
			FireEvent(s_deleteClickedEvent);
		}

		protected virtual void OnClicked(VcrButtonType button)
		{
			ClickedEventHandler ev = Events[s_clickedEvent] as ClickedEventHandler;
			if (ev != null)
				ev(this, button);

			// The general Clicked event fires first, then the matching per-button event. A type
			// with several bits set or None matches no case and fires only Clicked.
			switch (button)
			{
				case VcrButtonType.FirstRecord:
					OnFirstClicked();
					break;
				case VcrButtonType.PreviousPage:
					OnPrevPageClicked();
					break;
				case VcrButtonType.PreviousRecord:
					OnPrevClicked();
					break;
				case VcrButtonType.Question:
					OnQuestionClicked();
					break;
				case VcrButtonType.NextRecord:
					OnNextClicked();
					break;
				case VcrButtonType.NextPage:
					OnNextPageClicked();
					break;
				case VcrButtonType.LastRecord:
					OnLastClicked();
					break;
				case VcrButtonType.AddRecord:
					OnAddClicked();
					break;
				case VcrButtonType.AddIntoRecord:
					OnAddSubClicked();
					break;
				case VcrButtonType.DeleteRecord:
					OnDeleteClicked();
					break;
			}
		}
		#endregion

		#region VisualCHUI Implementation
		/// <summary>
		/// Each button owns one bit. All (0x3FF) is the union of all ten bits. MoveButtons (0x77)
		/// covers the seven move bits 0x01 to 0x40 but leaves out Question (0x08).
		/// </summary>
		[Flags]
		public enum VcrButtonType
		{
			None = 0x000,
			All = 0x3FF,
			MoveButtons = 0x77,
			FirstRecord = 0x40,
			PreviousPage = 0x20,
			PreviousRecord = 0x10,
			Question = 0x08,
			NextRecord = 0x04,
			NextPage = 0x02,
			LastRecord = 0x01,
			AddRecord = 0x80,
			AddIntoRecord = 0x100,
			DeleteRecord = 0x200
		}
		#endregion

		#region Implementation
		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(VcrButtons));
			this.m_buttonImages = new System.Windows.Forms.ImageList(this.components);
			this.m_disabledButtonImages = new System.Windows.Forms.ImageList(this.components);
			this.SuspendLayout();
			this.m_buttonImages.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("m_buttonImages.ImageStream")));
			this.m_buttonImages.TransparentColor = System.Drawing.Color.Transparent;
			this.m_buttonImages.Images.SetKeyName(0, "First.png");
			this.m_buttonImages.Images.SetKeyName(1, "PrevPage.png");
			this.m_buttonImages.Images.SetKeyName(2, "Prev.png");
			this.m_buttonImages.Images.SetKeyName(3, "Question.png");
			this.m_buttonImages.Images.SetKeyName(4, "Next.png");
			this.m_buttonImages.Images.SetKeyName(5, "NextPage.png");
			this.m_buttonImages.Images.SetKeyName(6, "Last.png");
			this.m_buttonImages.Images.SetKeyName(7, "AddRecord.png");
			this.m_buttonImages.Images.SetKeyName(8, "AddSubRecord.png");
			this.m_buttonImages.Images.SetKeyName(9, "DeleteRecord.png");
			this.m_disabledButtonImages.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("m_disabledButtonImages.ImageStream")));
			this.m_disabledButtonImages.TransparentColor = System.Drawing.Color.White;
			this.m_disabledButtonImages.Images.SetKeyName(0, "First.png");
			this.m_disabledButtonImages.Images.SetKeyName(1, "PrevPage.png");
			this.m_disabledButtonImages.Images.SetKeyName(2, "Prev.png");
			this.m_disabledButtonImages.Images.SetKeyName(3, "Question.png");
			this.m_disabledButtonImages.Images.SetKeyName(4, "Next.png");
			this.m_disabledButtonImages.Images.SetKeyName(5, "NextPage.png");
			this.m_disabledButtonImages.Images.SetKeyName(6, "Last.png");
			this.m_disabledButtonImages.Images.SetKeyName(7, "AddRecord.png");
			this.m_disabledButtonImages.Images.SetKeyName(8, "AddSubRecord.png");
			this.m_disabledButtonImages.Images.SetKeyName(9, "DeleteRecord.png");
			this.ResumeLayout(false);
		}
		#endregion

		/// <summary>
		/// Visible buttons are packed left to right with no gaps, and hidden ones get
		/// Rectangle.Empty, which every hit test and the paint loop skip. A button counts as
		/// enabled only if it is also visible. The whole strip is centred in the control. For
		/// example, 10 buttons of 16x16 in a 200x20 control give a 160x16 strip offset by (20, 2).
		/// </summary>
		private void ComputeLayout()
		{
			Point pt = new Point(0, 0);
			for (int i = 0; i < s_buttons.Length; ++i)
			{
				bool visible =
					(m_visibleButtons & s_buttons[i].Type) != 0;
				bool enabled =
					(m_enabledButtons & s_buttons[i].Type) != 0;
				if (visible)
				{
					m_buttonRects[i] = new Rectangle(pt, m_buttonSize);
					pt.Offset(m_buttonSize.Width, 0);
				}
				else
				{
					m_buttonRects[i] = Rectangle.Empty;
				}
				m_buttonEnabled[i] = (enabled && visible);
			}

			// The minimum size always fits the visible strip exactly. If no buttons are visible,
			// it is 0 wide.
			MinimumSize = new Size(pt.X, m_buttonSize.Height);
			if (AutoSize)
				Size = MinimumSize;

			// If the control is narrower than the strip, the offset goes negative and the buttons
			// spill past the left edge evenly on both sides.
			int offsetX = (Width - pt.X) / 2;
			int offsetY = (Height - m_buttonSize.Height) / 2;
			for (int i = 0; i < s_buttons.Length; ++i)
			{
				if (!m_buttonRects[i].IsEmpty)
				{
					m_buttonRects[i].Offset(offsetX, offsetY);
				}
			}
		}

		/// <summary>
		/// Auto-repeat runs in two phases: the first tick arrives 500 ms after the press and only
		/// switches the interval to 20 ms, so no click is raised then. Each later tick raises one
		/// click for the held button. The 500 value also serves as the marker that the button has
		/// not repeated yet.
		/// </summary>
		private void TimerTick(object sender, EventArgs e)
		{
			if (m_timer.Interval == 500)
			{
				m_timer.Interval = 20;
			}
			else
			{
				if (m_pressedButton > -1 && m_buttonEnabled[m_pressedButton])
				{
					OnClicked(s_buttons[m_pressedButton].Type);
				}
			}
		}

		private void SetPressedButton(int pressedButton)
		{
			if (pressedButton != m_pressedButton)
			{
				VcrButtonType clickedButton = VcrButtonType.None;
				if (m_pressedButton > -1)
				{
					// A timed button is clicked on release only if the interval is still 500,
					// meaning it was let go before any repeat fired. Once repeats have started,
					// releasing it raises no extra click. Buttons without a timer always click on
					// release, provided they are enabled.
					if
					(
						m_buttonEnabled[m_pressedButton] &&
						(m_timer.Interval == 500 || !s_buttons[m_pressedButton].UseTimer)
					)
					{
						clickedButton = s_buttons[m_pressedButton].Type;
					}

					Invalidate(m_buttonRects[m_pressedButton]);
				}
				// m_pressedButton has to change before the new button is invalidated, because
				// OnPaint decides whether to draw the pressed look by comparing against this
				// field.
				m_pressedButton = pressedButton;
				if (m_pressedButton > -1)
				{
					// The timer is armed only for enabled buttons whose UseTimer is set. Pressing
					// a disabled or non-repeating button leaves the timer as it was.
					if (m_buttonEnabled[m_pressedButton] && s_buttons[m_pressedButton].UseTimer)
					{
						m_timer.Interval = 500;
						m_timer.Enabled = true;
					}
					Invalidate(m_buttonRects[m_pressedButton]);
				}
				else
				{
					// Any release, or a press that lands on no button, stops the timer so that no
					// further repeats fire.
					m_timer.Enabled = false;
				}
				// The click is raised only after m_pressedButton and the timer have been updated.
				// A handler that re-enters the control or reads its state therefore sees the new
				// pressed state rather than the old one.
				if (clickedButton != VcrButtonType.None)
				{
					OnClicked(clickedButton);
				}
			}
		}
		
		private void SetHighlightedButton(int highlightedButton)
		{
			if (highlightedButton != m_highlightedButton)
			{
				if (m_highlightedButton > -1)
				{
					Invalidate(m_buttonRects[m_highlightedButton]);
				}
				m_highlightedButton = highlightedButton;
				if (m_highlightedButton > -1)
				{
					Invalidate(m_buttonRects[m_highlightedButton]);
					// The control shares one tooltip, and its text is swapped to match whichever
					// button is under the mouse. Passing null clears it.
					m_toolTip.SetToolTip(this, s_buttons[m_highlightedButton].ToolTip);
				}
				else
				{
					m_toolTip.SetToolTip(this, null);
				}
			}
		}

		/// <summary>
		/// Centres the image in the button. An image larger than the button gets a negative offset,
		/// so it is centred but clipped.
		/// </summary>
		private static Rectangle GetImageRect(Image img, Rectangle boundingRect)
		{
			Rectangle rect = new Rectangle(boundingRect.Location, img.Size);
			rect.X += (boundingRect.Width - img.Width) / 2;
			rect.Y += (boundingRect.Height - img.Height) / 2;
			return rect;
		}
		#endregion
	}
}
