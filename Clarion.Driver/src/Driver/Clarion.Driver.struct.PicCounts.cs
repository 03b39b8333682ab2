/*
 * Holds twelve int and three sbyte fields. With default sequential alignment, the eight leading
 * ints fill offsets 0 to 31, the sbytes sit at 32 to 34, one pad byte follows, and inspos starts
 * at 36, giving 52 bytes in all.
 */
namespace Clarion.Driver
{
    public partial struct PicCounts
    {
        public int iplc;
        public int dplc;
        public int decpos;
        public int decchar;
        public int moc;
        public int yrc;
        public int timec;
        public int comc;
        public sbyte exp;
        public sbyte expos;
        public sbyte blank;
        public int inspos;
        public int ovrpos;
        public int lastpos;
        public int slots;
    }
}
