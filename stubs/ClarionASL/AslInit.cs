// Stands in for the start and end of the native ASL layer (the C++/CLI half of 003 that loads the
// native applets with the environment options): the managed build has no applets to load, so
// nothing can fail to load; starts and ends are counted.
using System;

namespace Clarion.ASL
{
    public partial class Commands
    {
        private static int aslStarted;

        /// <summary>Starts the layer for the IDE type; 0 when it runs. Load failures would go to cb.</summary>
        public static int InitASL(IASLInit cb, IWinOptions options, IDEType type)
        {
            aslStarted++;
            return 0;
        }

        public static void FinishASL(IASLInit cb)
        {
            if (aslStarted > 0)
                aslStarted--;
        }
    }
}
