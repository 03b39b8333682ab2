/*
 * Exposes data dictionary editor preferences kept in the IDE property service under
 * "Clarion.Dictionary": two flags for copying descriptions and per-field-type defaults. The
 * service is a lazily created singleton. Its Properties object is the root that each FieldOptions
 * reads from. GetTypeOptions caches one FieldOptions per FieldType. Each FieldOptions reads and
 * writes a nested "DataTypeDefaults" then type-name node, so values set through it land in that
 * shared tree. Getters fall back to fixed per-type defaults when nothing is stored.
 */
using System;
using ICSharpCode.Core;
using System.Collections.Generic;
using DorbeVo.DataDictionary.Design;

namespace DorbeVo.DataDictionary
{
	public class DataDictionaryOptionsService
	{
		#region Singleton
		private static DataDictionaryOptionsService service;
		private Properties prop;
		
		private DataDictionaryOptionsService()
		{
			// Returns the stored node, or an empty Properties when none exists yet, so every
			// getter then falls back to its default.
			prop = PropertyService.Get("Clarion.Dictionary", new Properties());
		}

		#region FieldOptionsList : Dictionary<FieldType, FieldOptions>
		private Dictionary<FieldType, FieldOptions> fieldOptions;

		private Dictionary<FieldType, FieldOptions> FieldOptionsList
		{
			get 
			{
				if (fieldOptions == null)
					fieldOptions = new Dictionary<FieldType, FieldOptions>();
				return fieldOptions;
			}
		}
		#endregion

		public static DataDictionaryOptionsService Instance
		{
			get 
			{
				if (service == null)
					service = new DataDictionaryOptionsService();
				return service;
			}
		}
		#endregion

		#region ToolTipFeatures

		public bool CopyDescriptionToMessage
		{
			get { return prop.Get<bool>("CopyDescriptionToMessage", true); }
			set { prop.Set("CopyDescriptionToMessage", value); }
		}

		public bool CopyDescriptionToToolTip
		{
			get { return prop.Get<bool>("CopyDescriptionToToolTip", true); }
			set { prop.Set("CopyDescriptionToToolTip", value); }
		}

		#endregion
		
		#region FieldOptions

		public FieldOptions GetTypeOptions(FieldType dataType)
		{
			FieldOptions p;
			// Repeated calls for the same type return the same instance, so every caller sees
			// changes made through it.
			if (!FieldOptionsList.TryGetValue(dataType, out p))
			{
				p = new FieldOptions(dataType, prop);
				FieldOptionsList.Add(dataType, p);
			}
			return p;
		}
		#endregion


		
	}

	/// <summary>
	/// Properties for a type.
	/// </summary>
	public class FieldOptions
	{
		private FieldType type;
		private Properties prop;

		internal FieldOptions(FieldType fieldType, Properties prop)
		{
			type = fieldType;
			// Descends two levels, for example DataTypeDefaults then "DECIMAL", so each field type
			// keeps its own values.
			this.prop = prop.Get("DataTypeDefaults", new Properties());
			this.prop = this.prop.Get(fieldType.ToString(), new Properties());
		}

		#region Characters
		public uint DefaultCharacters { 
			get
			{
				uint defaultChars = 0;
				switch(type)
				{
					case FieldType.DECIMAL:
					case FieldType.PDECIMAL:	defaultChars = 7;	break;
					case FieldType.STRING:
					case FieldType.GROUP:	defaultChars = 20;	break;
					case FieldType.CSTRING:
					case FieldType.PSTRING:	defaultChars = 21;	break;
					case FieldType.MEMO:	defaultChars = 1000;break;
				}
				// Types not listed in the switch report 0 and never read storage, even if the
				// setter has written Characters for them.
				if (defaultChars != 0)
					return prop.Get("Characters", defaultChars);
				return 0;
			} 
			
			set 
			{
				prop.Set("Characters", value);
			} 
		}
		#endregion
		#region Places
		public ushort DefaultPlaces { 
			get
			{
				switch(type)
				{
					case FieldType.DECIMAL:
					// Only DECIMAL and PDECIMAL read the stored Places, with a default of 2. Every
					// other type returns 0 whatever was set.
					case FieldType.PDECIMAL:	return prop.Get("Places", (ushort)2);
					default:					return 0;
				}
			} 
			
			set 
			{
				prop.Set("Places", value);
			} 
		}
		#endregion

		#region Justification
		public FieldJustificationType DefaultJustification {
			 get 
			 { 
				FieldJustificationType type;
				switch(this.type)
				{
					case FieldType.DECIMAL:
					case FieldType.PDECIMAL:	type = FieldJustificationType.Decimal;	break; 
					case FieldType.SREAL:
					case FieldType.REAL:	type = FieldJustificationType.Decimal;	break; 
					case FieldType.SHORT:
					case FieldType.USHORT:
					case FieldType.LONG:
					case FieldType.ULONG:	type = FieldJustificationType.Right;	break; 
					default:				type = FieldJustificationType.None; break; 
				}
			 	// A stored value wins. Otherwise the per-type choice applies, for example REAL
			 	// gives Decimal and LONG gives Right.
			 	return prop.Get<FieldJustificationType>("Justification", type); 
			 } 
			 
			 set { prop.Set<FieldJustificationType>("Justification", value); }
		}

		#endregion

		#region Offset
		public short DefaultOffset { 
			 get 
			 { 
				short offset;
				switch(type)
				{
					case FieldType.DECIMAL:
					case FieldType.PDECIMAL:			offset = 12;	break; 
					case FieldType.SREAL:
					case FieldType.REAL:				offset = 14;	break; 
					case FieldType.SHORT:
					case FieldType.USHORT:
					case FieldType.LONG:
					case FieldType.ULONG:				offset = 1;		break; 
					default:							offset = 0;		break; 
				}

				// A stored value wins. Otherwise SREAL and REAL default to 14, and the integer
				// types default to 1.
				return prop.Get<short>("Offset", offset); 
			 } 
			 
			 set { prop.Set<short>("Offset", value); }
		}

		#endregion


	}
}
