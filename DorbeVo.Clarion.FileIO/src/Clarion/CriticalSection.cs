/*
 * Wraps Monitor locking on the instance itself, so callers bracket code with enter and leave. Each
 * enter needs a matching leave on the same thread.
 */
using System;
using System.Threading;

namespace Clarion
{
    public class CriticalSection
    {
        public void enter()
        {
            Monitor.Enter(this);
        }

        public void leave()
        {
            try
            {
                Monitor.Exit(this);
            }
            catch (System.Exception oEx)
            {
                throw (oEx);
            }
        }
    }
}
