// Stands in for the start and end of the native ASL layer (the C++/CLI half of Clarion.ASL that loads the
// native applets with the environment options): the managed build has no applets to load, so
// nothing can fail to load and there is nothing to unload.
using System;

namespace Clarion.ASL
{
    public partial class Commands
    {
        /// <summary>Starts the layer for the IDE type; 0 when it runs. Load failures would go to cb.</summary>
        public static int InitASL(IASLInit cb, IWinOptions options, IDEType type)
        {
            return 0;
        }

        public static void FinishASL(IASLInit cb)
        {
        }
    }
}
