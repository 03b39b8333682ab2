/*
 * Describes Clarion file, record, key, memo, view and driver metadata as byte-exact layouts, and
 * lists the numeric property, operation and type codes that go with them. The Clarion structs set
 * explicit offsets and total sizes, so an instance can be laid over unmanaged memory field for
 * field. Several of them nest others: GroupDesc holds TypeFlags and GroupData, and RtlDecimal,
 * RtlString and RtlGroup each begin with a whole RtlField. The Clarion.Driver blocks use default
 * sequential layout and tie a file block to its key and memo descriptors through pointers. The
 * ClarionCompilerFile interfaces expose a parsed file declaration's names, flags, record, keys and
 * blobs.
 */
namespace Clarion
{
using System;
using System.Runtime.InteropServices;
using System.Security.Permissions;
using System.Collections;

	/// <summary>
	/// Total size 14 is exactly the 2-byte TypeFlags header at offset 0 plus the 12-byte GroupData
	/// at offset 2. Nothing is padded, so the data's three ints sit at offsets 2, 6 and 10 of the
	/// whole descriptor.
	/// </summary>
	[StructLayout(LayoutKind.Explicit, Size=14)]
	public struct GroupDesc
	{
		[FieldOffset(0)]
		public TypeFlags	m_Hdr;
		[FieldOffset(2)]
		public GroupData	m_Data;
	};

	/// <summary>
	/// The three 4-byte ints are packed back to back at 0, 4 and 8, which fills the declared 12
	/// bytes with no spare room.
	/// </summary>
	[StructLayout(LayoutKind.Explicit, Size=12)]
	public struct GroupData
	{
		/// <summary>
		/// Record length
		/// </summary>
		[FieldOffset(0)]
		public int	m_nRecLen;

		[FieldOffset(4)]
		/// <summary>
		/// Number of fields
		/// </summary>
		public int	m_nFieldNum;

		[FieldOffset(8)]
		/// <summary>
		/// Size being taken by properties
		/// </summary>
		public int	m_nSize;
	};

	/// <summary>
	/// Two single bytes with no padding; GroupDesc relies on this being exactly 2 bytes so that its
	/// data starts at offset 2.
	/// </summary>
	[StructLayout(LayoutKind.Explicit, Size=2)]
	public struct TypeFlags
	{
		[FieldOffset(0)]
		public byte	m_Type;

		[FieldOffset(1)]
		public byte	m_Flags;
	};

