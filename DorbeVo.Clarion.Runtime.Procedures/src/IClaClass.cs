/*
 * Declares the copy contract for generated Clarion classes, plus delegate shapes for procedures
 * started on a thread. Each delegate takes zero to three parameters, and each parameter is either
 * a CGroup or a ClaString marked with the STRING parameter type.
 */
namespace Clarion
{
  using System.CodeDom.Compiler;
  using System.Web.UI;
  using System.Web.UI.WebControls;

  public interface IClaClass
  {
    /// <summary>
    /// Implementers copy state from obj into this instance. CWhatSupport checks for this interface,
    /// both by type test and by its full name, to decide whether a type's fields are read through
    /// the generated field-name tables.
    /// </summary>
    void __CLA_CopyFrom(object obj);
  }

  /// <summary>
  /// The delegate names encode their parameter lists: the digit gives the count, and Gr and Str
  /// give the order of CGroup and ClaString parameters, so ThreadProc2GrStr takes a CGroup and then
  /// a ClaString. A name with only a digit takes that many ClaString parameters.
  /// </summary>
  public delegate void ThreadProc0();
  public delegate void ThreadProc1([Clarion.ParamType(Clarion.EParamType.STRING)] Clarion.ClaString param1);
  public delegate void ThreadProc2([Clarion.ParamType(Clarion.EParamType.STRING)] Clarion.ClaString param1, [Clarion.ParamType(Clarion.EParamType.STRING)] Clarion.ClaString param2);
  public delegate void ThreadProc3([Clarion.ParamType(Clarion.EParamType.STRING)] Clarion.ClaString param1, [Clarion.ParamType(Clarion.EParamType.STRING)] Clarion.ClaString param2, [Clarion.ParamType(Clarion.EParamType.STRING)] Clarion.ClaString param3);
  public delegate void ThreadProc1Gr(Clarion.CGroup param1);
  public delegate void ThreadProc2GrGr(Clarion.CGroup param1, Clarion.CGroup param2);
  public delegate void ThreadProc3GrGrGr(Clarion.CGroup param1, Clarion.CGroup param2, Clarion.CGroup param3);
  public delegate void ThreadProc2GrStr(Clarion.CGroup param1, [Clarion.ParamType(Clarion.EParamType.STRING)] Clarion.ClaString param2);
  public delegate void ThreadProc2StrGr([Clarion.ParamType(Clarion.EParamType.STRING)] Clarion.ClaString param1, Clarion.CGroup param2);
  public delegate void ThreadProc3GrGrStr(Clarion.CGroup param1, Clarion.CGroup param2, [Clarion.ParamType(Clarion.EParamType.STRING)] Clarion.ClaString param3);
  public delegate void ThreadProc3GrStrGr(Clarion.CGroup param1, [Clarion.ParamType(Clarion.EParamType.STRING)] Clarion.ClaString param2, Clarion.CGroup param3);
  public delegate void ThreadProc3GrStrStr(Clarion.CGroup param1, [Clarion.ParamType(Clarion.EParamType.STRING)] Clarion.ClaString param2, [Clarion.ParamType(Clarion.EParamType.STRING)] Clarion.ClaString param3);
  public delegate void ThreadProc3StrGrGr([Clarion.ParamType(Clarion.EParamType.STRING)] Clarion.ClaString param1, Clarion.CGroup param2, Clarion.CGroup param3);
  public delegate void ThreadProc3StrGrStr([Clarion.ParamType(Clarion.EParamType.STRING)] Clarion.ClaString param1, Clarion.CGroup param2, [Clarion.ParamType(Clarion.EParamType.STRING)] Clarion.ClaString param3);
}
