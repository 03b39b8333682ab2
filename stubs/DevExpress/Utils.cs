// Stand-in for the report library's design-time helpers (DevExpress.Utils.Design): the attribute
// that names where an enum's display texts live and the enum converter of the property grid.
using System;
using System.ComponentModel;

namespace DevExpress.Utils.Design
{
    [AttributeUsage(AttributeTargets.All)]
    public class ResourceFinderAttribute : Attribute
    {
        public ResourceFinderAttribute(Type resourceFinder, string resourceFileName)
        {
            ResourceFinder = resourceFinder;
            ResourceFileName = resourceFileName;
        }

        public Type ResourceFinder { get; private set; }
        public string ResourceFileName { get; private set; }
    }

    public class EnumTypeConverter : EnumConverter
    {
        public EnumTypeConverter(Type type)
            : base(type)
        {
        }
    }
}

namespace DevExpress.XtraReports
{
    /// <summary>Anchor type of the report library's resources.</summary>
    public class ResFinder
    {
    }
}
