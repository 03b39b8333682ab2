/*
 * Design-time support for the List control: a ControlDesigner that refreshes the List's property
 * descriptors whenever the designer reports a component change, plus a smart-tag action list. The
 * action list exposes DataSource and four bool flags as proxy properties whose setters run inside
 * designer transactions with change notifications. Its methods open the column editor dialog or
 * the editor registered for a style property. Style editors run against a private object that
 * serves at once as type descriptor context, service provider and editor service, and forwards
 * other service requests to the component's site.
 */
namespace Clarion.Windows.Forms.Design {
	using System;
	using System.ComponentModel;
	using System.ComponentModel.Design;
	using System.ComponentModel.Design.Serialization;
	using System.Collections;
	using System.Collections.Generic;
	using System.Windows.Forms;
	using System.Windows.Forms.Design;
	using System.Drawing.Design;

	/// <summary>
	/// Represents the List control ControlDesigner.	
	/// </summary>	
	public class ListDesigner : ControlDesigner {
		
		/// <summary>
		/// Action lists collection.
		/// </summary>
		private DesignerActionListCollection m_actionLists;

		/// <summary>
		/// Initializes a new instance of the ListDesigner class.
		/// </summary>
		/// <exclude/>
		public ListDesigner() : base() {
			m_actionLists = null;
		}

		/// <summary>
		/// Initializes designer with component.
		/// </summary>
		/// <exclude/>
		public override void Initialize(IComponent component) {
			base.Initialize(component);
			// Dispose removes this handler; without that, the change service would keep calling
			// into the disposed designer.
			IComponentChangeService changeService = GetService(typeof(IComponentChangeService)) as IComponentChangeService;
			if (changeService != null) {
				changeService.ComponentChanged += new ComponentChangedEventHandler(changeService_ComponentChanged);
			}
		}

		/// <summary>
		/// Designer action items collection.
		/// </summary>
		public override DesignerActionListCollection ActionLists {
			get {
				// The collection is built once per designer and then reused for every request.
				if (m_actionLists == null) {
					m_actionLists = new DesignerActionListCollection();	
					m_actionLists.Add(new ListControlDesignerActionList(this.Component));				
				}
				return m_actionLists;
			}
		}
		
		/// <summary>
		/// Disposes the object.
		/// </summary>
		protected override void Dispose(bool disposing) {
			IComponentChangeService changeService = GetService(typeof(IComponentChangeService)) as IComponentChangeService;
			if (changeService != null) {
				// A new delegate over the same method and instance compares equal, so this removes
				// the handler added in Initialize.
				changeService.ComponentChanged -= new ComponentChangedEventHandler(changeService_ComponentChanged);
			}			
			base.Dispose(disposing);
		}

		private Attribute[] GetNewAttributes(AttributeCollection attrs, Attribute[] addAttrs) {
			// Concatenates existing attributes with added ones: 3 existing and 2 added give 5
			// slots, with the existing ones at 0 to 2 and the added ones at 3 and 4.
			Attribute[] attributeArray = new Attribute[attrs.Count + addAttrs.Length];
			attrs.CopyTo(attributeArray, 0);
			addAttrs.CopyTo(attributeArray, attrs.Count);
			return attributeArray;
		}

		protected override void PreFilterProperties(IDictionary properties) {
			List list = Component as List;
			base.PreFilterProperties(properties);
		}

		protected override void PostFilterProperties(IDictionary properties) {
			List list = Component as List;
			base.PostFilterProperties(properties);			
		}

		private void changeService_ComponentChanged(object sender, ComponentChangedEventArgs e) {
			// Any component change in the designer, not just one on this List, discards the List's
			// cached property descriptors so they are rebuilt on next use.
			TypeDescriptor.Refresh(Component);
		}
		
		/// <summary>
		/// Represents the DesignerActionList for the List Control.
		/// </summary>
		public class ListControlDesignerActionList : DesignerActionList {
		
			/// <summary>
			/// Initializes an instance of the ListControlDesignerActionList class.
			/// </summary>
			public ListControlDesignerActionList(IComponent component) : base(component) {
			}
			
