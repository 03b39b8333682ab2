/*
 * Holds assembly-qualified type names as string constants for designer, UI editor, type converter
 * and CodeDom serializer types. Each public name is a full type name joined to one of two private
 * assembly display names, so those types can be referred to by string without a compile-time
 * reference to their assemblies. Because every member is const, the joining happens at compile
 * time and callers receive a literal string.
 */
namespace ClaRTLProcs
{
  //================================
  internal static class TypeNames
  {
    //--------------------------------
    private const string SystemDesignAssemblyName = @"System.Design, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a";
    /// <summary>
    /// Every name built on this constant carries its version and key token, so a lookup by one of
    /// these names resolves only against a design assembly with that exact identity.
    /// </summary>
    private const string DesignAssemblyName = @"DorbeVo.Clarion.Design, Version=4.0.0.12799, Culture=neutral, PublicKeyToken=2573b09448f41939";

    //--------------------------------
    public const string PictureStringUIEditor = @"Clarion.Windows.Forms.Design.PictureStringUIEditor, " + DesignAssemblyName;
    public const string ListDesigner = @"Clarion.Windows.Forms.Design.ListDesigner, " + DesignAssemblyName;
    public const string ListEditor = @"Clarion.Windows.Forms.Design.ListEditor, " + DesignAssemblyName;
    public const string ListColumnsEditor = @"Clarion.Windows.Forms.Design.ListColumnsEditor, " + DesignAssemblyName;
    public const string EntryDesigner = @"Clarion.Windows.Forms.Design.EntryDesigner, " + DesignAssemblyName;
    public const string DataMemberListEditor = @"Clarion.Windows.Forms.Design.DataMemberListEditor, " + DesignAssemblyName;
    public const string DataMemberFieldEditor = @"Clarion.Windows.Forms.Design.DataMemberFieldEditor, " + DesignAssemblyName;
    public const string DataMemberFieldConverter = @"Clarion.Windows.Forms.Design.DataMemberFieldConverter, " + DesignAssemblyName;
    public const string ListColumnDataPropertyNameEditor = @"Clarion.Windows.Forms.Design.ListColumnDataPropertyNameEditor, " + DesignAssemblyName;
    public const string StringCollectionEditor = @"System.Windows.Forms.Design.StringCollectionEditor, " + SystemDesignAssemblyName;
    public const string ClarionDataSourceDesigner = @"DorbeVo.ClarionNet.Web.Design.ClarionDataSourceDesigner, " + DesignAssemblyName;

    public const string CodeDomSerializer = @"System.ComponentModel.Design.Serialization.CodeDomSerializer, " + SystemDesignAssemblyName;
    public const string ListColumnCollectionCodeDomSerializer = @"Clarion.Windows.Forms.Design.ListColumnCollectionCodeDomSerializer, " + DesignAssemblyName;
  }
}
