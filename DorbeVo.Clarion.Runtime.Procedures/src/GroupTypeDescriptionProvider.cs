/*
 * Supplies component-model property lists for CGroup types and instances. The provider creates a
 * new descriptor for each request. That descriptor builds the list from the type through
 * CDataBindingSupport.GenPropertyList and, when an instance is known, hands the list to that
 * instance's Subscribe before returning it.
 */
namespace Clarion
{
  //--------------------------------
  public class CGroupTypeDescriptor : System.ComponentModel.CustomTypeDescriptor
  {
    private CGroup m_inst;
    private System.Type m_tp;

    public CGroupTypeDescriptor(
                System.Type grpTp,
                CGroup inst)
    {
      m_tp = grpTp;
      m_inst = inst;

      // With no type given, the instance's runtime type is used instead.
      if ((m_tp == null) && (m_inst != null)) {
        m_tp = m_inst.GetType();
      }
    }

    private System.ComponentModel.PropertyDescriptorCollection GetTypeProperties(System.Type tp)
    {
      return Clarion.RTL.CDataBindingSupport.GenPropertyList(tp);
    }

    private System.ComponentModel.PropertyDescriptorCollection Subscribe(System.ComponentModel.PropertyDescriptorCollection props)
    {
      if (m_inst != null) {
        m_inst.Subscribe(props);
      }
      return props;
    }

    /// <summary>
    /// The attribute filter is ignored, and the list is rebuilt and subscribed again on every call.
    /// </summary>
    public override System.ComponentModel.PropertyDescriptorCollection GetProperties(System.Attribute[] attributes)
    {
      return Subscribe(GetTypeProperties(m_tp));
    }

    public override System.ComponentModel.PropertyDescriptorCollection GetProperties()
    {
      return GetProperties(null);
    }
  }

  //--------------------------------
  public class CGroupTypeDescriptionProvider : System.ComponentModel.TypeDescriptionProvider
  {
    public override System.ComponentModel.ICustomTypeDescriptor GetTypeDescriptor(System.Type objectType, object instance)
    {
      return new CGroupTypeDescriptor(objectType, (CGroup)instance);
    }
  }

}
