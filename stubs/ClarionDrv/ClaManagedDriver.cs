// Stands in for the native driver library (ClarionDrv.dll) that is not in the tree: a managed
// file driver compiled into DorbeVo.Clarion.FileIO.
namespace Clarion.Driver
{
    public partial class ClaManagedDriver : CDriver
    {
        static readonly ClaManagedDriver m_oInstance = new ClaManagedDriver();

        public static ClaManagedDriver Instance
        {
            get { return m_oInstance; }
        }
    }
}
