/*
 * Pairs a CConnection pointer with a host string, a port and an int nThreads.
 */
namespace Clarion.Driver
{
    public unsafe partial struct I_CONN
    {
        public CConnection* pDrv;
        public sbyte* szHost;
        public short nPort;
        public int nThreads;
    }
}
