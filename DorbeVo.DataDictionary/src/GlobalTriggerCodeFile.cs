/*
 * Registers a thread start handler and a thread finish handler with the Clarion runtime the first
 * time the class is used; both handler bodies are empty.
 */
namespace DorbeVo.DataDictionary
{
    using ICSharpCode.Core;
    using Clarion;
    using Clarion.RefWraps;
    using System;

    [GlobalClass]
    public class GlobalTriggerCodeFile
    {
        static GlobalTriggerCodeFile()
        {
            Clarion.RTL.CThreadSupport.AddOnStartHandler(__OnStartThread);
            Clarion.RTL.CThreadSupport.AddOnFinishHandler(__OnFinishThread);
        }

        private static void __OnStartThread(object sender, EventArgs args)
        {
        }

        private static void __OnFinishThread(object sender, EventArgs args)
        {
        }

        /// <summary>
        /// The body is empty, but calling it guarantees that the static constructor has run, and
        /// the static constructor is what registers the handlers.
        /// </summary>
        public static void __InitThreadSupport()
        {
        }
    }
}
