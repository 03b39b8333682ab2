/*
 * Two byte fields, c then phold, two bytes in total.
 */
namespace Clarion.Driver
{
    public partial struct PicPlaces
    {
        public byte c;
        public byte phold;
    }
} 
