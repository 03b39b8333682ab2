namespace Clarion
{
    public partial class RTLSupport
    {
        /// <summary>
        /// The enum type generated code casts a number to when the target is declared only as
        /// System.Enum: the number keeps its value, boxed as an enum.
        /// </summary>
        public enum ClaFictituousEnum
        {
        }
    }
}
