/*
 * Loads DorbeVo.DLLExport.dll from the entry assembly's folder on first read and caches it in a
 * static field, so every later read returns the same loaded assembly.
 */
using System;
using System.IO;
using System.Reflection;

namespace ClarionCompiler.DllExport
{
	internal class DllExportAssembly
	{
		static Assembly assembly;
		internal static Assembly Assembly
		{
			get
			{
				if (assembly == null)
				{
					String dllLocation = null;
					try
					{
						dllLocation = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(Assembly.GetEntryAssembly().Location), "DorbeVo.DLLExport.dll");
					}
					catch
					{
						// GetEntryAssembly returns null when the process was started by unmanaged
						// code, and then reading Location throws; in that case LoadFrom is given
						// the bare file name, which it resolves against the current directory.
						dllLocation = "DorbeVo.DLLExport.dll";
					}

					assembly = Assembly.LoadFrom(dllLocation);
				}

				if (assembly == null)
				{
					throw new FileNotFoundException("The assembly was not found. Searched in: " + Assembly.GetExecutingAssembly().Location, "DorbeVo.DLLExport.dll");
				}

				return assembly;
			}
		}
	}
}
