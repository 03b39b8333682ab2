/*
 * Shows a lookup column. The raw value bound to the cell is searched for in DataSource by the
 * ValueMember property and replaced with that item's DisplayMember property; text painting is
 * inherited. The CurrencyManager and both property descriptors are resolved lazily from the owner
 * list's BindingContext and then cached. Changing DataSource clears all three caches, while
 * changing a member name clears only its own descriptor. If a member cannot be resolved or no item
 * matches, the raw value is shown as it is.
 */
namespace Clarion.Windows.Forms
{
    using System.Collections;
    using System.ComponentModel;
    using System.Windows.Forms;
    using System;
    using System.Drawing.Design;

    public class ComboBoxListColumn : BaseTextListColumn
    {
        #region Public properties

        /// <summary>
        /// GetPropertyValue reads this as an IListSource or an IList. Assigning a different object,
        /// compared by reference, drops the cached manager and descriptors, which were resolved
        /// against the old source.
        /// </summary>
        [Category("Data"),
        Description(DescriptionAttribute.DescriptionValue.ComboListColumn_DataSourceDescr),
        DefaultValue(null),
        AttributeProvider(typeof(IListSource))]
        public object DataSource
        {
            get { return m_dataSource; }
            set 
            {
                if( m_dataSource != value )
                {
                    m_dataSource = value;
                    m_currencyManager = null;
                    m_displayProperty = null;
                    m_valueProperty = null;
                }
            }
        }

        /// <summary>
        /// Names the item property whose value is displayed. Clearing the cached descriptor forces
        /// it to be found again on the next lookup.
        /// </summary>
        [Category("Data"),
        Description(DescriptionAttribute.DescriptionValue.ComboListColumn_DisplayedMemberDescr),
        DefaultValue(""),
        Editor("Clarion.Windows.Forms.Design.DataMemberFieldEditor, DorbeVo.Clarion.Design, Version=4.0.0.12799, Culture=neutral, PublicKeyToken=2573b09448f41939", typeof(UITypeEditor)),
        TypeConverter( "Clarion.Windows.Forms.Design.DataMemberFieldConverter, DorbeVo.Clarion.Design, Version=4.0.0.12799, Culture=neutral, PublicKeyToken=2573b09448f41939" ) ]
        public string DisplayMember
        {
            get { return m_displayMember; }
            set 
            {
                if( m_displayMember != value )
                {
                    m_displayMember = value;
                    m_displayProperty = null;
                }
            }
        }

        /// <summary>
        /// Names the item property compared with the cell's raw value. Clearing the cached
        /// descriptor forces a fresh lookup.
        /// </summary>
        [Category("Data"),
        Description(DescriptionAttribute.DescriptionValue.ComboListColumn_ValueMemberDescr),
        DefaultValue(""),
        Editor("Clarion.Windows.Forms.Design.DataMemberFieldEditor, DorbeVo.Clarion.Design, Version=4.0.0.12799, Culture=neutral, PublicKeyToken=2573b09448f41939", typeof(UITypeEditor)),
        TypeConverter( "Clarion.Windows.Forms.Design.DataMemberFieldConverter, DorbeVo.Clarion.Design, Version=4.0.0.12799, Culture=neutral, PublicKeyToken=2573b09448f41939" ) ]
        public string ValueMember
        {
            get { return m_valueMember; }
            set
            {
                if( m_valueMember != value )
                {
                    m_valueMember = value;
                    m_valueProperty = null;
                }
            }
        }

        /// <summary>
        /// Created once in Initialize and exposed without a setter; the designer serializes its
        /// contents rather than the list object.
        /// </summary>
        [Category("Data"),
        Browsable(false),
        Description(DescriptionAttribute.DescriptionValue.ItemListBox_ItemsDescr),
        Editor("System.Windows.Forms.Design.StringCollectionEditor, System.Design, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a", typeof(UITypeEditor)),
        DesignerSerializationVisibility( DesignerSerializationVisibility.Content ) ]
        public ArrayList Items 
        {
            get { return m_items; }
        }

        #endregion

        #region Constructors

        public ComboBoxListColumn()
        {
            Initialize();
        }

        public ComboBoxListColumn( List ownerList )
            : base( ownerList )
        {
            Initialize();
        }

        #endregion
        
        #region Internal Methods