	/// <summary>
	/// Most codes are built as offsets from Text, and several names share a value. Because of these
	/// aliases, turning a value back into a name with ToString or Enum.GetName may return any of
	/// the names that share it.
	/// </summary>
	public enum PROP
	{
		/// <summary>
		/// Text is 0x7C00, or 31744, so Class at Text + 14 is 0x7C0E and AlwaysDrop at Text + 255
		/// is 0x7CFF, the top of this block.
		/// </summary>
		Text = 0x7c00,
		Type = (Text + 1),
		At = (Text + 2),
		Xpos = At,
		Ypos = (Text + 3),
		Width = (Text + 4),
		Height = (Text + 5),
		Center = (Text + 6),
		CenterOffSet = (Text + 7),
		Left = (Text + 8),
		LeftOffSet = (Text + 9),
		Decimal = (Text + 10),
		DecimalOffSet = (Text + 11),
		Right = (Text + 12),
		RightOffSet = (Text + 13),
		/// <summary>
		/// Above and AboveSize reuse the values of Decimal and DecimalOffSet (Text + 10 and + 11),
		/// and Below and BelowSize reuse Center and CenterOffSet (Text + 6 and + 7). A switch on
		/// PROP therefore cannot have a case label for both names of a pair.
		/// </summary>
		Above = (Text + 10),
		AboveSize = (Text + 11),
		Below = (Text + 6),
		BelowSize = (Text + 7),
		Class = (Text + 14),
		VBXFile = Class,
		VBXName = (Text + 15),
		Font = (Text + 16),
		FontName = Font,
		FontSize = (Text + 17),
		FontColor = (Text + 18),
		FontStyle = (Text + 19),
		/// <summary>
		/// These three are small absolute numbers rather than offsets from Text, and TipsFont
		/// equals RTFCurrentFont (16).
		/// </summary>
		TipsFont = 16,
		StatusFont = 20,
		RTFCurrentFont = 16,
		Range = (Text + 20),
		RangeLow = Range,
		RangeHigh = (Text + 21),
		VCR = (Text + 22),
		VCRFeq = (Text + 23),
		/// <summary>
		/// The sequence is not contiguous: Text + 24 is skipped here and Text + 31 to + 63 are
		/// skipped after Points, so code must not assume every value in the range has a name.
		/// </summary>
		Double = (Text + 25),
		Resize = (Text + 26),
		NoFrame = (Text + 27),
		MM = (Text + 28),
		Thous = (Text + 29),
		Points = (Text + 30),
		Pixels = Points,
		Sum = (Text + 64),
		Ave = (Text + 65),
		Max = (Text + 66),
		Min = (Text + 67),
		Cnt = (Text + 68),
		PageNo = (Text + 69),
		Page = (Text + 80),
		Absolute = (Text + 81),
		Alone = (Text + 82),
		Preview = (Text + 83),
		FlushPreview = (Text + 84),
		First = (Text + 85),
		Last = (Text + 86),
		Ins = (Text + 87),
		Ovr = (Text + 88),
		Boxed = (Text + 89),
		Cap = (Text + 90),
		Column = (Text + 92),
		Cursor = (Text + 93),
		Default = (Text + 94),
		Disable = (Text + 95),
		Drop = (Text + 96),
		Fill = (Text + 97),
		From = (Text + 98),
		Full = (Text + 99),
		Gray = (Text + 100),
		Hide = (Text + 101),
		Hlp = (Text + 102),
		HScroll = (Text + 103),
		Icon = (Text + 104),
		Iconize = (Text + 105),
		Imm = (Text + 106),
		Key = (Text + 107),
		Landscape = (Text + 108),
		Mark = (Text + 109),
		Mask = (Text + 110),
		Maximize = (Text + 111),
		Mdi = (Text + 112),
		Meta = (Text + 113),
		Modal = (Text + 114),
		Msg = (Text + 115),
		NoBar = (Text + 116),
		NoMerge = (Text + 117),
		PageAfter = (Text + 119),
		PageAfterNum = PageAfter,
		PageBefore = (Text + 120),
		PageBeforeNum = (Text + 121),
		Password = (Text + 122),
		ReadOnly = (Text + 123),
		Req = (Text + 124),
		Reset = (Text + 125),
		Round = (Text + 126),
		Scroll = (Text + 127),
		Separate = (Text + 128),
		Skip = (Text + 129),
		Std = (Text + 130),
		Step = (Text + 131),
		System = (Text + 132),
		Format = (Text + 133),
		Timer = (Text + 134),
		Check = (Text + 135),
		Trn = (Text + 136),
		Upr = (Text + 137),
		VScroll = (Text + 139),
		WithNext = (Text + 140),
		WithPrior = (Text + 141),
		Items = (Text + 142),
		Selected = (Text + 143),
		SelStart = Selected,
		SelEnd = (Text + 144),
		Auto = (Text + 145),
		ToolBox = (Text + 146),
		Palette = (Text + 147),
		ImageBits = (Text + 148),
		Thread = (Text + 149),
		Handle = (Text + 150),
		Active = (Text + 151),
		VBXEvent = (Text + 152),
		Follows = (Text + 153),
		AcceptAll = (Text + 154),
		Touched = (Text + 155),
		VScrollPos = (Text + 158),
		ClipBits = (Text + 159),
		Tip = (Text + 160),
		ToolTip = Tip,
		Vertical = (Text + 163),
		Smooth = (Text + 164),
		LFNSupport = (Text + 165),
		Progress = (Text + 166),
		Visible = (Text + 167),
		Enabled = (Text + 168),
		Wizard = (Text + 169),
		ChoiceFEQ = (Text + 170),
		ClientHandle = (Text + 171),
		LineCount = (Text + 172),
		MinWidth = (Text + 173),
		MinHeight = (Text + 174),
		MaxWidth = (Text + 175),
		MaxHeight = (Text + 176),
		NoTips = (Text + 177),
		TipDelay = (Text + 178),
		TipDisplay = (Text + 179),
		WNDProc = (Text + 180),
		ClientWNDProc = (Text + 181),
		ImageBlob = (Text + 182),
		Spread = (Text + 183),
		Size = (Text + 185),
		ScreenText = (Text + 186),
		HScrollPos = (Text + 187),
		LazyDisplay = (Text + 188),
		DeferMove = (Text + 189),
		AppInstance = (Text + 190),
		Value = (Text + 191),
		TrueValue = Value,
		FalseValue = (Text + 192),
		DDETimeOut = (Text + 193),
		TabRows = (Text + 194),
		NumTabs = (Text + 195),
		LibVersion = (Text + 196),
		ExeVersion = (Text + 197),
		Create = (Text + 198),
		SaveAs = (Text + 199),
		Open = (Text + 200),
		Blob = (Text + 201),
		DoVerb = (Text + 202),
		SizeMode = (Text + 203),
		SelectInterface = (Text + 204),
		AddRef = (Text + 205),
		Release = (Text + 206),
		Deactivate = (Text + 207),
		Update = (Text + 208),
		Paste = (Text + 209),
		ReportException = (Text + 210),
		PasteLink = (Text + 211),
		Copy = (Text + 212),
		CanPaste = (Text + 213),
		CanPasteLink = (Text + 214),
		WindowUI = (Text + 215),
		DesignMode = (Text + 216),
		Ctrl = (Text + 217),
		GrabHandles = (Text + 218),
		OLE = (Text + 219),
		IsRadio = (Text + 220),
		LastEventName = (Text + 221),
		CLSID = (Text + 222),
		ProgID = (Text + 223),
		Join = (Text + 226),
		NoSheet = (Text + 227),
		Bevel = (Text + 228),
		BevelOuter = Bevel,
		BevelInner = (Text + 229),
		BevelStyle = (Text + 230),
		LineWidth = (Text + 231),
		Angle = (Text + 233),
		AutoSize = (Text + 234),
		Clip = (Text + 235),
		Stretch = (Text + 236),
		Zoom = (Text + 237),
		Compatibility = (Text + 238),
		Design = (Text + 239),
		Document = (Text + 240),
		Link = (Text + 241),
		CreateFromFile = Document,
		CreateLinkToFile = Link,
		Align = (Text + 242),
		Cancel = (Text + 243),
		TextAlign = (Text + 244),
		Object = (Text + 245),
		License = (Text + 246),
		Language = (Text + 248),
		Interface = (Text + 249),
		Color = (Text + 250),
		Background = Color,
		FillColor = Color,
		SelectedColor = (Text + 251),
		SelectedFillColor = (Text + 252),
		LineHeight = (Text + 253),
		DropWidth = (Text + 254),
		AlwaysDrop = (Text + 255),
		/// <summary>
		/// A separate block written as absolute hex starting at 0x7A00, below Text, so none of its
		/// values meets the Text-based codes.
		/// </summary>
		Up = 0x7A00,
		Down = 0x7A01,
		UpsideDown = 0x7A02,
		HeaderHeight = 0x7A03,
		Checked = 0x7A04,
		AutoPaper = 0x7A05,
		Single = 0x7A06,
		Parent = 0x7A07,
		Repeat = 0x7A08,
		EventsWaiting = 0x7A09,
		DDEmode = 0x7A0A,
		Threading = 0x7A0B,
		TempNameFunc = 0x7A0C,
		Delay = 0x7A0F,
		BreakVar = 0x7A10,
		Use = BreakVar,
		FEQ = 0x7A11,
		ListFEQ = 0x7A12,
		ButtonFEQ = 0x7A13,
		Flat = 0x7A14,
		WallPaper = 0x7A15,
		Tiled = 0x7A16,
		Centered = 0x7A17,
		TileImage = Tiled,
		CenterImage = Centered,
		ChildIndex = 0x7A18,
		InToolBar = 0x7A19,
		PrintMode = 0x7A1A,
		RejectCode = 0x7A1B,
		VLBProc = 0x7A1C,
		VLBVal = 0x7A1D,
		TempImage = 0x7A1E,
		TempPath = 0x7A20,
		TempPagePath = TempPath,
		TempImagePath = 0x7A21,
		LibHook = 0x7A30,
		ColorDialogHook = LibHook,
		FileDialogHook = 0x7A31,
		FontDialogHook = 0x7A32,
		PrinterDialogHook = 0x7A33,
		HaltHook = 0x7A34,
		MessageHook = 0x7A35,
		StopHook = 0x7A36,
		AssertHook = 0x7A37,
		FatalErrorHook = 0x7A38,
		CharSet = 0x7A39,
		FontCharSet = 0x7A3A,
		SystemPropHook = 0x7A3B,
		AssertHook2 = 0x7A3C,
		InitAStringHook = 0x7A3D,
		UnlockThreadHook = 0x7A3E,
		LockThreadHook = 0x7A3F,
		NoWidth = 0x7A40,
		NoHeight = 0x7A41,
		NextPageNo = 0x7A42,
		XOrigin = 0x7A43,
		YOrigin = 0x7A44,
		Target = 0x7A45,
		Together = 0x7A46,
		Dock = 0x7A47,
		Docked = 0x7A48,
		BrokenTabs = 0x7A49,
		ImageInstance = 0x7A4A,
		GlobalHelp = 0x7A4B,
		Buffer = 0x7A4C,
		clientx = 0x7A4D,
		clienty = 0x7A4E,
		clientwidth = 0x7A4F,
		clientheight = 0x7A50,
		UseAddress = 0x7A52,
		FlushPageNumFunc = 0x7A54,
		WheelScroll = 0x7A55,
		NextTabStop = 0x7A56,
		PrevTabStop = 0x7A57,
		PropVScroll = 0x7A58,
		DataPath = 0x7A59,
		Layout = 0x7A5A,
		WindowsVersion = 0x7A5B,
		Extend = 0x7A5C,
		ThemeActive = 0x7A5E,
		ThreadLockedHook = 0x7A60,
		FileDialogAHook = 0x7A61,
		/// <summary>
		/// This block starts at 0x7D00, the value just after AlwaysDrop (0x7CFF).
		/// </summary>
		Status = 0x7D00,
		StatusText = 0x7D01,
		DragID = 0x7D02,
		DropID = 0x7D03,
		VBXEventArg = 0x7D04,
		Edit = 0x7D05,
		Alrt = 0x7D06,
		IconList = 0x7D07,
		Line = 0x7D08,
		Tally = 0x7D09,
		Child = 0x7D0A,
		NextField = 0x7D0B,
		SnapWidth = 0x7D0C,
		SnapHeight = 0x7D0D,
		CustomColor = 0x7D0E,
		/// <summary>
		/// STYLE_First and STYLE_Last bound a range of 48 codes (0x7D10 through 0x7D3F), but named
		/// members fill only 0x7D10 through 0x7D19.
		/// </summary>
		STYLE_First = 0x7D10,
		STYLE_FontName = STYLE_First,
		STYLE_FontSize = 0x7D11,
		STYLE_FontColor = 0x7D12,
		STYLE_FontStyle = 0x7D13,
		STYLE_TextColor = 0x7D14,
		STYLE_BackColor = 0x7D15,
		STYLE_TextSelected = 0x7D16,
		STYLE_BackSelected = 0x7D17,
		STYLE_Picture = 0x7D18,
		STYLE_CharSet = 0x7D19,
		STYLE_Last = 0x7D3F,
		/// <summary>
		/// The list-control codes run from 0x7E00 to 0x7E30 and are mostly consecutive.
		/// </summary>
		LIST_Underline = 0x7E00,
		LIST_Resize = 0x7E01,
		LIST_RightBorder = 0x7E02,
		LIST_Header = 0x7E03,
		LIST_width = 0x7E04,
		LIST_Picture = 0x7E05,
		LIST_Fixed = 0x7E06,
		LIST_Scroll = 0x7E07,
		LIST_LastOnLine = 0x7E08,
		LIST_Locator = 0x7E09,
		LIST_Exists = 0x7E0A,
		LIST_Resvd2 = 0x7E0B,
		LIST_Resvd3 = 0x7E0C,
		LIST_GroupNo = 0x7E0D,
		LIST_FieldNo = 0x7E0E,
		LIST_Format = 0x7E0F,
		LIST_Left = 0x7E10,
		LIST_LeftOffset = 0x7E11,
		LIST_Right = 0x7E12,
		LIST_RightOffset = 0x7E13,
		LIST_Center = 0x7E14,
		LIST_CenterOffset = 0x7E15,
		LIST_Decimal = 0x7E16,
		LIST_DecimalOffset = 0x7E17,
		LIST_HeaderLeft = 0x7E18,
		LIST_HeaderLeftOffset = 0x7E19,
		LIST_HeaderRight = 0x7E1A,
		LIST_HeaderRightOffset = 0x7E1B,
		LIST_HeaderCenter = 0x7E1C,
		LIST_HeaderCenterOffset = 0x7E1D,
		LIST_HeaderDecimal = 0x7E1E,
		LIST_HeaderDecimalOffset = 0x7E1F,
		LIST_Icon = 0x7E20,
		LIST_Color = 0x7E21,
		LIST_Tree = 0x7E22,
		LIST_TreeLines = 0x7E23,
		LIST_TreeBoxes = 0x7E24,
		LIST_TreeIndent = 0x7E25,
		LIST_TreeOffset = 0x7E26,
		LIST_TreeRoot = 0x7E27,
		/// <summary>
		/// LIST_DefColors and LIST_TextColor have the same value, 0x7E28.
		/// </summary>
		LIST_DefColors = 0x7E28,
		LIST_TextColor = 0x7E28,
		LIST_BackColor = 0x7E29,
		LIST_TextSelected = 0x7E2A,
		LIST_BackSelected = 0x7E2B,
		LIST_CellStyle = 0x7E2C,
		LIST_ColStyle = 0x7E2D,
		LIST_IconTrn = 0x7E2E,
		LIST_Tip = 0x7E2F,
		LIST_DefaultTip = 0x7E30,
		/// <summary>
		/// Unlike their neighbours these are small powers of two, 0x40 and 0x80.
		/// </summary>
		LIST_Group = 64,
		LIST_Style = 128,
		/// <summary>
		/// These fall inside the Text-based range (0x7C20 is Text + 32 and 0x7C29 is Text + 41), in
		/// the gap between Points and Sum, so they do not collide with other codes.
		/// </summary>
		LIST_MouseDownRow = 0x7C20,
		LIST_MouseMoveRow = 0x7C21,
		LIST_MouseUpRow = 0x7C22,
		LIST_MouseDownField = 0x7C23,
		LIST_MouseMoveField = 0x7C24,
		LIST_MouseUpField = 0x7C25,
		LIST_MouseDownZone = 0x7C26,
		LIST_MouseMoveZone = 0x7C27,
		LIST_MouseUpZone = 0x7C28,
		LIST_Grid = 0x7C29,
		LIST_BarColor = LIST_Grid,

