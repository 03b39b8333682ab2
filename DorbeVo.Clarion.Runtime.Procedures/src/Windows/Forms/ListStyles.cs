/*
 * Defines the style objects a List control uses for rows, column headers and totals, the
 * collections that hold them, and the designer converters that pick a style by index. Each style
 * raises an internal Changed event when one of its properties is set to a different value or when
 * its nested colors object reports a change. Each collection subscribes to the Changed event of
 * every style it holds and republishes it as a StyleChangedEventArgs with the style's index and
 * the kind of change: added, removed or changed. The index converters read the owning List's style
 * collections to build their choices, which include a none entry.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.ComponentModel.Design.Serialization;
using System.Drawing;
using System.Drawing.Design;
using System.Reflection;
using System.Windows.Forms;
using System.Windows.Forms.Design;

namespace Clarion.Windows.Forms
{
    #region HeaderStyle
    /// <summary>
    /// Root of every style type: holds the font and the change notification that all derived
    /// setters and nested colors handlers feed into.
    /// </summary>
    public class BaseListStyle
    {
        #region Member Variables

        /// <summary>
        /// Starts as SystemFonts.DefaultFont, so a new style has a font before anything is
        /// assigned.
        /// </summary>
        private Font m_font;
        /// <summary>
        /// Backing delegate for Changed; it stays null until the first subscriber, which is why
        /// OnChanged checks it before invoking.
        /// </summary>
        private EventHandler m_changed;

        #endregion
        #region Initialization

        public BaseListStyle()
        {
            m_font = SystemFonts.DefaultFont;
        }

        #endregion
        #region Properties

        public Font Font
        {
            get
            {
                return m_font;
            }

            set
            {
                // Compared with !=, so assigning the font that is already held raises no Changed.
                if (m_font != value)
                {
                    m_font = value;
                    OnChanged();
                }
            }
        }

        #endregion
        #region Events

        /// <summary>
        /// Internal, so only code in this assembly, such as the style collections, can subscribe.
        /// </summary>
        internal event EventHandler Changed
        {
            add
            {
                m_changed += value;
            }

            remove
            {
                m_changed -= value;
            }
        }

        #endregion
        #region Implementation

        /// <summary>
        /// Derived setters and the nested colors handlers call this, so one event covers every
        /// property of the style; the sender is always the style itself, never the colors object.
        /// </summary>
        protected void OnChanged()
        {
            if (m_changed != null)
            {
                m_changed(this, EventArgs.Empty);
            }
        }

        #endregion
    }
    #endregion
    #region ColumnStyle
    /// <summary>
    /// Adds the picture string used by row and total styles; header styles derive from
    /// BaseListStyle directly and have no picture.
    /// </summary>
    public class BaseListDataStyle : BaseListStyle
    {
        #region Member Variables

        string m_picture;

        #endregion
        #region Initialization

        public BaseListDataStyle()
        {
            // Empty rather than null, so a fresh style has a picture string even when none is ever
            // assigned.
            m_picture = String.Empty;
        }

        #endregion
        #region Properties


        /// <summary>
        /// The editor type is named by a string, so this assembly holds no compile-time reference
        /// to it; the designer loads it when the property is edited.
        /// </summary>
        [Editor("Clarion.Windows.Forms.Design.PictureStringUIEditor, DorbeVo.Clarion.Design, Version=4.0.0.12799, Culture=neutral, PublicKeyToken=2573b09448f41939", typeof(UITypeEditor))]
        public string Picture
        {
            get
            {
                return m_picture;
            }

            set
            {
                // The static String.Equals accepts null on either side and compares ordinally, so
                // switching between null and the empty string still counts as a change and raises
                // Changed.
                if (!String.Equals(m_picture, value))
                {
                    m_picture = value;
                    OnChanged();
                }
            }
        }

        #endregion
    }
    #endregion
    #region TotalsStyle
    /// <summary>
    /// Style for total rows: the inherited font and picture plus a ListTotalColors group whose
    /// changes are reported as changes of this style.
    /// </summary>
    public class ListTotalStyle : BaseListDataStyle
    {
        #region Member Variables

        /// <summary>
        /// Assigned only in the constructor, and Colors has no setter, so the one subscription made
        /// there covers the style's whole lifetime.
        /// </summary>
        ListTotalColors m_colors;

        #endregion
        #region Initialization

        public ListTotalStyle()
            : base()
        {
            m_colors = new ListTotalColors();
            // Forwards every change inside the colors group to this style's subscribers, so a
            // collection holding the style also hears about color edits.
            m_colors.Changed += new EventHandler(m_colors_Changed);
        }

        #endregion
        #region Properties

        /// <summary>
        /// Content visibility makes the designer write the individual properties of the existing
        /// colors object instead of assigning a new one, which fits the read-only property.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public ListTotalColors Colors
        {
            get
            {
                return m_colors;
            }
        }

        #endregion
        #region Overrides

        public override string ToString()
        {
            // The font's TypeConverter turns the font into its display text; the colors group is
            // formatted by its own ToString.
            TypeConverter fontConverter = TypeDescriptor.GetConverter(Font);
            return String.Format("Colors = '{0}', Font = {1}, Picture = {2}", Colors, fontConverter.ConvertToString(Font), Picture);
        }

        #endregion
        #region Event Handlers

        void m_colors_Changed(object sender, EventArgs e)
        {
            OnChanged();
        }

        #endregion
    }
    #endregion
    #region ListColumnStyle
    /// <summary>
    /// Style for data rows: adds a selected font and a ListColors group to the font and picture
    /// inherited from BaseListDataStyle.
    /// </summary>
    public class ListStyle : BaseListDataStyle
    {
        #region Member Variables

        Font m_selectedFont;
        ListColors m_colors;

        #endregion
        #region Initialization

        public ListStyle()
            : base()
        {
            m_colors = new ListColors();
            m_colors.Changed += new EventHandler(m_colors_Changed);
            // Starts equal to Font, which the base constructor has already set; after that the two
            // are independent, so changing Font later leaves SelectedFont as it was.
            m_selectedFont = Font;
        }

        #endregion
        #region Properties

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public ListColors Colors
        {
            get
            {
                return m_colors;
            }
        }

        /// <summary>
        /// Same change rule as Font: an assignment raises Changed only when the new value differs
        /// from the held one under !=.
        /// </summary>
        public Font SelectedFont
        {
            get
            {
                return m_selectedFont;
            }

            set
            {
                if (m_selectedFont != value)
                {
                    m_selectedFont = value;
                    OnChanged();
                }
            }
        }

        #endregion
        #region Overrides

        public override string ToString()
        {
            TypeConverter fontConverter = TypeDescriptor.GetConverter(Font);
            // One converter, obtained from Font, formats both fonts; this works because both
            // values are Font instances.
            return String.Format("Colors = '{0}', Font = {1}, Selected Font = {2}, Picture = {3}", Colors,
                fontConverter.ConvertToString(Font), fontConverter.ConvertToString(SelectedFont), Picture);
        }

        #endregion
        #region Event Handlers

        /// <summary>
        /// Relays color changes as a change of the whole style.
        /// </summary>
        void m_colors_Changed(object sender, EventArgs e)
        {
            OnChanged();
        }

        #endregion
    }
    #endregion
    #region ListColumnHeaderStyle

    /// <summary>
    /// Style for column headers: a font, a highlighted font and a ListColumnHeaderColors group,
    /// with no picture because it derives from BaseListStyle.
    /// </summary>
    public class ListColumnHeaderStyle : BaseListStyle
    {
        #region Member Variables

        Font m_highlightedFont;
        ListColumnHeaderColors m_headerColors;

        #endregion
        #region Initialization

        public ListColumnHeaderStyle()
        {
            // The implicit base constructor has already run, so Font holds the default font and
            // the highlighted font starts equal to it.
            m_highlightedFont = Font;
            m_headerColors = new ListColumnHeaderColors();
            // Subscribed once here; HeaderColors has no setter, so the group and its subscription
            // last as long as the style.
            m_headerColors.Changed += new EventHandler(m_headerColors_Changed);
        }

        #endregion
        #region Properties

        public Font HighlightedFont
        {
            get
            {
                return m_highlightedFont;
            }

            set
            {
                if (m_highlightedFont != value)
                {
                    m_highlightedFont = value;
                    OnChanged();
                }
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public ListColumnHeaderColors HeaderColors
        {
            get
            {
                return m_headerColors;
            }
        }

        #endregion
        #region Overrides

        public override string ToString()
        {
            TypeConverter fontConverter = TypeDescriptor.GetConverter(Font);
            // Formats the header colors group through its own ToString and both fonts through the
            // font converter.
            return String.Format("Header Colors = '{0}', Font = {1}, Highlighted Font = {2}",
                m_headerColors, fontConverter.ConvertToString(Font), fontConverter.ConvertToString(HighlightedFont));
        }

        #endregion
        #region Event Handlers

        void m_headerColors_Changed(object sender, EventArgs e)
        {
            OnChanged();
        }

        #endregion
    }

    #endregion
    #region ColumnStyleIndexConverter

    /// <summary>
    /// Base for integer properties that choose a style by its position in one of the owning List's
    /// style collections; subclasses only name the collection. To the normal Int32Converter
    /// behavior it adds the DefaultValues.NoStyle sentinel, shown as the text
    /// DefaultValues.NoneString.
    /// </summary>
    public abstract class BaseStyleIndexConverter : Int32Converter
    {
        /// <summary>
        /// Returns the collection whose positions are offered as choices; it is called only once an
        /// owning List has been found.
        /// </summary>
        protected abstract IList GetStyleList(List listControl);

        public override object ConvertFrom(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value)
        {
            string strVal = value as string;
            // A case-insensitive match with the none text, under the given culture, yields the
            // sentinel; all other input goes to Int32Converter.
            if (strVal != null && String.Compare(strVal, DefaultValues.NoneString, true, culture) == 0)
                return DefaultValues.NoStyle;
            else
                return base.ConvertFrom(context, culture, value);
        }

        public override object ConvertTo(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value, Type destinationType)
        {
            if (destinationType == null)
                throw new ArgumentNullException("destinationType");
            else if (destinationType == typeof(string) && value is int && ((int)value) == DefaultValues.NoStyle)
                return DefaultValues.NoneString;
            else
                return base.ConvertTo(context, culture, value, destinationType);
        }

        /// <summary>
        /// Turns on the dropdown of choices in the property grid.
        /// </summary>
        public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
        {
            return true;
        }

        public override bool GetStandardValuesExclusive(ITypeDescriptorContext context)
        {
            // Not exclusive, so an index typed by hand is accepted even when it is not in the
            // dropdown.
            return false;
        }

        public override TypeConverter.StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
        {
            object[] values;

            // The edited instance is either the List itself or a column that reaches its List
            // through OwnerListControl; any other instance leaves no owner.
            List ownerList = context.Instance as List;
            if (ownerList == null)
            {
                BaseListColumn ownerColumn = context.Instance as BaseListColumn;
                if (ownerColumn != null)
                    ownerList = ownerColumn.OwnerListControl;
            }

            if (ownerList == null)
                values = new object[0];
            else
            {
                IList styles = GetStyleList(ownerList);
                // One slot for each style plus a final one for the sentinel. Example: three styles
                // give the values 0, 1, 2 and then NoStyle.
                values = new object[styles.Count + 1];
                values[styles.Count] = DefaultValues.NoStyle;
                for (int i = 0; i < styles.Count; i++)
                {
                    values[i] = i;
                }
            }

            return new TypeConverter.StandardValuesCollection(values);
        }
    }

    /// <summary>
    /// Offers positions in the List's Styles collection.
    /// </summary>
    public class StyleIndexConverter : BaseStyleIndexConverter
    {
        protected override IList GetStyleList(List listControl)
        {
            return listControl.Styles;
        }
    }

    /// <summary>
    /// Offers positions in the List's HeaderStyles collection.
    /// </summary>
    public class HeaderStyleIndexConverter : BaseStyleIndexConverter
    {
        protected override IList GetStyleList(List listControl)
        {
            return listControl.HeaderStyles;
        }
    }

    /// <summary>
    /// Offers positions in the List's TotalStyles collection.
    /// </summary>
    public class TotalStyleIndexConverter : BaseStyleIndexConverter
    {
        protected override IList GetStyleList(List listControl)
        {
            return listControl.TotalStyles;
        }
    }

    #endregion
    #region StyleCollections

    #region ListStyleCollection

    /// <summary>
    /// Typed collection of row styles: it accepts only non-null ListStyle items and reports every
    /// insertion, removal, replacement and property change of its items through Changed.
    /// </summary>
    public class ListStyleCollection : CollectionBase
    {
        #region Member Variables

        /// <summary>
        /// Backing delegate for Changed; only the accessors below update it.
        /// </summary>
        StyleChangedEventHandler m_styleChanged;

        #endregion
        #region Initialization

        public ListStyleCollection()
        {
        }

        public ListStyleCollection(int capacity)
            : base(capacity)
        {
        }

        #endregion
        #region Methods

        public void Add(ListStyle newStyle)
        {
            if (newStyle == null)
                throw new ArgumentNullException("newStyle");

            // Goes through CollectionBase's list path, which calls OnValidate and then, after the
            // insert, OnInsertComplete, so the new style is attached and Added is raised with its
            // index.
            List.Add(newStyle);
        }

        public void AddRange(ListStyle[] newStyles)
        {
            if (newStyles == null)
                throw new ArgumentNullException("newStyles");

            // Adds the styles one at a time; a null element throws after the earlier elements are
            // already in the collection and have raised Added.
            foreach (ListStyle newStyle in newStyles)
            {
                Add(newStyle);
            }
        }

        public void Insert(int index, ListStyle newStyle)
        {
            if (newStyle == null)
                throw new ArgumentNullException("newStyle");

            // CollectionBase checks the index range; OnInsertComplete then attaches the inserted
            // style, and styles at or after the index move up by one.
            List.Insert(index, newStyle);
        }

        public void Remove(ListStyle style)
        {
            if (style == null)
                throw new ArgumentNullException("newStyle");

            // Removes the first matching entry; a style that is not in the collection is ignored
            // without an error.
            int index = List.IndexOf(style);
            if (index >= 0)
                List.RemoveAt(index);
        }

        #endregion
        #region Properties

        /// <summary>
        /// Read-only here; a replacement made through the IList indexer still runs OnSet and
        /// OnSetComplete.
        /// </summary>
        public ListStyle this[int index]
        {
            get
            {
                return List[index] as ListStyle;
            }
        }

        #endregion
        #region Events

        /// <summary>
        /// Add and remove rebuild the delegate and publish it with Interlocked.CompareExchange,
        /// retrying when another thread changed m_styleChanged in between, so concurrent
        /// subscriptions are not lost.
        /// </summary>
        internal event StyleChangedEventHandler Changed
        {
            add
            {
                StyleChangedEventHandler compareHandler;
                StyleChangedEventHandler prevHandler = m_styleChanged;
                do
                {
                    compareHandler = prevHandler;
                    StyleChangedEventHandler newHandler = (StyleChangedEventHandler)Delegate.Combine(compareHandler, value);
                    // CompareExchange returns the value it found; if that is not the value the new
                    // delegate was built from, the loop rebuilds from the newer value.
                    prevHandler = System.Threading.Interlocked.CompareExchange(ref m_styleChanged, newHandler, compareHandler);
                } while (prevHandler != compareHandler);
            }

            remove
            {
                StyleChangedEventHandler compareHandler;
                StyleChangedEventHandler prevHandler = m_styleChanged;
                do
                {
                    compareHandler = prevHandler;
                    StyleChangedEventHandler newHandler = (StyleChangedEventHandler)Delegate.Remove(compareHandler, value);
                    prevHandler = System.Threading.Interlocked.CompareExchange(ref m_styleChanged, newHandler, compareHandler);
                } while (prevHandler != compareHandler);
            }
        }

        #endregion
        #region Event Processing

        /// <summary>
        /// Runs before inserts and replacements; a null item is rejected here too, because null is
        /// not a ListStyle.
        /// </summary>
        protected override void OnValidate(object value)
        {
            if (!(value is ListStyle))
                throw new ArgumentException("value is not a ListStyle");
            base.OnValidate(value);
        }

        protected override void OnInsertComplete(int index, object value)
        {
            Attach(value, index);
        }

        /// <summary>
        /// Runs before the items are cleared, so each style still sits at the reported index when
        /// Removed is raised and its handler is detached; without it, cleared styles would keep
        /// calling style_Changed.
        /// </summary>
        protected override void OnClear()
        {
            for (int index = 0; index < InnerList.Count; index++)
            {
                Detach(InnerList[index], index);
            }
        }

        /// <summary>
        /// Runs before the removal, so Removed reports the index the style holds at that moment.
        /// </summary>
        protected override void OnRemove(int index, object value)
        {
            Detach(value, index);
        }

        /// <summary>
        /// A replacement first detaches the old style at the index; OnSetComplete then attaches the
        /// new one, giving Removed and then Added for the same index.
        /// </summary>
        protected override void OnSet(int index, object oldValue, object newValue)
        {
            Detach(oldValue, index);
        }

        protected override void OnSetComplete(int index, object oldValue, object newValue)
        {
            Attach(newValue, index);
        }

        /// <summary>
        /// Raises Changed with the collection as sender and the style's index and kind of change;
        /// nothing happens when there are no subscribers.
        /// </summary>
        protected virtual void OnChanged(int styleIndex, StyleChangedType styleChangedType)
        {
            if (m_styleChanged != null)
            {
                m_styleChanged(this, new StyleChangedEventArgs(styleIndex, styleChangedType));
            }
        }

        protected void Attach(object value, int index)
        {
            ListStyle listStyle = value as ListStyle;
            if (listStyle != null)
            {
                // Subscribes first and then announces, so a listener reacting to Added already
                // receives later changes of this style.
                listStyle.Changed += new EventHandler(style_Changed);
                OnChanged(index, StyleChangedType.Added);
            }
        }

        protected void Detach(object value, int index)
        {
            ListStyle listStyle = value as ListStyle;
            if (listStyle != null)
            {
                // Announces the removal while still subscribed; unsubscribing with a new delegate
                // works because delegates for the same method and target compare equal.
                OnChanged(index, StyleChangedType.Removed);
                listStyle.Changed -= new EventHandler(style_Changed);
            }
        }

        #endregion
        #region Event Handlers

        void style_Changed(object sender, EventArgs e)
        {
            // Looks up the sender's current position on each change, so the index stays right
            // after other styles were inserted or removed. A style held twice was attached twice,
            // so it reports two changes, both with its first index.
            int index = InnerList.IndexOf(sender);
            if (index >= 0)
                OnChanged(index, StyleChangedType.Changed);
        }

        #endregion
    }

    #endregion
    #region ColumnHeaderStyleCollection

    /// <summary>
    /// Behaves like ListStyleCollection but for column header styles: it accepts only non-null
    /// ListColumnHeaderStyle items and reports their additions, removals and changes by index.
    /// </summary>
    public class ListColumnHeaderStyleCollection : CollectionBase
    {
        #region Member Variables

        StyleChangedEventHandler m_headerStyleChanged;

        #endregion
        #region Initialization

        public ListColumnHeaderStyleCollection()
        {
        }

        public ListColumnHeaderStyleCollection(int capacity)
            : base(capacity)
        {
        }

        #endregion
        #region Methods

        public void Add(ListColumnHeaderStyle newStyle)
        {
            if (newStyle == null)
                throw new ArgumentNullException("newStyle");

            List.Add(newStyle);
        }

        public void AddRange(ListColumnHeaderStyle[] newStyles)
        {
            if (newStyles == null)
                throw new ArgumentNullException("newStyles");

            foreach (ListColumnHeaderStyle newStyle in newStyles)
            {
                Add(newStyle);
            }
        }

        public void Insert(int index, ListColumnHeaderStyle newStyle)
        {
            if (newStyle == null)
                throw new ArgumentNullException("newStyle");

            List.Insert(index, newStyle);
        }

        public void Remove(ListColumnHeaderStyle style)
        {
            if (style == null)
                throw new ArgumentNullException("newStyle");

            int index = List.IndexOf(style);
            if (index >= 0)
                List.RemoveAt(index);
        }

        #endregion
        #region Properties

        public ListColumnHeaderStyle this[int index]
        {
            get
            {
                return List[index] as ListColumnHeaderStyle;
            }
        }

        #endregion
        #region Events

        /// <summary>
        /// Uses the same retrying CompareExchange subscription as the other collections, over
        /// m_headerStyleChanged.
        /// </summary>
        internal event StyleChangedEventHandler Changed
        {
            add
            {
                StyleChangedEventHandler compareHandler;
                StyleChangedEventHandler prevHandler = m_headerStyleChanged;
                do
                {
                    compareHandler = prevHandler;
                    StyleChangedEventHandler newHandler = (StyleChangedEventHandler)Delegate.Combine(compareHandler, value);
                    prevHandler = System.Threading.Interlocked.CompareExchange(ref m_headerStyleChanged, newHandler, compareHandler);
                } while (prevHandler != compareHandler);
            }

            remove
            {
                StyleChangedEventHandler compareHandler;
                StyleChangedEventHandler prevHandler = m_headerStyleChanged;
                do
                {
                    compareHandler = prevHandler;
                    StyleChangedEventHandler newHandler = (StyleChangedEventHandler)Delegate.Remove(compareHandler, value);
                    prevHandler = System.Threading.Interlocked.CompareExchange(ref m_headerStyleChanged, newHandler, compareHandler);
                } while (prevHandler != compareHandler);
            }
        }

        #endregion
        #region Event Processing

        protected override void OnValidate(object value)
        {
            if (!(value is ListColumnHeaderStyle))
                throw new ArgumentException("value is not a ListColumnHeaderStyle");
            base.OnValidate(value);
        }

        protected override void OnInsertComplete(int index, object value)
        {
            Attach(value, index);
        }

        /// <summary>
        /// Detaches every header style before CollectionBase empties the list, raising Removed for
        /// each index from 0 upward.
        /// </summary>
        protected override void OnClear()
        {
            for (int index = 0; index < InnerList.Count; index++)
            {
                Detach(InnerList[index], index);
            }
        }

        protected override void OnRemove(int index, object value)
        {
            Detach(value, index);
        }

        protected override void OnSet(int index, object oldValue, object newValue)
        {
            Detach(oldValue, index);
        }

        protected override void OnSetComplete(int index, object oldValue, object newValue)
        {
            Attach(newValue, index);
        }

        protected virtual void OnChanged(int styleIndex, StyleChangedType styleChangedType)
        {
            if (m_headerStyleChanged != null)
            {
                m_headerStyleChanged(this, new StyleChangedEventArgs(styleIndex, styleChangedType));
            }
        }

        protected void Attach(object value, int index)
        {
            ListColumnHeaderStyle headerStyle = value as ListColumnHeaderStyle;
            if (headerStyle != null)
            {
                headerStyle.Changed += new EventHandler(style_Changed);
                OnChanged(index, StyleChangedType.Added);
            }
        }

        protected void Detach(object value, int index)
        {
            ListColumnHeaderStyle headerStyle = value as ListColumnHeaderStyle;
            if (headerStyle != null)
            {
                OnChanged(index, StyleChangedType.Removed);
                headerStyle.Changed -= new EventHandler(style_Changed);
            }
        }

        #endregion
        #region Event Handlers

        /// <summary>
        /// Finds the header style by its position; a sender that is not in the collection is
        /// ignored.
        /// </summary>
        void style_Changed(object sender, EventArgs e)
        {
            int index = InnerList.IndexOf(sender);
            if (index >= 0)
                OnChanged(index, StyleChangedType.Changed);
        }

        #endregion
    }

    #endregion
    #region TotalStyleCollection
    /// <summary>
    /// Behaves the same way again for total-row styles and holds only non-null ListTotalStyle
    /// items.
    /// </summary>
    public class ListTotalStyleCollection : CollectionBase
    {
        #region Member Variables

        StyleChangedEventHandler m_totalStyleChanged;

        #endregion
        #region Initialization

        public ListTotalStyleCollection()
        {
        }

        public ListTotalStyleCollection(int capacity)
            : base(capacity)
        {
        }

        #endregion
        #region Methods

        public void Add(ListTotalStyle newStyle)
        {
            if (newStyle == null)
                throw new ArgumentNullException("newStyle");

            List.Add(newStyle);
        }

        public void AddRange(ListTotalStyle[] newStyles)
        {
            if (newStyles == null)
                throw new ArgumentNullException("newStyles");

            foreach (ListTotalStyle newStyle in newStyles)
            {
                Add(newStyle);
            }
        }

        public void Insert(int index, ListTotalStyle newStyle)
        {
            if (newStyle == null)
                throw new ArgumentNullException("newStyle");

            List.Insert(index, newStyle);
        }

        public void Remove(ListTotalStyle style)
        {
            if (style == null)
                throw new ArgumentNullException("newStyle");

            int index = List.IndexOf(style);
            if (index >= 0)
                List.RemoveAt(index);
        }

        #endregion
        #region Properties

        public ListTotalStyle this[int index]
        {
            get
            {
                return List[index] as ListTotalStyle;
            }
        }

        #endregion
        #region Events

        internal event StyleChangedEventHandler Changed
        {
            add
            {
                StyleChangedEventHandler compareHandler;
                StyleChangedEventHandler prevHandler = m_totalStyleChanged;
                do
                {
                    compareHandler = prevHandler;
                    StyleChangedEventHandler newHandler = (StyleChangedEventHandler)Delegate.Combine(compareHandler, value);
                    prevHandler = System.Threading.Interlocked.CompareExchange(ref m_totalStyleChanged, newHandler, compareHandler);
                } while (prevHandler != compareHandler);
            }

            remove
            {
                StyleChangedEventHandler compareHandler;
                StyleChangedEventHandler prevHandler = m_totalStyleChanged;
                do
                {
                    compareHandler = prevHandler;
                    StyleChangedEventHandler newHandler = (StyleChangedEventHandler)Delegate.Remove(compareHandler, value);
                    prevHandler = System.Threading.Interlocked.CompareExchange(ref m_totalStyleChanged, newHandler, compareHandler);
                } while (prevHandler != compareHandler);
            }
        }

        #endregion
        #region Event Processing

        protected override void OnValidate(object value)
        {
            if (!(value is ListTotalStyle))
                throw new ArgumentException("value is not a ListTotalsStyle");
            base.OnValidate(value);
        }

        protected override void OnInsertComplete(int index, object value)
        {
            Attach(value, index);
        }

        protected override void OnClear()
        {
            for (int index = 0; index < InnerList.Count; index++)
            {
                Detach(InnerList[index], index);
            }
        }

        protected override void OnRemove(int index, object value)
        {
            Detach(value, index);
        }

        protected override void OnSet(int index, object oldValue, object newValue)
        {
            Detach(oldValue, index);
        }

        /// <summary>
        /// Attaches the new total style after the replacement, so it raises Added at the replaced
        /// index.
        /// </summary>
        protected override void OnSetComplete(int index, object oldValue, object newValue)
        {
            Attach(newValue, index);
        }

        protected virtual void OnChanged(int styleIndex, StyleChangedType styleChangedType)
        {
            if (m_totalStyleChanged != null)
            {
                m_totalStyleChanged(this, new StyleChangedEventArgs(styleIndex, styleChangedType));
            }
        }

        protected void Attach(object value, int index)
        {
            ListTotalStyle totalStyle = value as ListTotalStyle;
            if (totalStyle != null)
            {
                totalStyle.Changed += new EventHandler(style_Changed);
                OnChanged(index, StyleChangedType.Added);
            }
        }

        protected void Detach(object value, int index)
        {
            ListTotalStyle totalStyle = value as ListTotalStyle;
            if (totalStyle != null)
            {
                OnChanged(index, StyleChangedType.Removed);
                totalStyle.Changed -= new EventHandler(style_Changed);
            }
        }

        #endregion
        #region Event Handlers

        /// <summary>
        /// Raises Changed for the total style's current index whenever one of its properties or
        /// colors changes.
        /// </summary>
        void style_Changed(object sender, EventArgs e)
        {
            int index = InnerList.IndexOf(sender);
            if (index >= 0)
                OnChanged(index, StyleChangedType.Changed);
        }

        #endregion
    }
    #endregion

    #endregion
    #region Type Converters

    /// <summary>
    /// Designer converter for the colors groups: they expand in the property grid and are
    /// serialized as a call to the parameterless constructor of the value's actual type.
    /// </summary>
    public class ListColorsTypeConverter : ExpandableObjectConverter
    {
        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
        {
            // Reporting InstanceDescriptor support lets design-time code generation ask for a
            // construction expression.
            return destinationType == typeof(InstanceDescriptor) || base.CanConvertTo(context, destinationType);
        }

        public override object ConvertTo(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value, Type destinationType)
        {
            if (destinationType == null)
                throw new ArgumentNullException("destinationType");

            if (destinationType == typeof(InstanceDescriptor) && value is BaseListColors)
            {
                // Uses the runtime type, so each colors subclass is recreated as itself rather
                // than as BaseListColors.
                ConstructorInfo ci = value.GetType().GetConstructor(Type.EmptyTypes);
                // The empty argument list and isComplete set to false tell the serializer to
                // construct the object and then still write its individual property values.
                return new InstanceDescriptor(ci, new object[] { }, false);
            }
            else
                return base.ConvertTo(context, culture, value, destinationType);
        }
    }
    #endregion
}
