/*
 * Checks and stores the activation serial for the running assembly version, keeping the registered
 * name and serial in a persisted property set. IsValid builds a serial manager from the licensing
 * library's developer key, name, public key and blacklisted ids. It then either shows the
 * activation dialog or checks the stored name and serial. A serial passes when the manager accepts
 * it, it has not expired, its embedded customer name matches, and its product tag and version
 * match this assembly. The serial's property key and expected version both come from the
 * assembly's major and minor version.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Windows.Forms;
using System.Globalization;
using ICSharpCode.Core;
using SeriousBit.Licensing;
using DorbeVo.Licensing;

namespace RWClasses
{
	public class RWLic
	{
		const string ProductName = "Report Writer";
		internal const string propNameString = "RWSerialName";
		internal const string __propSerialString = "RWSerial";
		private const string invalidSerialText = "The Serial number used to activate Report Writer is invalid";
		public const string developerVersion = "Developer edition. This edition can not be resold or redistributed";
		
		/// <summary>
		/// Lazily filled from the property service; each cache below is read once and then reused.
		/// </summary>
		static Properties _prop = null;
		static string _propSerialString = null;
		static int _SerialMajor = 0;
		static int _SerialMinor = 0;
		static int _SerialBuild = 0;

		private delegate int[] Del();
		
		/// <summary>
		/// On first use, seeds empty name and serial entries when the name key is absent, so a
		/// fresh install reads as the developer edition.
		/// </summary>
		static Properties prop 
		{
			get
			{
				if (_prop == null)
				{
					_prop = PropertyService.Get<Properties>("DorbeVo.Lic", new Properties());
					if (!_prop.Contains(propNameString))
					{
						_prop.Set<string>(propNameString, "");
						_prop.Set<string>(propSerialString, "");
					}
				}
				return _prop;
			}
		}
		
		public static string Name
		{
			get { return prop.Get<string>(propNameString, "").ToString().Trim(); }
		}
		
		static string SerialRW
		{
			get 
			{
				return prop.Get<string>(propSerialString, "").ToString().Trim();
			}
		}

		/// <summary>
		/// True only while both the stored name and the stored serial are empty.
		/// </summary>
		public static bool IsDevEdition
		{
			get
			{
				return (string.IsNullOrEmpty(Name) && string.IsNullOrEmpty(SerialRW));
			}
		}
		
		/// <summary>
		/// Versions 9.1 and later keep the serial under a per-version key, for example
		/// "RWSerial_9.1", so each such version needs its own activation; older versions share the
		/// plain key.
		/// </summary>
		internal static string propSerialString
		{
			get
			{
				if (_propSerialString == null)
				{
					if (SerialMajor > 9 || (SerialMajor == 9 && SerialMinor > 0))
					{
						_propSerialString = "RWSerial_" + SerialString;
					}
					else
						_propSerialString = __propSerialString;
				}
				return _propSerialString;
			}
		}

		/// <summary>
		/// Zero doubles as the "not yet read" marker, so a zero version part is read again from the
		/// assembly on every access.
		/// </summary>
		public static int SerialMajor
		{
			get
			{
				if (_SerialMajor == 0)
					_SerialMajor = Assembly.GetExecutingAssembly().GetName().Version.Major;
				return _SerialMajor;
			}
		}

		public static int SerialMinor
		{
			get
			{
				if (_SerialMinor == 0)
					_SerialMinor = Assembly.GetExecutingAssembly().GetName().Version.Minor;
				return _SerialMinor;
			}
		}

		public static int SerialBuild
		{
			get
			{
				if (_SerialBuild == 0)
					_SerialBuild = Assembly.GetExecutingAssembly().GetName().Version.Revision;
				return _SerialBuild;
			}
		}

		/// <summary>
		/// Decimal form of the assembly version used to match serials: major 9, minor 1 gives
		/// SerialString "9.1", parsed with en-US rules to 9.1m; minor 0 gives just the major.
		/// </summary>
		static decimal Serial
		{
			get
			{
				if (SerialMinor==0) 
					return Convert.ToDecimal(SerialMajor);
				else 
					return Convert.ToDecimal(SerialString, new CultureInfo("en-US"));
			}
		}

		static string SerialString
		{
			get
			{
				return GetSerialString(SerialMajor, SerialMinor);
			}
		}

		public static string GetSerialString(int pSerialMajor, int pSerialMinor)
		{
			if (pSerialMinor == 0)
				return pSerialMajor.ToString();
			else 
				return string.Format("{0}.{1}", pSerialMajor.ToString(), pSerialMinor.ToString());
		}

		public static bool IsValid(bool askForSerial)
		{
			return IsValid(askForSerial, false);
		}

		/// <summary>
		/// Any exception, including an empty developer key or name, lands in the catch, which
		/// explains the cause and returns false.
		/// </summary>
		public static bool IsValid(bool askForSerial, bool force)
		{
			string key;
			string  name;

			try
			{
				key = License.DeveloperKey;
				name = License.DeveloperName;
				if (string.IsNullOrEmpty(key) || string.IsNullOrEmpty(name))
					throw new Exception();

				SerialsManager manager = new SerialsManager(name, key);
				manager.PublicKey = License.PublicKey;

				// Maps each private id string to a manager id for the blacklist; a null list
				// yields an empty blacklist.
				Del getIDs = delegate()
				{
					List<int> ids = new List<int>();
					string[] s = License.PrivateIds;
					if (s != null)
					{
						foreach (string s2 in License.PrivateIds)
						{
							ids.Add(manager.GetID(s2));
						}
					}
					return ids.ToArray();
				};
				manager.BlackList = getIDs();

				bool ret = true;
				if (askForSerial)
				{
					// A cancelled dialog overwrites the name and serial with the invalid text
					// unless still in developer edition, so later checks fail instead of reading
					// as developer edition.
					if (string.IsNullOrEmpty(SerialRW) || force)
					{
						using (RWLicForm licForm = new RWLicForm(manager, prop))
						{
							if (licForm.ShowDialog() != DialogResult.OK)
							{
								if (!IsDevEdition)
								{
									prop.Set<string>(propNameString, invalidSerialText);
									prop.Set<string>(propSerialString, invalidSerialText);
									ret = false;
								}
							}
							else
							{
								ret = true;
							}
						}
					}
					// Saved whether or not the dialog was shown.
					PropertyService.Save();
				}
				else
				{
					ret = true;
					// A missing name or serial returns false silently, without the invalid-serial
					// message.
					string name1 = Name;
					if (string.IsNullOrEmpty(name1))
						return false;

					string serial = SerialRW;
					if (string.IsNullOrEmpty(serial))
						return false;

					if (!IsValid(manager, name1, serial))
					{
						ret = false;
						if (!IsDevEdition)
						{
							prop.Set<string>(propNameString, RWLic.invalidSerialText);
							prop.Set<string>(propSerialString, RWLic.invalidSerialText);
							PropertyService.Save();
						}
					}

					if (!ret)
					{
						MessageService.ShowMessage(RWLic.invalidSerialText, "Report Writer - Product Activation");
					}
				}
				return ret;
			}
			catch
			{
				try
				{
					if (!License.InfoExist())
					{
						MessageService.ShowMessage("The ClarionFL.DLL was not found.", "Report Writer - Product Validation");
					}
					if (string.IsNullOrEmpty(License.DeveloperKey))
					{
						MessageService.ShowMessage("The licensing library information was corrupted.(K)", "Report Writer - Product Validation");
					}
					if (string.IsNullOrEmpty(License.DeveloperName))
					{
						MessageService.ShowMessage("The licensing library information was corrupted.(N)", "Report Writer - Product Validation");
					}
				}
				catch
				{
					MessageService.ShowMessage("Error accesing licensing library information.", "Report Writer - Product Validation");
				}
				MessageService.ShowMessage("Program activation cannot continue.\nReinstalling may correct this problem.", "Report Writer - Product Validation");
				return false;
			}
		}
		
		/// <summary>
		/// Expects "product|version", for example "RW|9.1", which matches only when Serial is 9.1m;
		/// without a "|" or with an unparsable version, the version stays 7.
		/// </summary>
		static bool IsValidVRW(string productVersionFullText)
		{
			if (string.IsNullOrEmpty(productVersionFullText))
				return false;

			string[] lstVersion;
			if (productVersionFullText.Contains("|"))
				lstVersion = productVersionFullText.Split(new char[] { '|' }, 2);
			else
				lstVersion = new string[]{productVersionFullText};

			if (lstVersion != null && lstVersion.Length > 0)
			{
				decimal VersionNo = 7;
				string VersionProduct = lstVersion[0];
				if (lstVersion.Length > 1)
				{

					try
					{
						VersionNo = Convert.ToDecimal(lstVersion[1], new CultureInfo("en-US"));
					}
					catch { }
				}

				if (VersionNo == Serial)
				{
					if (VersionProduct == "RW")
						return true;
				}
				return false;
			}
			return false;
		}

		/// <summary>
		/// The manager's info splits on ':' into product and version text, an integer field and the
		/// customer name; a missing part or a non-integer second field throws up to the caller's
		/// catch.
		/// </summary>
		static bool IsValid(SerialsManager manager, string name, string serial)
		{
			if (manager.IsValid(serial) && IsValidDate(manager, serial))
			{
				string productVersionFullText = string.Empty;
				string customerName = string.Empty;
				string customerCompany = manager.GetInfo(serial);
				string[] s = customerCompany.Split(new char[] { ':' }, 3);
				productVersionFullText = s[0];
				Convert.ToInt32(s[1]);
				customerName = s[2];

				// Names are compared after trimming and upper-casing, so case and outer spaces are
				// ignored.
				if (name.Trim().ToUpper() == customerName.Trim().ToUpper())
				{
					if (IsValidVRW(productVersionFullText))
						return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Same product and version check as IsValid, without the name or expiry checks.
		/// </summary>
		static bool IsRW(SerialsManager manager, string serial)
		{
			if (manager.IsValid(serial))
			{
				string productVersionFullText = string.Empty;
				string customerCompany = manager.GetInfo(serial);
				string[] s = customerCompany.Split(new char[] { ':' }, 3);
				productVersionFullText = s[0];

				return IsValidVRW(productVersionFullText);
			}
			return false;
		}

		static bool IsValidDate(SerialsManager manager, string serial)
		{
			if (manager.IsValid(serial))
			{
				bool hasExpirationDate = manager.HasExpirationDate(serial);
				DateTime expirationDate = manager.GetExpirationDate(serial);
				// A serial expiring today already fails, since the date must be later than today.
				if (!hasExpirationDate || (hasExpirationDate && expirationDate > DateTime.Today))
				{
					return true;
				}
			}
			return false;
		}
	}
}
