/*
 * Carries a single unsigned 32-bit field named hRemoteKey.
 */
namespace Clarion.Driver
{
    public unsafe partial struct IPDRV_KCB_FIELDS
    {
        public uint hRemoteKey;
    }
}
