/*
 * Lays out eight ushort fields, 16 bytes, in the order of the Windows SYSTEMTIME structure, with
 * wDayOfWeek between wMonth and wDay.
 */
namespace Clarion.Driver
{
    public partial struct SYSTEMTIME
    {
        public ushort wYear;
        public ushort wMonth;
        public ushort wDayOfWeek;
        public ushort wDay;
        public ushort wHour;
        public ushort wMinute;
        public ushort wSecond;
        public ushort wMilliseconds;
    };
}
