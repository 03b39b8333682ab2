/*
 * Defines result codes as int constants. SUCCESS is 0, and the ERROR_ codes run from 1 to 32 with
 * no gaps or repeats, each number following declaration order.
 */
namespace Clarion.Driver
{
    public partial struct RC
    {
        /// <summary>
        /// Zero is the one value not named as an error, so comparing a result with SUCCESS tells
        /// success apart from every listed failure. Const members are static and are read as
        /// RC.SUCCESS without any instance.
        /// </summary>
        public const int SUCCESS = 0;
        public const int ERROR_ACCESS_DENIED = 1;
        public const int ERROR_OBJECT_NOT_FOUND = 2;
        public const int ERROR_NOT_SUPPORTED = 3;
        public const int ERROR_NOT_IMPLEMENTED = 4;
        public const int ERROR_UKNOWN_COMMAND = 5;
        public const int ERROR_DUPLICATE_OBJECT = 6;
        public const int ERROR_INVALID_PACKET = 7;
        public const int ERROR_INTERNAL = 8;
        public const int ERROR_INVALID_DATA_DLL = 9;
        public const int ERROR_EMPTY_PARAMETER = 10;
        public const int ERROR_TIMEOUT_OPERATION = 11;
        public const int ERROR_TABLE_OPERATION = 12;
        public const int ERROR_ADMIN_RIGHTS = 13;
        public const int ERROR_READ_ONLY_OBJECT = 14;
        public const int ERROR_BUILD_IN_PROGRESS = 15;
        public const int ERROR_INVALID_REQUEST = 16;
        public const int ERROR_ACTIVE_ADMIN = 17;
        public const int ERROR_INVALID_PASSWORD = 18;
        public const int ERROR_DELETE_SYSTEM_OBJ = 19;
        public const int ERROR_DELETE_LOCKED_OBJ = 20;
        public const int ERROR_INVALID_USER_NAME = 21;
        public const int ERROR_NOT_ALPHA_NUMERIC = 22;
        public const int ERROR_INVALID_OBJECT = 23;
        public const int ERROR_CLEAR_ADMIN_FLAG = 24;
        public const int ERROR_TOO_MANY_SESSIONS = 25;
        public const int ERROR_DISABLE_NEW_SESSIONS = 26;
        public const int ERROR_INVALID_TABLE = 27;
        public const int ERROR_INVALID_PERMISSION = 28;
        public const int ERROR_HANDSHAKE_FAILED = 29;
        public const int ERROR_BAD_CONNECTION = 30;
        public const int ERROR_INVALID_VIEW = 31;
        /// <summary>
        /// A new code should take 33, the next free value, so that every number keeps a single
        /// name.
        /// </summary>
        public const int ERROR_TABLE_NOT_FOUND = 32;
    }
}
