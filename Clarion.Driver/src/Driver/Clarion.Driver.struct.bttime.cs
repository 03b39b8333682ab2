/*
 * Four sbyte fields, from hun at offset 0 to hour at offset 3, with no padding.
 */
namespace Clarion.Driver
{
    public partial struct bttime
    {
        public sbyte hun;
        public sbyte sec;
        public sbyte min;
        public sbyte hour;
    }
}