		/// <summary>
		/// The file and driver codes start at 0x7300. Details (0x7329) is listed out of order and
		/// sits after Inner in value.
		/// </summary>
		CurrentKey = 0x7300,
		Logout = 0x7301,
		Log = 0x7302,
		Profile = 0x7303,
		Details = 0x7329,
		Watched = 0x7304,
		Held = 0x7305,
		ProgressEvents = 0x7306,
		Completed = 0x7307,
		Driver = 0x730D,
		DriverLogsoutAlias = 0x730E,

		Keys = 0x730F,
		Blobs = 0x7310,
		Memos = 0x7311,
		Fields = 0x7312,
		Encrypt = 0x7313,
		DriverString = 0x7314,
		Owner = 0x7315,
		Name = 0x7316,
		Label = 0x7317,
		OEM = 0x7318,
		Reclaim = 0x7319,
		SQLDriver = 0x7344,
		Locate = 0x7345,
		Server = 0x7346,
		FileSize = 0x7347,
		SupportsOp = 0x7348,
		SupportsType = 0x7349,
		FieldsFile = 0x734A,
		Record = 0x734B,
		FlushLog = 0x734E,
		FileDriver = 0x734F,
		Memo = 0x7350,
		DynamicFile = 0x7352,
		Pre = 0x7354,
		Components = 0x731A,
		Dup = 0x731B,
		Opt = 0x731C,
		NoCase = 0x731D,
		Primary = 0x731E,
		Component = 0x7351,
		Field = 0x731F,
		Ascending = 0x7320,
		Binary = 0x7321,
		Places = 0x7322,
		Dim = 0x7323,
		Over = 0x7324,
		Picture = 0x7353,
		/// <summary>
		/// Order and Filter are written as absolute values inside the Text-based range. 0x7CE6 is
		/// Text + 230, the same value as BevelStyle, and 0x7CB8 is Text + 184, the unused slot
		/// between Spread and Size.
		/// </summary>
		Order = 0x7CE6,
		Filter = 0x7CB8,

