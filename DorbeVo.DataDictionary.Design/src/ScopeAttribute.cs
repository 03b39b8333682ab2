/*
 * Attribute holding one scope string, which is set at construction and read through Scope.
 */
using System;

namespace DorbeVo.DataDictionary.Design
{
  public class ScopeAttribute : Attribute
  {
    private string scope = "";

    public string Scope
    {
      get { return scope; }
    }

    public ScopeAttribute(string scope)
    {
      this.scope = scope;
    }
  }
}