			/// <summary>
			/// Gets the sorted action items of the DesignerActionList.
			/// </summary>
			public override DesignerActionItemCollection GetSortedActionItems() {
				// Create a new DesignerActionItemCollection
				// and fill it with the available properties of the Component
				DesignerActionItemCollection items = new DesignerActionItemCollection();

				// DesignerActionPropertyItem binds by name to a public property of this action
				// list, so each name here must match one of the proxy properties below; the
				// category string groups items in the panel.
				items.Add(new DesignerActionPropertyItem(
							"DataSource",
							"Choose Data Source", 
							"Data", 
							"Choose datasource")
				);

				//
				// Columns
				//
				items.Add(new DesignerActionMethodItem(this, 
					"EditListControl", 
					"Edit columns...", 
					"Columns", 
					"Edit columns", 
					true));
				
				//
				// Properties
				//
				items.Add(new DesignerActionPropertyItem(
							"AllowAddRows",
							"Allow Add Rows", 
							"Properties", 
							"Allow to add new rows")
				);
				items.Add(new DesignerActionPropertyItem(
							"AllowEditRows",
							"Allow Edit Rows", 
							"Properties", 
							"Allow to edit rows")
				);
				items.Add(new DesignerActionPropertyItem(
							"AllowDeleteRows",
							"Allow Delete Rows", 
							"Properties", 
							"Allow to delete rows")
				);
				items.Add(new DesignerActionPropertyItem(
							"AllowDragColumns",
							"Allow Drag Columns", 
							"Properties", 
							"Allow to drag columns")
				);

				// Method items call the named public methods of this list, and the final true also
				// offers each one as a designer verb.
				items.Add(new DesignerActionMethodItem(this, 
					"EditHeaderStyles", 
					"Edit header styles...", 
					"Styles", 
					"Edit header styles", 
					true));
				items.Add(new DesignerActionMethodItem(this, 
					"EditStyles", 
					"Edit styles...", 
					"Styles", 
					"Edit data row styles", 
					true));
				items.Add(new DesignerActionMethodItem(this, 
					"EditTotalStyles", 
					"Edit total styles...", 
					"Styles", 
					"Edit column total styles", 
					true));

				return items;

			}


			/// <summary>
			/// Runs the List editor. 
			/// </summary>
			public void EditListControl() {
				// The dialog is shown only through the designer's IUIService, so nothing opens
				// without it; the using block disposes the form once it closes.
				IUIService uiSrv = GetService(typeof(IUIService)) as IUIService;
				
				if (uiSrv != null) {
					using (Form dlg = new ListComponentEditor(ListControl)) {
						uiSrv.ShowDialog(dlg);
					}
				}
			}
			
			/// <summary>
			/// Header styles.
			/// </summary>
			public void EditHeaderStyles() {
				EditProperty("HeaderStyles");
			}

			/// <summary>
			/// Normal styles.
			/// </summary>
			public void EditStyles() {
				EditProperty("Styles");
			}

			/// <summary>
			/// Total styles.
			/// </summary>
			public void EditTotalStyles() {
				EditProperty("TotalStyles");
			}


			/// <summary>
			/// Allow to add new rows.
			/// </summary>
			public bool AllowAddRows {
				get {
					// Read through the component's PropertyDescriptor and written by
					// SetBoolPropValue, so each change goes through a designer transaction.
					return GetBoolPropValue("AllowAddRows");
				}
				set {
					SetBoolPropValue("AllowAddRows", value);
				}
			}

			/// <summary>
			/// Allow to edit rows.
			/// </summary>
			public bool AllowEditRows {
				get {
					return GetBoolPropValue("AllowEditRows");
				}
				set {
					SetBoolPropValue("AllowEditRows", value);
				}
			}

			/// <summary>
			/// Allow to delete rows.
			/// </summary>
			public bool AllowDeleteRows {
				get {
					return GetBoolPropValue("AllowDeleteRows");
				}
				set {
					SetBoolPropValue("AllowDeleteRows", value);
				}
			}

			/// <summary>
			/// Allow to drag columns.
			/// </summary>
			public bool AllowDragColumns {
				get {
					return GetBoolPropValue("AllowDragColumns");
				}
				set {
					SetBoolPropValue("AllowDragColumns", value);
				}
			}


			/// <summary>
			/// Data source.
			/// </summary>
			[System.ComponentModel.AttributeProvider(typeof(System.ComponentModel.IListSource))]
			public object DataSource {
				// AttributeProvider makes the designer take this property's attributes, such as
				// its editor, from IListSource instead of object.
				get {
					return ListControl.DataSource;
				}
				set {			
					IDesignerHost host = GetService(typeof(IDesignerHost)) as IDesignerHost;
					PropertyDescriptor dsProperty = TypeDescriptor.GetProperties(Component)["DataSource"];
					IComponentChangeService changeService = GetService(typeof(IComponentChangeService)) as IComponentChangeService;
					// The assignment is bracketed by changing and changed notifications inside a
					// named transaction, such as "<list1> DataSource changed". Commit followed by
					// nulling the variable keeps the finally block from cancelling; any exception
					// leaves the variable set, so the transaction is cancelled.
					DesignerTransaction transaction = host.CreateTransaction(string.Format("<{0}> DataSource changed", ListControl.Name));
					try {
						changeService.OnComponentChanging(Component, dsProperty);
						ListControl.DataSource = value;
						// Old and new values are passed as null, so listeners learn which property
						// changed but not its values.
						changeService.OnComponentChanged(Component, dsProperty, null, null);
						transaction.Commit();
						transaction = null;
					} finally {
						if (transaction != null)
							transaction.Cancel();
					}
				}
			}

			/// <summary>
			/// Gets the List Control associated with this action list.
			/// </summary>
			protected List ListControl {
				get {
					return Component as List;
				}
			}
		