		/// <summary>
		/// The SQL-related codes occupy 0x7200 through 0x7257 and are written as absolute hex.
		/// FetchSize below belongs with the 0x734x file codes instead.
		/// </summary>
		JoinExpression = 0x7212, // Join Expression
		Files = 0x7325,
		File = 0x7326,
		ProfileIntoFiles = 0x7327,
		Inner = 0x7328, // Inner Join
		SQL = 0x7200,
		OrderAllTables = 0x7211, // Order
		SQLFilter = 0x7221, // Filter
		LogFile = 0x7222, // LogFile
		Where = 0x7223, // Where Clause

		FetchSize = 0x7341, // FetchSize

		Alias = 0x7244, // alias name
		Disconnect = 0x7245, // Logout
		SQLOrder = 0x7248, // Order
		SQLJoinExpression = 0x7249, // Join Expression
		GroupBy = 0x724F, // GroupBy Expression
		Having = 0x7250, // Having Expression
		TextAsString = 0x7256, // Retrieve text field as strings
		ImageAsString = 0x7257, // Retrieves image field as strings
		Hint = 0x7241, // Command Hint
		BusyHandling = 0x7252, // Busy handling on or off
		BusyMessage = 0x7253, // Busy retry message
		BusyRetries = 0x7254, // number of retries for busy handling
		AppendBuffer = 0x7342, // number of rows to write at a time

		ConnectString = 0x7201, // optional connect string
		LoginTimeOut = 0x7202, // Login Timeout
		HENV = 0x7203, // Environment handle
		HDBC = 0x7204, // Connection handle
		HSTMT = 0x7205, // Statement handle
		OrderInSelect = 0x7206, // Append "Order By" to Select
		QuoteString = 0x7243,
		LogonScreen = 0x7246, // Login screen on or off
		AlwaysRebind = 0x7247, // Always Rebind
		DBMSver = 0x724A, // DBMS Version
		IsolationLevel = 0x724B, // Isolation Level
		MaxStatements = 0x724C, // Max Statement handles
		StmtAttr = 0x724D, // Statement Attribute
		LogoutIsolationLevel = 0x724E, // Isolation Level to use after logout
		IgnoreTruncation = 0x7251, // Error on Truncate
		GetInfo = 0x7255,
		FullBuild = 0x7230,

