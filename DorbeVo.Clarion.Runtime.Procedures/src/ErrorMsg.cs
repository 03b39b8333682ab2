/*
 * Lists message identifiers for layout and attribute errors; members take implicit values from 0
 * in declaration order, so inserting or reordering one shifts every later value.
 */
namespace Clarion
{
  using System.CodeDom.Compiler;
  using System.Web.UI;
  using System.Web.UI.WebControls;

public enum ErrorMsg {
  MSG_ATMust,

  MSG_UseMust,
  MSG_SingleAlign,
  MSG_NameMustConst,
  MSG_FOOTERAlready,
  MSG_HEADERAlready,

  MSG_ImageNotFound,
  MSG_ImageMustConst,
  MSG_AttrNotHere,
  MSG_OnlyRADIO,
  MSG_AttrCantUsed,

  MSG_IllUsingAttr,
  MSG_AttrAlreadySpec,
  MSG_AttrMust,
  MSG_OnlyMENUBAR,
  MSG_OnlyMenuInMenubar,

  MSG_OnlyMenu,
  MSG_OnlyTab,
  MSG_OnlyOneTOOLBAR,
  MSG_RADIOMustInOPTION,
};
}
