/*
 * The int da_year sits at 0, then da_day at 4 and da_mon at 5; alignment pads the struct to 8
 * bytes.
 */
namespace Clarion.Driver
{
    public partial struct date
    {
        public int da_year;
        public byte da_day;
        public byte da_mon;
    }
}