        /// <summary>
        /// A null raw value is returned without lookup. For example, with ValueMember "Id" and
        /// DisplayMember "Name", a cell value 3 and an item {Id = 3, Name = "Red"} give "Red".
        /// </summary>
        internal protected override object GetPropertyValue( object dataObject )
        {
            object objValue = base.GetPropertyValue(dataObject);
            if( objValue != null )
            {   // lookup in DataSource
                PropertyDescriptor valueProperty = GetValueProperty();
                PropertyDescriptor displayProperty = GetDisplayProperty();

                if( valueProperty != null && displayProperty != null )
                {
                    object listItem = null;
                    IListSource listSource = DataSource as IListSource;
                    // An IListSource supplies its list through GetList. Otherwise DataSource is
                    // used as an IList, which is null when it is neither, and then no search
                    // happens.
                    IList list = listSource == null ? DataSource as IList : listSource.GetList();

                    IBindingList bindingList = list as IBindingList;
                    // A searchable IBindingList is searched with Find on the value descriptor;
                    // Find returns a negative index when nothing matches.
                    if( bindingList != null && bindingList.SupportsSearching )
                    {
                        int listItemPos = bindingList.Find(valueProperty, objValue);
                        if( listItemPos >= 0 )
                        {
                            listItem = bindingList[listItemPos];
                        }
                    }
                    else if( list != null )
                    {
                        // Otherwise a linear scan keeps the first match. Equals is called on the
                        // cell value, so types must match: a boxed int 3 does not equal a long 3.
                        foreach( object candidate in list )
                        {
                            object candidateValue = valueProperty.GetValue(candidate);
                            if( objValue.Equals(candidateValue) )
                            {
                                listItem = candidate;
                                break;
                            }
                        }
                    }

                    // Without a match, the raw value falls through and is returned unchanged.
                    if( listItem != null )
                    {
                        objValue = displayProperty.GetValue(listItem);
                    }
                }
            }

            return objValue;
        }
        #endregion
        
        #region Private Methods
        
        #region Utilities

        /// <summary>
        /// Empty member names keep GetValueProperty and GetDisplayProperty returning null until
        /// names are set, which disables the lookup.
        /// </summary>
        private void Initialize()
        {
            m_dataSource = null;
            m_displayMember = "";
            m_valueMember = "";
            m_items = new ArrayList();
            m_currencyManager = null;
            m_valueProperty = null;
            m_displayProperty = null;
        }

        /// <summary>
        /// Returns null until the column has an owner list with a BindingContext, and caches the
        /// first manager obtained. A source for which the BindingContext returns a PropertyManager
        /// instead of a CurrencyManager yields null through the cast.
        /// </summary>
        private CurrencyManager GetCurrencyManager()
        {
            if( m_currencyManager == null && DataSource != null && OwnerListControl != null && OwnerListControl.BindingContext != null )
            {
                m_currencyManager = OwnerListControl.BindingContext[DataSource] as CurrencyManager;
            }

            return m_currencyManager;
        }

        private PropertyDescriptor GetValueProperty()
        {
            if( m_valueProperty == null && !string.IsNullOrEmpty(m_valueMember) )
            {
                CurrencyManager currencyManager = GetCurrencyManager();
                if( currencyManager != null )
                {
                    PropertyDescriptorCollection props = currencyManager.GetItemProperties();
                    // Find ignores case here. A name that matches no property leaves the cache
                    // null, so the search is repeated on every call.
                    m_valueProperty = props.Find(m_valueMember, true);
                }
            }
            return m_valueProperty;
        }

        /// <summary>
        /// Follows the same resolution and caching rules as GetValueProperty, applied to
        /// DisplayMember.
        /// </summary>
        private PropertyDescriptor GetDisplayProperty()
        {
            if( m_displayProperty == null && !string.IsNullOrEmpty(m_displayMember) )
            {
                CurrencyManager currencyManager =  GetCurrencyManager();
                if( currencyManager != null )
                {
                    PropertyDescriptorCollection props = currencyManager.GetItemProperties();
                    m_displayProperty = props.Find(m_displayMember, true);
                }
            }
            return m_displayProperty;
        }
        #endregion
        

        #endregion
        
        #region Private data members

        private object m_dataSource;
        private string m_displayMember;
        private string m_valueMember;
        private ArrayList m_items;
        private CurrencyManager m_currencyManager;
        private PropertyDescriptor m_valueProperty;
        private PropertyDescriptor m_displayProperty;

        #endregion
    }
}
