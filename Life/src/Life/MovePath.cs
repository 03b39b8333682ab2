/*
 * Names four directions, valued 0 to 3 in declaration order.
 */
namespace Life
{
#region  CLASS DECLARATION ::MOVEPATH: GlobalMain
  internal enum MovePath {
    Top,
    Left,
    Right,
    Bottom,
  }
#endregion
}
