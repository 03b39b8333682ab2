using System;
using System.Threading;

namespace Clarion
{
    /// <summary>
    /// Useful class to store a local variables associated with a single thread
    /// for its lifetime.
    /// </summary>
    public class ThreadMem<T>
    {
        /// <summary>
        /// Each instance owns a separate unnamed slot, so two ThreadMem objects never share values
        /// on the same thread.
        /// </summary>
        private LocalDataStoreSlot slot;

        /// <summary>
        /// Constructor for ThreadMem.
        /// </summary>
        public ThreadMem()
        {
            this.slot = Thread.AllocateDataSlot();
        }
        /// <summary>
        /// Returns the value associated with this thread. The value is created
        /// if it doesn't exist yet (when this method is called for the first
        /// time from a thread).
        /// </summary>
        public T Value
        {
            get
            {
                // An unset slot reads as null, and so does a stored null; both are handled the
                // same way below.
                object data = Thread.GetData(this.slot);
                if (data == null)
                {
                    // For a value type the default is boxed and stored, so later reads on this
                    // thread skip this branch. For a reference type the default is null, so the
                    // slot stays empty and each read repeats this step.
                    data = default(T);
                    Thread.SetData(this.slot, data);
                }
                return (T)data;
            }
            set
            {
                // Only the calling thread's slot is written; other threads keep their own values.
                Thread.SetData(this.slot, value);
            }
        }
    }
}
