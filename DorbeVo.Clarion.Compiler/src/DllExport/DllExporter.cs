/*
 * Calls the external DLLExporter's Process step on a DllExportCollection through reflection,
 * because the exporter lives in the separately loaded DLLExport assembly. RealProcess finds the
 * method by name and parameter count on first use and caches it in a static field. Process then
 * invokes it statically with four arguments: the collection's underlying object, the DLL file
 * name, null, and the debug flag. Errors from loading that assembly come back as a single
 * CompilerError, and every other exception is rethrown.
 */
using System;
using System.Reflection;

namespace ClarionCompiler.DllExport
{
	class DllExporter
	{
		static MethodInfo realProcessMethod;

		static MethodInfo RealProcess
		{
			get
			{
				if (realProcessMethod == null)
				{
					Assembly asbly = DllExportAssembly.Assembly;
					Type dllExporter = asbly.GetType("DorbeVo.DLLExport.DLLExporter");
					MethodInfo[] methods = dllExporter.GetMethods();
					foreach (MethodInfo m in methods)
					{
						// Matching on name and parameter count avoids spelling out the parameter
						// types. GetMethods lists only public members, and the first public
						// Process method with four parameters is used.
						if (m.Name == "Process" && m.GetParameters().Length == 4)
						{
							realProcessMethod = m;
							break;
						}
					}
				}
				return realProcessMethod;
			}
		}

		internal static System.CodeDom.Compiler.CompilerErrorCollection Process(DllExportCollection procedureList,
                                                                       String dllFileName,
                                                                       bool recompileAsDebug)
		{
			System.CodeDom.Compiler.CompilerErrorCollection errors;
			try
			{
				// The third argument is always passed as null. The collection's wrapped object is
				// passed, not the wrapper, because the external method only knows its own type.
				errors = (System.CodeDom.Compiler.CompilerErrorCollection)RealProcess.Invoke(null, new object[] { procedureList.Collection, dllFileName, null, recompileAsDebug });
			}
			catch (Exception e)
			{
				System.CodeDom.Compiler.CompilerErrorCollection errors2 = new System.CodeDom.Compiler.CompilerErrorCollection();
				string fileName = null;
				// A file-not-found or file-load error raised while the assembly is being loaded in
				// RealProcess reaches this point directly. An exception thrown inside the external
				// Process arrives wrapped in a TargetInvocationException, carries no file name
				// here, and is rethrown.
				if (e is System.IO.FileNotFoundException)
				{
					fileName = ((System.IO.FileNotFoundException)e).FileName;
				}
				else if (e is System.IO.FileLoadException)
				{
					fileName = ((System.IO.FileLoadException)e).FileName;
				}
				if (fileName == null)
				{
					// A bare throw rethrows the original exception with its stack trace intact.
					throw;
				}
				errors2.Add(new System.CodeDom.Compiler.CompilerError(fileName, 0, 0, null, e.Message));

				errors = errors2;
			}
			return errors;
		}
	}
}
