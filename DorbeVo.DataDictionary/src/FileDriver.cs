/*
 * Wraps installed ASL file drivers behind IFileDriver so the dictionary editor can ask what a
 * driver supports. Instance looks a driver up by name in a static cache. On a miss it asks
 * FileDriverRegistry and then caches and returns a wrapper. When the registry returns nothing, it
 * hands back a NullFileDriver that reports no capabilities. Null drivers are cached separately by
 * name, so the missing-driver warning is built at most once per name. Most members forward to the
 * wrapped driver.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using Clarion;
using Clarion.ASL;
using DorbeVo.DataDictionary.Design;

namespace DorbeVo.DataDictionary
{
	public class FileDriver : IFileDriver
	{
		/// <summary>
		/// Keyed by the name the caller passes in, not by the driver's own Name, using the default
		/// case-sensitive string comparer.
		/// </summary>
		static private Dictionary<string,FileDriver> drivers = new Dictionary<string, FileDriver>();

		/// <summary>
		/// Get a FileDriver instance based on it's unique name
		/// </summary>
		/// <param name="driverName">unique driver name</param>
		public static FileDriver Instance(string driverName, bool quiet)
		{
			FileDriver df;
			if( !drivers.TryGetValue(driverName, out df))
			{
				IASLFileDriver asl = FileDriverRegistry.GetFileDriver(driverName);
				if (asl == null)
				{
					// The fallback is not added to drivers, so each later call for this name asks
					// the registry again before returning the cached null driver.
					return NullFileDriver.NullInstance(driverName, quiet);
				}
				df = new FileDriver(asl);
				drivers.Add(driverName, df);
			}
			return df;
		}

		/// <summary>
		/// Private constructor for factory method
		/// </summary>
		private FileDriver(IASLFileDriver baseDriver)
		{
			this.baseDriver = baseDriver;
		}

		// inheritable no-operation constructor for NullFileDriver.
		protected FileDriver() {}

		/// <summary>
		/// This stays null in NullFileDriver instances, which is why Dispose tests it before
		/// disposing.
		/// </summary>
		private IASLFileDriver baseDriver;
		private bool disposed;

		#region IFileDriver Members

		public virtual IASLFileDriver Base
		{
			get { return baseDriver; }
		}

		public virtual string Name
		{
			get { return baseDriver.Name; }
		}

		public virtual string DLLName
		{
			get { return baseDriver.DLLName; }
		}
		
		public virtual string LIBName
		{
			get { return baseDriver.LibName; }
		}
		
		public virtual string Description
		{
			get { return baseDriver.Description; }
		}

		public virtual bool IsSQLDriver
		{
			get { return baseDriver.IsSQLDriver; }
		}
		
		public virtual bool CanHaveOwnerAttribute
		{
			get { return baseDriver.Supports(FileAttribute.OWNER); }
		}
		
		public virtual bool CanHaveEncryptAttribute
		{
			get { return baseDriver.Supports(FileAttribute.ENCRYPT); }
		}

		public virtual bool CanHaveReclaimAttribute
		{
			get { return baseDriver.Supports(FileAttribute.RECLAIM); }
		}

		public virtual bool CanHaveOEMAttribute
		{
			get { return baseDriver.Supports(FileAttribute.OEM); }
		}

		public virtual bool CanHaveLocaleAttribute
		{
			get { return baseDriver.Supports(FileAttribute.LOCALE); }
		}

		public virtual short Keys
		{
			get { return baseDriver.MaxKeys; }
		}
		
		public virtual bool KeysCanBeUnique
		{
			get { return baseDriver.Supports(KeyType.Key,KeyAttribute.UNIQUE); }
		}
		
		public virtual bool KeysCanExcludeNulls
		{
			get { return baseDriver.Supports(KeyType.Key,KeyAttribute.EXCLUDENULLS); }
		}

		public virtual bool CanHaveMemos
		{
			// A MaxMemos of 0 means the driver takes no memos.
			get { return baseDriver.MaxMemos > 0; }
		}
		
		public virtual bool MemosCanBeBinary
		{
			get { return baseDriver.SupportsBinaryMemos; }
		}
		
		#endregion

		/// <summary>
		/// Called to release any unused resources.  This must be called
		/// before completely releasing the driver itself.
		/// </summary>
		public virtual void Dispose()
		{
			// The disposed flag makes repeated calls do nothing after the first, so the base
			// driver is disposed once.
			if (!disposed)
			{
				if (baseDriver != null)
					baseDriver.Dispose();
				disposed = true;
			}
		}
		
		public override string ToString()
		{
			return baseDriver.ToString();
		}

		public string ExtensionName
		{
			get { return baseDriver.ExtensionName; }
		}

		public string Extensions
		{
			get { return baseDriver.Extensions; }
		}
	}

	/// <summary>
	/// Provides specific answers about the installed driver.
	/// </summary>
	class NullFileDriver : FileDriver
	{
		static private Dictionary<string, NullFileDriver> drivers = new Dictionary<string, NullFileDriver>();

		internal static NullFileDriver NullInstance(string driverName, bool quiet)
		{
			NullFileDriver df;
			if( !drivers.TryGetValue(driverName, out df))
			{
				// Construction happens once per name, so the warning below can appear at most once
				// for that name.
				df = new NullFileDriver(driverName, quiet);
				drivers.Add(driverName, df);
			}
			return df;
		}
		
		private string driverName;
		
		private NullFileDriver(string driverName, bool quiet)
		{
			this.driverName = driverName;
			// If the first request for a name is quiet, no warning is ever shown for it, because
			// later requests reuse the cached instance.
			if (!quiet)
				MessageBox.Show("The file driver " + driverName + " is not installed.  Editing this dictionary without first installing the file driver is not advised", "Data Dictionary Editor");
		}

		#region IFileDriver Members

		public override IASLFileDriver Base
		{
			// Returns the ASL library's own null driver, so callers of Base still receive a driver
			// object.
			get { return Clarion.ASL.NullFileDriver.NullDriver; }
		}

		public override string Name
		{
			get { return driverName; }
		}

		public override string Description
		{
			get { return "This driver is not installed!"; }
		}
		
		public override bool IsSQLDriver
		{
			get { return false; }
		}
		
		public override bool CanHaveOwnerAttribute
		{
			get { return false; }
		}

		public override bool CanHaveEncryptAttribute
		{
			get { return false; }
		}
		
		public override bool CanHaveReclaimAttribute
		{
			get { return false; }
		}

		public override bool CanHaveOEMAttribute
		{
			get { return false; }
		}

		public override bool CanHaveLocaleAttribute
		{
			get { return false; }
		}

		public override short Keys
		{
			get { return 0; }
		}
		
		public override bool KeysCanBeUnique
		{
			get { return false; }
		}
		
		public override bool KeysCanExcludeNulls
		{
			get { return false; }
		}
		
		public override bool CanHaveMemos
		{
			get { return false; }
		}

		public override bool MemosCanBeBinary
		{
			get { return false; }
		}
		
		#endregion
	}
}
