/*
 * Numbers the parameter kinds as int constants from 1 to 31, consecutive and each used once.
 */
namespace Clarion.Driver
{
    public unsafe partial struct PARAM
    {
        /// <summary>
        /// Const members are static, so they are read as PARAM.FILE without any instance. No
        /// constant is 0, so a zeroed value matches none of these names.
        /// </summary>
        public const int FILE = 1;
        public const int RECORD = 2;
        public const int KEY = 3;
        public const int PACKET_NUM = 4;
        public const int TOTAL = 5;
        public const int FILEOPEN = 6;
        public const int ERRORCODE = 7;
        public const int KEYINFO = 8;
        public const int PROPFILENAME = 9;
        public const int DRVSTRING = 10;
        public const int DATA_DLL = 11;
        public const int MEMO = 12;
        public const int MODE = 13;
        public const int CONNECT_NUM = 14;
        public const int NUMBER = 15;
        public const int NUMBER2 = 16;
        public const int STRING = 17;
        public const int STRING2 = 18;
        public const int DESCRIPTION = 19;
        public const int VIEW = 20;
        public const int K_NUM = 21;
        public const int NEST = 22;
        public const int FILTER = 23;
        public const int ORDER = 24;
        public const int CLA_FCBBLK = 25;
        public const int DRV_FCB = 26;
        public const int RESEND = 27;
        public const int NOMEMO = 28;
        public const int FIELD = 29;
        public const int POSITION_NEXT = 30;
        /// <summary>
        /// A new kind should take 32, the next free number. Reusing a value that is already taken
        /// would make two kinds indistinguishable.
        /// </summary>
        public const int POSITION_PREV = 31;
    }
} 
