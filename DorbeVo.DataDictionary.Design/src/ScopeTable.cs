using System;
using System.ComponentModel;

namespace DorbeVo.DataDictionary.Design
{
    /// <summary>
    /// Finds the table a column or key property belongs to, the way the key and column editors
    /// do: the table named by the sibling property its ScopeAttribute gives, or else the primary
    /// table of the current view.
    /// </summary>
    internal static class ScopeTable
    {
        internal static ITable Find(ITypeDescriptorContext context, IServiceProvider provider)
        {
            if (context == null || provider == null)
                return null;
            try {
                IDataDictionaryProvider ddprov = (IDataDictionaryProvider)provider.GetService(typeof(IDataDictionaryProvider));
                ScopeAttribute scopeAttribute = null;
                if (context.PropertyDescriptor != null)
                    scopeAttribute = (ScopeAttribute)context.PropertyDescriptor.Attributes[typeof(ScopeAttribute)];
                if (scopeAttribute != null && ddprov != null) {
                    PropertyDescriptor property = TypeDescriptor.GetProperties(context.Instance).Find(scopeAttribute.Scope, true);
                    Object temp = property.GetValue(context.Instance);
                    String tableName = temp is INamedEntity ? ((INamedEntity)temp).Name : temp.ToString();
                    return ddprov.DataDictionary.Table(tableName);
                }
                IViewProvider viewprov = (IViewProvider)provider.GetService(typeof(IViewProvider));
                if (viewprov != null && !viewprov.IsToDo && viewprov.View != null)
                    return viewprov.View.PrimaryTable;
            } catch {
            }
            return null;
        }
    }
}
