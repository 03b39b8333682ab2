/*
 * Entry point that builds one Windows service instance and hands it to the service control
 * manager.
 */
using System.ServiceProcess;

namespace SelleRel_Servicio
{
    internal static class Program
    {
        static void Main()
        {
            ServiceBase[] ServicesToRun;
            ServicesToRun = new ServiceBase[]
            {
                new Servicio_SelleRelPedirTA()
            };
            // Blocks until the service stops, with start and stop requests dispatched to it
            // meanwhile.
            ServiceBase.Run(ServicesToRun);
        }
    }
}