		PositionBlock = 0x7343, // Specify size of positioning block
		PageLevelLocking = 0x734D, // Take page (block) level locks - supporting drivers only
		IPRequestCount = 0x7355, // Request count for each IP - BTRIEVE only

		TraceFile = 0x7356, // name of trace file
		TraceKey = 0x7357, // selective tracing filter
		DriverTracing = 0x7358, // turn tracing on and off within a program (BTRIEVE, REL)
		DuplicateKey = 0x7359, // change a key to not primary (Legacy - BTRIEVEO.DLL driver only)

		DefaultExtension = 0x735A, // change the default extension of a file (BTRIEVE & REL)

		// upper-case names some callers use for the same properties
		NAME = Name, LABEL = Label, FIELD = Field, FILTER = Filter, COMPONENTS = Components,
		/// <summary>
		/// Each upper-case name has the value of its mixed-case twin. CREATE therefore carries the
		/// UI-range value Text + 198, while NAME, FILE and the others carry file-range values.
		/// </summary>
		COMPONENT = Component, ASCENDING = Ascending, CREATE = Create, FILE = File, FILES = Files,
		PRIMARY = Primary,
	};

	/// <summary>
	/// Seven 4-byte members at offsets 0 through 24 fill the 28 bytes exactly. Label and name are
	/// held as 32-bit unsigned values, not pointer types, so each keeps a fixed 4-byte slot.
	/// </summary>
	[StructLayout(LayoutKind.Explicit,Size=28)]
	public unsafe struct RtlField
	{
		[FieldOffset(0)]
		public int	nStructSize;
		/// <summary>
		/// eClaType is int-backed, so this member takes 4 bytes.
		/// </summary>
		[FieldOffset(4)]
		public eClaType	Type;
		[FieldOffset(8)]
		public uint    sLabel;
		[FieldOffset(12)]
		public uint    sName;
		[FieldOffset(16)]
		public int	DimSize;
		[FieldOffset(20)]
		public uint Dim;  // Dim as LONG values
		[FieldOffset(24)]
		public int	Offset; //offset from the beginning of the record
	};

	/// <summary>
	/// The layout is packed with no alignment padding, so each fixed buffer ends exactly where the
	/// next begins: 0 + 21 = 21, 21 + 13 = 34, 34 + 41 = 75 and 75 + 31 = 106, where the driver
	/// pointer starts.
	/// </summary>
	[StructLayout(LayoutKind.Explicit,Size=190)]
	public struct DRVREG
	{
		[FieldOffset(0 )]
		public unsafe fixed sbyte raw_name[21];
		[FieldOffset(21)]
		public unsafe fixed sbyte dll_name[13];
		[FieldOffset(34)]
		public unsafe fixed sbyte copywrite[41];
		[FieldOffset(75)]
		public unsafe fixed sbyte desc[31];
		[FieldOffset(106)]
		public unsafe void*  driver;       // driver "procedure"
		[FieldOffset(110)]
		public _attrval      drvattr;      // driver attributes
		/// <summary>
		/// Each length is present at two widths, ushort at 114, 116 and 118, and uint at 120, 124
		/// and 128. A reader must pick one width consistently.
		/// </summary>
		[FieldOffset(114)]
		public ushort  clastrlen;   // Clarion string length
		[FieldOffset(116)]
		public ushort  cstrlen;     // C string length
		[FieldOffset(118)]
		public ushort  reclen;      // record length
		[FieldOffset(120)]
		public uint  clastrlen32;   // Clarion string length
		[FieldOffset(124)]
		public uint  cstrlen32;     // C string length
		[FieldOffset(128)]
		public uint  reclen32;      // record length
		/// <summary>
		/// The three byte limits cap their counts at 255. memosize then starts at the odd offset
		/// 135, and memosize32 follows at 137.
		/// </summary>
		[FieldOffset(132)]
		public byte    maxdims;     // Maximum dimensions
		[FieldOffset(133)]
		public byte    maxkeys;     // Maximum number of keys
		[FieldOffset(134)]
		public byte    maxmemos;    // Maximum number of memos/blobs
		[FieldOffset(135)]
		public ushort  memosize;    // Maximum memo/blob size
		[FieldOffset(137)]
		public uint  memosize32;    // Maximum memo/blob size
		/// <summary>
		/// Four uint block sizes sit at 141, 145, 149 and 153. The 12 reserved bytes then fill 157
		/// through 168, before tdesc at 169.
		/// </summary>
		[FieldOffset(141)]
		public uint  fldsize;       // data file field (FCB) sizes
		[FieldOffset(145)]
		public uint  kcbsize;       // Key file field (KCB) size (0 = none)
		[FieldOffset(149)]
		public uint  mcbsize;       // Memo (blob) file field (MCB) size (0 = none)
		[FieldOffset(153)]
		public uint  fcbsize;       // additional file information block size (0 = none)
		[FieldOffset(157)]
		public unsafe fixed sbyte reserved1[12];
		[FieldOffset(169)]
		public unsafe byte* tdesc;        // pointer to Clarion string containing type desc.
		/// <summary>
		/// The 13-byte name covers 173 through 185, so driverMeta at 186 plus its 4 bytes reaches
		/// the declared size of 190.
		/// </summary>
		[FieldOffset(173)]
		public unsafe fixed sbyte dsi_name[13];    // name of DSI to load. Overrides dll_name if non-NULL.

		//planned for future enhancement
		[FieldOffset(186)]
		public unsafe void*  driverMeta;   //reserved for later Meta data registration of driver supported attributes  
	};

