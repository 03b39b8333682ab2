/*
 * Reference-counts start-up and shutdown of the Clarion ASL environment shared by the build tasks.
 * Only the first Initialize registers redirection and string resources and runs InitASL with a
 * callback that logs load errors. When Finish brings the count to zero, it shuts ASL down with
 * that same callback and unloads PRJ data, so each Initialize needs one matching Finish.
 */
using System;
using System.Reflection;

using ICSharpCode.Core;

using Microsoft.Build.Utilities;

using Clarion.Core;
using Clarion.Core.Redirection;
using Clarion.ASL;
using Clarion.Base;
using Clarion.PRJ;



namespace DorbeVo.CW.Build.Tasks {
	internal static class Globals {
		private static bool inited = false;
		/// <summary>
		/// Initialize calls not yet matched by Finish; two Initialize calls and one Finish leave 1,
		/// so ASL stays loaded.
		/// </summary>
		private static int started = 0;

		internal class Callback : IASLInit {

			private TaskLoggingHelper log;

			internal Callback (TaskLoggingHelper l) {
				this.log = l;
			}

			#region IASLInit Members
			/// <summary>
			/// Logs the failure through the first caller's logger and returns false.
			/// </summary>
			public virtual bool Error (string applet, string cause) {
				string errMsg = ResourceService.GetString ("Clarion.Init.NoLoad");
				log.LogError (errMsg, applet, cause);
				return false;
			}

			public virtual bool Error (string applet, AppletLoadError code) {
				string errMsg;
				switch (code) {
					case AppletLoadError.NoEntryPoint:
						errMsg = "Clarion.Init.NoEntryPoint";
						break;

					default:
						errMsg = String.Empty;
						break;
				}
				return Error (applet, ResourceService.GetString (errMsg));
			}
			#endregion
		}

		private static Callback cb;

		internal static void Initialize (TaskLoggingHelper Log, string configDir) {
			Commands.AttachToClarion ();
			if (started++ == 0) {
				RedirectionFile.Initialize (configDir);
				ResourceService.RegisterStrings(
				  "DorbeVo.CW.Build.Tasks.Resources.stringResources",
				  Assembly.GetExecutingAssembly ()
				);

				ResourceService.RegisterStrings (
					"DorbeVo.CW.Build.Tasks.Resources.Init.String",
					Assembly.GetExecutingAssembly ()
				);

				ResourceService.RegisterStrings (
					"DorbeVo.CW.Build.Tasks.Resources.CreateDir.String",
					Assembly.GetExecutingAssembly ()
				);

				cb = new Callback (Log);

				// Zero from InitASL means success.
				inited = Commands.InitASL (cb, new WinOptions (), IDEType.CW) == 0;
			}
		}

		internal static bool Initialized {
			get {
				return inited;
			}
		}

		internal static void Finish () {
			if (started > 0) {
				if ((--started) == 0) {
					Commands.FinishASL (cb);
					PRJFile.PrjUnloaded ();
				}
			}
		}
	}
}
