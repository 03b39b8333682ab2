/*
 * Wraps a DLLExportCollection from the separately loaded DLLExport assembly, reached only through
 * reflection. Setup looks up that type's parameterless constructor and its AddProcedure(string,
 * string, string) and caches both in static fields. Each instance builds one underlying collection
 * and forwards AddProcedure calls to it, and Collection passes that object on to
 * DllExporter.Process.
 */
using System;
using System.Reflection;

namespace ClarionCompiler.DllExport
{
	class DllExportCollection
	{
		private Object realCollection;
		static ConstructorInfo dllExportConstructor;
		static MethodInfo realAddProcedure;

		/// <summary>
		/// Any failure, such as a missing assembly, type or member, is swallowed and leaves the
		/// cached members null. The getters below then call Setup again on each later read.
		/// </summary>
		static void Setup()
		{
			try
			{
				Assembly asbly = DllExportAssembly.Assembly;
				Type dllExportCollection = asbly.GetType("DorbeVo.DLLExport.DLLExportCollection");

				dllExportConstructor = dllExportCollection.GetConstructor(Type.EmptyTypes);
				realAddProcedure = dllExportCollection.GetMethod("AddProcedure", new Type[] { typeof(string), typeof(string), typeof(string) });
			}
			catch (Exception)
			{
			}
		}

		static ConstructorInfo Constructor
		{
			get
			{
				if (dllExportConstructor == null)
				{
					Setup();
				}
				return dllExportConstructor;
			}
		}

		static MethodInfo AddProcedureInfo
		{
			get
			{
				if (realAddProcedure == null)
				{
					Setup();
				}
				return realAddProcedure;
			}
		}

		internal DllExportCollection()
		{
			try
			{
				// If the constructor could not be found, calling Invoke on null throws; that
				// exception is caught and realCollection stays null.
				realCollection = Constructor.Invoke(null);
			}
			catch (Exception)
			{
			}
		}

		internal void AddProcedure(string typeFullName, string methodName, string exportName)
		{
			if (AddProcedureInfo != null)
			{
				AddProcedureInfo.Invoke(realCollection, new object[] { typeFullName, methodName, exportName });
			}
		}

		internal Object Collection
		{
			get { return realCollection; }
		}
	}
}