	/// <summary>
	/// RtlField fills offsets 0 to 27, so a pointer to this struct can also be read as an RtlField
	/// pointer. Length and precision then add 8 bytes, giving 28 + 8 = 36.
	/// </summary>
	[StructLayout(LayoutKind.Explicit,Size=36)]
	public unsafe struct RtlDecimal
	{
		[FieldOffset(0)]
		public RtlField Field;
		[FieldOffset(28)]
		public int	nLength;
		[FieldOffset(32)]
		public int	nPrecision;
	}
	/// <summary>
	/// Shares the RtlField prefix with RtlDecimal and RtlGroup, so code that reads only the common
	/// field header works on all three.
	/// </summary>
	[StructLayout(LayoutKind.Explicit,Size=36)]
	public unsafe struct RtlString
	{
		[FieldOffset(0)]
		public RtlField Field;
		[FieldOffset( 28)]
		public int    nLength;
		/// <summary>
		/// Held as a 32-bit value, like the label and name in RtlField.
		/// </summary>
		[FieldOffset(32)]
		public uint   sStrPic;
	};
	/// <summary>
	/// Same 36-byte shape: the RtlField header, then a field count at 28 and a 4-byte value at 32.
	/// </summary>
	[StructLayout(LayoutKind.Explicit,Size=36)]
	public unsafe struct RtlGroup
	{
		[FieldOffset(0)]
		public RtlField Field;
		[FieldOffset( 28)]
		public int   nFieldNum;
		[FieldOffset(32)]
		public uint Group;
	};
	/// <summary>
	/// The component count is one byte at offset 12, so Comps starts unaligned at 13 and ends at
	/// byte 16, giving the declared size of 17.
	/// </summary>
	[StructLayout(LayoutKind.Explicit,Size=17)]
	public unsafe struct RtlKey
	{
		[FieldOffset(  0)]
		public uint sPhysicalName;
		[FieldOffset( 4)]
		public uint   sLabelName;
		[FieldOffset( 8)]
		public int   nAttributes;
		[FieldOffset(12)]
		public byte  nCompNum;
		[FieldOffset(13)]
		public uint     Comps;
	};
	/// <summary>
	/// The two single-byte members at 8 and 9 push nSize to offset 10, and 10 + 4 = 14 is the
	/// declared size.
	/// </summary>
	[StructLayout(LayoutKind.Explicit,Size=14)]
	public unsafe struct RtlMemo
	{
		[FieldOffset(0)]
		public uint   sFieldName;
		[FieldOffset(4)]
		public uint    sLabelName;
		[FieldOffset(8)]
		public byte   nMemoNum;
		[FieldOffset(9)]
		public byte  nAttrs;
		[FieldOffset(10)]
		public int     nSize;
	};
	/// <summary>
	/// Each count byte comes directly before its 4-byte value (nKeyNum at 24 before Keys at 25,
	/// nMemoNum at 29 before Memos at 30). This leaves those values unaligned, and the trailing
	/// attribute byte at 34 makes 35 bytes.
	/// </summary>
	[StructLayout(LayoutKind.Explicit,Size=35)]
	public unsafe struct RtlFile
	{
		[FieldOffset(0)]
		public uint   sDriverName;
		[FieldOffset( 4)]
		public uint   sPhysFileName;
		[FieldOffset(8)]
		public uint   sDriverString;
		[FieldOffset(12)]
		public uint   sOwner;
		[FieldOffset(16)]
		public uint   TypeDesc;
		[FieldOffset(20)]
		public int   nRecLen;
		[FieldOffset(24)]
		public byte    nKeyNum;
		[FieldOffset(25)]
		public uint  Keys;
		[FieldOffset(29)]
		public byte   nMemoNum;
		[FieldOffset(30)]
		public uint     Memos;
		[FieldOffset(34)]
		public byte  nAttributes;
	};
	/// <summary>
	/// Six 4-byte members at offsets 0 through 20 make 24 bytes, each on a 4-byte boundary.
	/// </summary>
	[StructLayout(LayoutKind.Explicit,Size=24)]
	public unsafe struct RtlView
	{
		[FieldOffset(0)]
		public uint   sFilter;
		[FieldOffset(4)]
		public uint   sOrder;
		[FieldOffset(8)]
		public uint   TypeDesc;
		[FieldOffset(12)]
		public int   nSize;
		[FieldOffset( 16)]
		public int   nCompNum;
		[FieldOffset( 20)]
		public uint Comps;
	};
	
	
	/// <summary>
	/// Implicit members take the previous value plus one. TYP_SBYTE equals TYP_BYTE (1), so
	/// TYP_SHORT is 2 and the run continues to TYP_PDECIMAL at 11, with 12 left unnamed. These
	/// numbers match FieldType for the same names, except that FieldType gives SBYTE 12.
	/// </summary>
	public enum eClaType
	{
		TYP_BYTE=1, TYP_SBYTE=TYP_BYTE, TYP_SHORT, TYP_USHORT, TYP_DATE, TYP_TIME,
			TYP_LONG, TYP_ULONG, TYP_SREAL, TYP_REAL, TYP_DECIMAL, TYP_PDECIMAL,
			TYP_BFLOAT4=13, TYP_BFLOAT8, TYP_STRING=18, TYP_CSTRING, TYP_PSTRING,
			TYP_GROUP=22, TYP_ASTRING=43, 
			TYP_DATE_TIME=-1,
	};

	/// <summary>
	/// Each node holds a string pointer and a pointer to the next node, so nodes form a singly
	/// linked chain laid out as two 4-byte slots.
	/// </summary>
	[StructLayout(LayoutKind.Explicit,Size=8)]
	public unsafe struct ExprDesc
	{
		[FieldOffset(0)]
		public sbyte* sValue;
		[FieldOffset(4)]
		public ExprDesc* pNext;
	};

