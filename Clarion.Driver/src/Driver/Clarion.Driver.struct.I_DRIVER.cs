/*
 * Wraps a single CConnection pointer; ICThreadGateKeeper holds arrays of these.
 */
namespace Clarion.Driver
{
    public unsafe partial struct I_DRIVER
    {
        public CConnection* pDrv;
    }
}