			private void EditProperty(string propertyName) {
				// The property must exist and its type must have a registered UITypeEditor,
				// because both lookups are used directly.
				PropertyDescriptor prop = TypeDescriptor.GetProperties(Component)[propertyName];
				UITypeEditor editor = TypeDescriptor.GetEditor(prop.PropertyType, typeof(UITypeEditor)) as UITypeEditor;
				
				TypeDescriptorContext context = new TypeDescriptorContext(Component.Site, prop, Component);
				// The context serves as both context and service provider, so the editor's request
				// for IWindowsFormsEditorService reaches the local ShowDialog. The value EditValue
				// returns is not assigned back; only changes the editor makes to the existing
				// value object remain.
				editor.EditValue(context, context, prop.GetValue(Component));
			}

			private bool GetBoolPropValue(string propertyName) {
				PropertyDescriptor prop = TypeDescriptor.GetProperties(Component)[propertyName];
				// The unboxing cast requires the property to hold a bool; any other type throws.
				return (bool)prop.GetValue(Component);
			}

			private void SetBoolPropValue(string propertyName, bool newValue) {
				IDesignerHost host = GetService(typeof(IDesignerHost)) as IDesignerHost;
				PropertyDescriptor prop = TypeDescriptor.GetProperties(Component)[propertyName];
				IComponentChangeService changeService = GetService(typeof(IComponentChangeService)) as IComponentChangeService;
				// Same transaction pattern as the DataSource setter, but the value is written
				// through the PropertyDescriptor, and the description reads, for example, "<list1>
				// AllowAddRows changed".
				DesignerTransaction transaction = host.CreateTransaction(string.Format("<{0}> {1} changed", ListControl.Name, propertyName));
				try {
					changeService.OnComponentChanging(Component, prop);
					prop.SetValue(Component, newValue);
					changeService.OnComponentChanged(Component, prop, null, null);
					transaction.Commit();
					transaction = null;
				} finally {
					if (transaction != null)
						transaction.Cancel();
				}

			}


			/// <summary>
			/// Takes the place of the property grid when a style editor runs from the action list,
			/// bound to one property of one component.
			/// </summary>
			private sealed class TypeDescriptorContext : ITypeDescriptorContext, IServiceProvider, IWindowsFormsEditorService {
        
				private object m_instance;
 				private PropertyDescriptor m_propDesc;
 				private IServiceProvider m_serviceProvider;
 
 				public TypeDescriptorContext(IServiceProvider serviceProvider, PropertyDescriptor propDesc, object instance) {
 					m_serviceProvider = serviceProvider;
 					m_propDesc = propDesc;
 					m_instance = instance;
 				}
 
 				public object GetService(Type serviceType) {
 					// Answering IWindowsFormsEditorService with itself lets modal editors open
 					// through ShowDialog below; all other services come from the component's site.
 					if (serviceType == typeof(IWindowsFormsEditorService)) {
 						return this;
 					} else {
 						return m_serviceProvider.GetService(serviceType);
 					}
 				}
 
 				public void OnComponentChanged() {
 					if (ComponentChangeService != null) {
 						ComponentChangeService.OnComponentChanged(m_instance, m_propDesc, null, null);
 					}
 				}
 
 				public bool OnComponentChanging() {
 					if (ComponentChangeService != null) {
 						try {
 							ComponentChangeService.OnComponentChanging(m_instance, m_propDesc);
 						}
 						catch (CheckoutException ex) {
 							// CheckoutException.Canceled is a shared instance, so reference
 							// equality identifies a cancelled checkout, which becomes a false
 							// return; other checkout failures propagate.
 							if (ex == CheckoutException.Canceled) {
 								return false;
 							} else {
 								throw ex;
 							}
 						}
 					}
 					return true;
 				}

 				public IContainer Container {
 					get {
 						return m_serviceProvider.GetService(typeof(IContainer)) as IContainer;
 					}
 				}
 
 				public object Instance {
 					get {
 						return m_instance;
 					}
 				}
 
 				public PropertyDescriptor PropertyDescriptor {
 					get {
 						return m_propDesc;
 					}
 				}
 
 
 				/// <summary>
 				/// Drop-down requests do nothing here, so an editor that depends on a drop-down
 				/// shows no UI through this context.
 				/// </summary>
 				public void CloseDropDown() {
 				}
 
 				public void DropDownControl(Control control) {
 				}
 
 				public DialogResult ShowDialog(Form dialog) {
 					// Without an IUIService the dialog is not shown and Cancel is reported.
 					DialogResult result = DialogResult.Cancel;
 					IUIService svc = m_serviceProvider.GetService(typeof(IUIService)) as IUIService;
 					if (svc != null) {
 						result = svc.ShowDialog(dialog);
 					}
 					return result;
 				}

				private IComponentChangeService ComponentChangeService {
					get {
						// Looked up on every access and may be null, which the change methods
						// above check before use.
						return m_serviceProvider.GetService(typeof(IComponentChangeService)) as IComponentChangeService;
					}
				}
			}
		}
		
	}

}