    /// <summary>
    /// Implementations report problems with a record through the standard IDataErrorInfo interface.
    /// Its Error property carries record-level text and its string indexer carries text for each
    /// column.
    /// </summary>
    public interface IRecordValidator
    {
        System.ComponentModel.IDataErrorInfo Validate(Clarion.CGroup record);
    }

	/// <summary>
	/// Codes are assigned explicitly and not in numeric order. The View variants are the base file
	/// codes with bit 0x8000 set.
	/// </summary>
	public enum eClaOp
	{
		/// <summary>
		/// INITIALIZE is -1, so every bit is set, including 0x8000; a test for that bit alone would
		/// also match it.
		/// </summary>
		INITIALIZE=-1,
		/// <summary>
		/// The len variants are distinct codes (ADD is 1 and ADDlen is 51), not flags added to a
		/// base code.
		/// </summary>
		ADD=1,ADDlen=51,
		APPEND=4,APPENDlen=59,
		BLOB_DOPROPERTY=90,BLOB_GETPROPERTY=79,BLOB_SETPROPERTY=78,
		BLOB_SIZE=77,BLOB_TAKE=76,BLOB_YIELD=75,
		BOF=2,
		BUFFER=80,
		BUILD=3,BUILDdyn=5,BUILDdynfilter=34,BUILDkey=6,
		BULK_READ_OFF=93,BULK_READ_ON=92,
		BYTES=52,
		CALLBACKfile=100,
		CLEARfile=82,CLOSE=7,COMMIT=8,CONNECT=94,COPY=9,CREATE=10,
		DELETEfile=11,DESTROY=104,DO_PROPERTY=88,
		DUPLICATE=12,DUPLICATEkey=57,
		EMPTY=13,ENDTRAN=39,EOFfile=14,EXCEEDS_RECS=95,
		FIXFORMAT=105,FLUSH=29,FREESTATE=102,
		GET=15,GETkeyptr=17,GETptr=16,GETptrlen=53,GETNULLS=96,
		GET_PROPERTY=72,GETSTATE=98,
		HOLD=18,HOLDsec=19,
		KEY_DO_PROPERTY=89,KEY_GET_PROPERTY=86,KEY_SET_PROPERTY=85,
		LOCK=20,LOCKsec=21,LOGOUT=22,
		NAME=23,NEXT=24,
		NOMEMO=65,NULLfile=68,OPEN=25,
		PACK=26,POINTER=27,POINTERkey=28,POSITION=61,POSITIONkey=62,PREVIOUS=31,PUT=30,
		PUTptr=54,PUTptrlen=55,
		QUERY_KEY=73,QUERY_VIEW=74,
		RECORDS=32,RECORDSkey=33,REGET=66,REGETkey=67,REGISTER=87,RELEASE=36,REMOVE=37,
		RENAME=38,RESET=63,RESETkey=64,RESETviewfile=83,RESTORESTATE=99,ROLLBACK=40,
		SEND=60,SET=41,SETfilekey=42,SETfileptr=43,SETkey=44,SETkeykey=45,SETkeykeyptr=47,
		SETkeyptr=46,
		SETNONULL=70,SETNULL=69,SETNULLS=97,
		SETviewfields=81,SET_PROPERTY=71,
		SHARE=48,SKIP=49,SQL=107,
		SQLCALLBACK=103,STARTTRAN=35,START_BUILD=84,STREAM=56,
		UNFIXFORMAT=106,UNLOCK=50,
		VALIDATE=108, WATCH=58,WHO_ARE_YOU=91,
		/// <summary>
		/// Members after BIND count up from 1000: BIND9 is 1009, BINDexpr is 1010 and BINDpre ends
		/// the run at 1026.
		/// </summary>
		BIND=1000,BIND1,BIND2,BIND3,BIND4,BIND5,BIND6,BIND7,BIND8,BIND9,BINDexpr,BINDfile,
		EVALUATE,
		POPBIND,PUSHBIND,
		UNBIND,UNBINDname,
		CLEARrec,COPYfile,RENAMEfile,REMOVEfile,LOCALE,
		ATTACHTHREAD,
		RTLinit,CLOSEDOWN,GETDRVREG,
		BINDpre,
		/// <summary>
		/// ViewBUFFER is 80 | 0x8000 = 32848, and masking with 0x7FFF gives back 80. ViewSET is
		/// built from SETviewfields (81), not SET (41), and ViewRESETfile is built from
		/// RESETviewfile (83).
		/// </summary>
		ViewBUFFER= eClaOp.BUFFER | 0x8000,
		ViewCLOSE=eClaOp.CLOSE | 0x8000,
		ViewDELETE=eClaOp.DELETEfile | 0x8000,
		ViewFLUSH=eClaOp.FLUSH | 0x8000,
		ViewGET_PROPERTY=eClaOp.GET_PROPERTY | 0x8000,
		ViewHOLD=eClaOp.HOLD | 0x8000,
		ViewHOLDsec=eClaOp.HOLDsec | 0x8000,
		ViewNEXT=eClaOp.NEXT | 0x8000,
		ViewOPEN=eClaOp.OPEN | 0x8000,
		ViewPOSITION=eClaOp.POSITION | 0x8000,
		ViewPREVIOUS=eClaOp.PREVIOUS | 0x8000,
		ViewPUT=eClaOp.PUT | 0x8000,
		ViewRECORDS=eClaOp.RECORDS | 0x8000,
		ViewREGET=eClaOp.REGET | 0x8000,
		ViewRELEASE=eClaOp.RELEASE | 0x8000,
		ViewRESET=eClaOp.RESET | 0x8000,
		ViewRESETfile=eClaOp.RESETviewfile | 0x8000,
		ViewSET=eClaOp.SETviewfields | 0x8000,
		ViewSET_PROPERTY=eClaOp.SET_PROPERTY | 0x8000,
		ViewSKIP=eClaOp.SKIP | 0x8000,
		ViewWATCH=eClaOp.WATCH | 0x8000
	};

}

