/*
 * Names three selection actions, valued 0, 1 and 2.
 */
namespace Life
{
#region CLASS DECLARATION ::SELECTEDMODE: GlobalMain
  internal enum SelectedMode
  {
    Cut,
    Copy,
    Clear
  }
#endregion
}
