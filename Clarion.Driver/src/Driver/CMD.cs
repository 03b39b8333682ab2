/*
 * Holds four negative integer command codes as constants, not instance data.
 */
namespace Clarion.Driver;

public struct CMD
{
    public const int INIT_REMOTE_FILE = -100;
    public const int INIT_REMOTE_VIEW = -101;
    public const int CLOSE_THREAD = -102;
    public const int RECONNECT = -103;
};