namespace Clarion.Driver
{
using System;
using System.Runtime.InteropServices;
using System.Security.Permissions;
using System.Collections;

	/********* RTL driver file/key/memo control blocks ****/
	public unsafe struct StrDesc
	{
		/// <summary>
		/// Without a StructLayout attribute this struct uses default sequential layout with natural
		/// padding, unlike the explicit Clarion structs. Its size therefore follows the pointer
		/// width of the process.
		/// </summary>
		public sbyte *	str;
		public uint    len;
	};
	public unsafe struct ClaKEYCOMP
	{
		public int  fld_num;		// if >0 field number of key component
	};
	/// <summary>
	/// The component count is a byte, so a key has at most 255 components. Sequential layout pads
	/// after it before the comps pointer.
	/// </summary>
	public unsafe struct ClaKEYDESC
	{
		public StrDesc pname;		// name of key in format file
		public StrDesc lname;		// key label
		public void*  rt_kdesc;		// pointer to driver specific structure
		public uint  key_attr;		// file attributes
		public byte   num_comps;	// number of key components
		public ClaKEYCOMP*   comps;	// auto filled with count from parser
		public ClaFCBBLK* parent;		// if set, pointer to parent fcb
	};
	public unsafe struct ClaMEMODESC
	{
		public StrDesc    memo_name;  // name of blob in format file
		public StrDesc    memo_label; // blob label
		public void *   memo_data;  // pointer to blob data
		public void *   rt_mdesc;   // pointer to driver specific structure
		public byte      memo_num;  // field number of this memo/blob
		public byte      memo_attr; // attributes
		public uint    memo_size; // size
	};
	/// <summary>
	/// This block links a file's names, buffers and type description to arrays of key and memo
	/// descriptors. Its fields are laid out sequentially with natural alignment.
	/// </summary>
	public unsafe struct ClaFCBBLK
	{
		public uint      cbSize;    // size of this block
		public void *   pipe;      // raw pipe for driver internal use
		public void *   patcher;   // pointer to RTL patcher
		public void *   rblock;    // pointer to driver block (RLB)
		public StrDesc    phyname;   // physical file name
		public StrDesc    drvstr;    // driver string contents from the clw file - may be used to return error information to the user
		public StrDesc    oname;     // file name relative to format file
		public void *   rec_buf;   // allocated buffer space for driver internal use
		public uint    rec_len;   // buffer space for driver internal use
		public void *   t_desc;    // type description
		/// <summary>
		/// These are double pointers: each points at an array of pointers, so reaching one
		/// descriptor takes two reads. The matching counts below are single bytes, which caps each
		/// at 255 entries.
		/// </summary>
		public ClaKEYDESC **   k_desc;    // list of pointers to key descriptions
		public ClaMEMODESC **  m_desc;    // list of pointers to memo descriptions
		public byte      num_keys;  // number of keys in the file
		public byte      num_memos; // number of memos (blobs) in the file
		public byte      fil_attr;  // file format attributes
		public byte      fil_flags; // file format flags
		public void *   fblock;    // reserved
		public void *   dynPipe;   // used to store the pipe when we are a dynamic file
		public void *   dynBlock;  // reserved
	};
}

namespace ClarionCompilerFile
{
using System;
using System.Collections;

	/// <summary>
	/// Keys and blobs come back as non-generic ICollection, so callers must cast each element to
	/// the type they expect.
	/// </summary>
	public interface IASTFile
	{
		string GetLabel();
		string GetDriverName();
		string GetDriverString();
		string GetName();
		string GetOwner();
		string GetPre();

		IASTFileField GetRecord();
		ICollection GetKeys();
		ICollection GetBlobs();

		bool IsCreate();
		bool IsReclaim();
		bool IsEncrypt();
		bool IsBindable();
		bool IsThread();
		bool IsOem();
	}
	/// <summary>
	/// Memo and binary are separate flags, and the length is a plain 32-bit signed value.
	/// </summary>
	public interface IASTFileBlob
	{
		bool IsMemo();
		Int32 GetLength();
		bool IsBinary();
		string GetLabel();
		string GetName();
	}
	/// <summary>
	/// Values are explicit and leave gaps such as 25, 28 and 30. Most share their numbers with
	/// eClaType for the same names, with DATE_TIME also -1 in both, but SBYTE is 12 here and 1 in
	/// eClaType.
	/// </summary>
	public enum FieldType
	{
		ENDGROUP  =0,BYTE=1,SHORT=2,USHORT=3,DATE=4,TIME=5,LONG=6,ULONG=7,SREAL=8,REAL=9,DECIMAL=10,PDECIMAL=11,SBYTE=12,BFLOAT4=13,BFLOAT8=14,ANY=15,SIGNED=16,UNSIGNED=17,STRING=18,CSTRING=19,PSTRING=20,MEMO=21,GROUP=22,CLASS=23,LIKE=24,QUEUE=26,BLOB=27,PICTURE=29,TYPE=31,FILE=32,KEY=33,WINDOW=36,VIEW=37,BSTRING=42,ASTRING=43,REPORT=47,
		DATE_TIME = -1,
		// mixed-case names the compiler uses for the same types
		Byte = BYTE, Short = SHORT, UShort = USHORT, Date = DATE, Time = TIME, Long = LONG, ULong = ULONG,
		/// <summary>
		/// Because of these aliases, formatting a value such as 22 may yield GROUP or Struct, and
		/// 43 may yield ASTRING or Ascii.
		/// </summary>
		SReal = SREAL, Real = REAL, Decimal = DECIMAL, PDecimal = PDECIMAL, BFloat4 = BFLOAT4, BFloat8 = BFLOAT8,
		String = STRING, CString = CSTRING, PString = PSTRING, Ascii = ASTRING, Struct = GROUP, Variable = DATE_TIME,
	}
}
