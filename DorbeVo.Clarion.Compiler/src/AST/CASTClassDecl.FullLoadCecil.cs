/*
 * Fills an imported class declaration with members read from its Mono.Cecil type definition.
 * FullLoadCecil first copies class-level custom attributes (array bounds, group size and offset,
 * default member, attribute usage), then turns fields, events, properties, methods, constructors
 * and nested types into compiler declarations appended to Declarations. A null strAddDecl means a
 * full load; a non-null one loads only events, properties and methods whose name matches it
 * case-insensitively, and skips fields, constructors and nested types. Event and property
 * accessors are recorded in one hashtable so the method pass does not add them again as plain
 * procedures. The two AddGenericParams overloads append the trailing generic parameters of a
 * reflection Type or a Cecil TypeReference to GenericParams.
 */
using System;
using System.IO;
using System.Collections;
using System.Reflection;

using System.Diagnostics.CodeAnalysis;

using Mono.Cecil;
using System.Linq;
using Mono.Cecil.Cil;

namespace ClarionCompiler.AST
{	
	public partial class CASTClassDecl : CASTDeclaration, ClarionCompilerFile.IASTFileField, IASTWithGenericParams
	{
		/*************************
		* Methods
		***********************/
		[SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
	    void FullLoadCecil(string strAddDecl)
	    {
	        // Non-imported classes are never loaded here. A finished full load blocks another full
	        // load, but a named-member load still runs after it.
	        if ((strAddDecl == null && FullyLoaded) || !Imported)
	            return;
	
	        // The flag is set before any member is read, so a nested type or member that asks for
	        // this class again while it is loading does not start a second full load. A call that
	        // only loads one named member leaves it unset, so the full load still runs later.
	        if (strAddDecl == null)
	            FullyLoaded = true;
	
	        // Emptied on every load, full or partial, before any declaration is added.
	        OverloadedCache.Clear();
	
			// Each bound becomes a primitive expression and the count becomes Dimensions; for
			// example, Dims {3, 4} gives Dimensions 2 and DimensionsValues 3, 4.
			Object oAttribute = CompileUnit.GetCustomAttribute(typeof(Clarion.ArrDimsAttribute), m_oImportType);
			if (oAttribute != null)
			{
				Clarion.ArrDimsAttribute atrAttribute = (Clarion.ArrDimsAttribute) oAttribute;
				int[] arrDims = atrAttribute.Dims;
				Dimensions = arrDims.Length;
				DimensionsValues = new CASTExpressionCollection();
				foreach (int iVal in arrDims)
				{
					DimensionsValues.Add(new CASTPrimitiveExpr(iVal));
				}
			}
			// Group size and offset are copied only when their attributes exist; otherwise the
			// fields keep whatever value they already hold.
			oAttribute = CompileUnit.GetCustomAttribute(typeof(Clarion.ClaGroupSizeAttribute), m_oImportType);
			if (oAttribute != null)
			{
				Clarion.ClaGroupSizeAttribute atrAttribute = (Clarion.ClaGroupSizeAttribute) oAttribute;
				m_iElemSize = atrAttribute.Size;
			}          
			oAttribute = CompileUnit.GetCustomAttribute(typeof(Clarion.ClaGroupOffsetAttribute), m_oImportType);
			if (oAttribute != null)
			{
				Clarion.ClaGroupOffsetAttribute atrAttribute = (Clarion.ClaGroupOffsetAttribute) oAttribute;
				m_iGroupOffset = atrAttribute.Offset;
			}
			
	        // The cast needs m_oImportType to be a TypeDefinition here; it sits outside any try,
	        // so any other kind stops the load with InvalidCastException.
	        TypeDefinition tpeBase = (TypeDefinition)m_oImportType;
	
			// Upper-cased namespace name; the method pass later uses it as the key that groups
			// extension methods in CompileUnit.Extensions.
			string strNameSpace = CLexAnalyzer.GetID(tpeBase.Namespace).NameUp;
	
			// Keys are accessor MethodDefinitions of loaded events and properties. Hashtable.Add
			// throws on a key it already holds, and the member's catch block then drops that
			// member without a warning.
			Hashtable htPropEvents = new Hashtable();

			// Every non-constructor method, accessors and operators included, goes to the method
			// pass; colConstr holds both static and instance constructors.
			System.Collections.Generic.List<Mono.Cecil.MethodDefinition> colPropEvents = tpeBase.Methods.Where(m => !m.IsConstructor).ToList();
			System.Collections.Generic.List<Mono.Cecil.MethodDefinition> colConstr = tpeBase.Methods.Where(m => m.IsConstructor).ToList();
			Mono.Collections.Generic.Collection<Mono.Cecil.PropertyDefinition> colProps = tpeBase.Properties;
			Mono.Collections.Generic.Collection<Mono.Cecil.EventDefinition> colEvents = tpeBase.Events;
			Mono.Collections.Generic.Collection<Mono.Cecil.FieldDefinition> colFields = tpeBase.Fields;

			// Stays empty unless the type carries DefaultMemberAttribute; the property pass
			// compares it with property and accessor names to spot the indexer.
			string strClassIndexer = "";
			oAttribute = CompileUnit.GetCustomAttribute(typeof(DefaultMemberAttribute), tpeBase);
			if (oAttribute != null)
			{
				strClassIndexer = ((DefaultMemberAttribute) oAttribute).MemberName;
			}

		    // Copied so that AllowMultiple, Inherited and valid targets are known when this
		    // imported class is used as an attribute.
		    AttributeUsageAttribute attrUsage = CompileUnit.GetCustomAttribute(typeof(AttributeUsageAttribute), tpeBase) as AttributeUsageAttribute;
		    if (attrUsage != null)
		    {
		        AllowMultiple = attrUsage.AllowMultiple;
		        Inherited = attrUsage.Inherited;
		        m_eAttrValidOn = attrUsage.ValidOn;
		    }
	
			/*
			* Fields and Properties
			*/
			if (strAddDecl == null)
			{
				foreach (FieldDefinition fldInfo in colFields)
				{
					try
					{
						oAttribute = CompileUnit.GetCustomAttribute(typeof(Clarion.ClaTypeAttribute), fldInfo);
						// A ClaType attribute overrides the CLR field type, so the field keeps its
						// declared Clarion type instead of the CLR type that carries it.
						CASTType cmpType = oAttribute != null ? CASTType.GenType(((Clarion.ClaTypeAttribute) oAttribute).ClaType) : new CASTType(fldInfo.FieldType);
						cmpType.Access = ERWAccess.READWRITE;
						cmpType.ResolvedParent = this;
						CASTVariableDecl declTemp = new CASTVariableDecl(cmpType);
						declTemp.Imported = true;
						declTemp.OriginalName = fldInfo.Name;
						declTemp.ResolvedParent = this;
						declTemp.OwnerClass = this;
						
						declTemp.SetAccessModifier(fldInfo.IsAssembly, fldInfo.IsFamilyAndAssembly, fldInfo.IsFamily, fldInfo.IsFamilyOrAssembly, fldInfo.IsPrivate, fldInfo.IsPublic);
						declTemp.IsStatic = fldInfo.IsStatic;
						declTemp.SetObsolete(fldInfo, CompileUnit);
	
						oAttribute = CompileUnit.GetCustomAttribute(typeof(Clarion.PictureAttribute), fldInfo);
						if (oAttribute != null)
						{
							declTemp.Type.Picture = ((Clarion.PictureAttribute) oAttribute).Picture;
						}
	
						oAttribute = CompileUnit.GetCustomAttribute(typeof(Clarion.ClaGroupOffsetAttribute), fldInfo);
						if (oAttribute != null)
						{
							declTemp.SetGroupOffset(((Clarion.ClaGroupOffsetAttribute) oAttribute).Offset);
						}
						m_iChildItems = 1;

						oAttribute = CompileUnit.GetCustomAttribute(typeof(Clarion.ClaOffsetAttribute), fldInfo);
						if (oAttribute != null)
						{
							// OffsetLoaded becomes true as soon as any field has a file offset and
							// is not reset by later fields.
							declTemp.SetFileOffset(((Clarion.ClaOffsetAttribute)oAttribute).Offset);
							OffsetLoaded = true;
						}
						
						oAttribute = CompileUnit.GetCustomAttribute(typeof(Clarion.NameAttribute), fldInfo);
						if (oAttribute != null)
						{
							// This sets the ExtName of the class, not of the field, so with
							// several named fields the last one processed decides it.
							ExtName = ((Clarion.NameAttribute)oAttribute).NAME;
						}
						
						oAttribute = CompileUnit.GetCustomAttribute(typeof(Clarion.FieldValueTypeAttribute), fldInfo);
						if (oAttribute == null)
						{
							// Without a FieldValueType attribute, a field is a reference exactly
							// when its CLR type is not a value type.
							declTemp.Type.IsReference = !fldInfo.FieldType.IsValueType;
						}
						else
						{
							// For array fields, the attribute picks both flags: ARRAY clears both,
							// SIMPLE sets only IsArrayReference, CLASSX sets only IsReference, and
							// any other kind sets both.
							if (declTemp.Type.Dimensions > 0)
							{
								if (((Clarion.FieldValueTypeAttribute)oAttribute).FieldType == Clarion.EFieldValueType.ARRAY)
								{
									declTemp.Type.IsReference = false;
									declTemp.Type.IsArrayReference = false;
								}
								else if (((Clarion.FieldValueTypeAttribute)oAttribute).FieldType == Clarion.EFieldValueType.SIMPLE)
								{
									declTemp.Type.IsReference = false;
									declTemp.Type.IsArrayReference = true;
								}
								else if (((Clarion.FieldValueTypeAttribute)oAttribute).FieldType == Clarion.EFieldValueType.CLASSX)
								{
									declTemp.Type.IsReference = true;
									declTemp.Type.IsArrayReference = false;
								}
								else
								{
									declTemp.Type.IsReference = true;
									declTemp.Type.IsArrayReference = true;
								}
							}
							else
							{
								// For non-array fields, only CLASS changes the flag; any other
								// kind leaves IsReference as the type set it.
								if (((Clarion.FieldValueTypeAttribute)oAttribute).FieldType == Clarion.EFieldValueType.CLASS)
								declTemp.Type.IsReference = true;
							}
						}
	
						// Pointer-typed fields are built but never added to Declarations.
						if (!declTemp.Type.IsPointer())
						{
							if (!DeclarationsExists)
							{
								Declarations = new CASTDeclarationCollection();
							}
							Declarations.Add(declTemp);
						}
					}
					catch (Exception ex)
					{
						// Only FileLoadException produces a warning; any other exception drops the
						// field silently and the loop goes on.
						if (ex is FileLoadException)
						{
							FileLoadException flex = (FileLoadException) ex;
							Clarion.CWarning.Report(Clarion.ErrorCode.CANTCONVERTIMPORTEDFIELD, Pos, fldInfo.Name, tpeBase.FullName, flex.Message);
						}
					}
				}
			}
			/*
			* Events
			*/
	
			foreach (EventDefinition eventInfo in colEvents)
			{
				try
				{
					// A partial load matches by name only; a full load keeps events whose name
					// CompileUnit.IsLexemAllowed accepts for this type.
					if ((strAddDecl != null && eventInfo != null && eventInfo.Name.Equals(strAddDecl, StringComparison.CurrentCultureIgnoreCase))
								|| strAddDecl == null && CompileUnit.IsLexemAllowed(eventInfo.Name, tpeBase))
					{
	
						MethodDefinition addMethod = eventInfo.AddMethod;
						MethodDefinition removeMethod = eventInfo.RemoveMethod;
	
						if (addMethod != null)
						{
							// Each accessor is registered even when the event has only one, so
							// that lone accessor is kept out of the method pass although no event
							// declaration is made.
							htPropEvents.Add(addMethod, 0);
						}
						if (removeMethod != null)
						{
							htPropEvents.Add(removeMethod, 0);
						}
						if (addMethod != null && removeMethod != null)
						{
							CASTEventDecl declTemp = new CASTEventDecl(eventInfo.Name);
							declTemp.Imported = true;
							declTemp.Type = new CASTType(eventInfo.EventType);                
							declTemp.Type.Access = ERWAccess.READWRITE;
							declTemp.Type.ResolvedParent = this;
							declTemp.ResolvedParent = this;
							declTemp.OwnerClass = this;
							
							// Access and static status of the event come from its add accessor
							// alone.
							declTemp.SetAccessModifier(addMethod.IsAssembly, addMethod.IsFamilyAndAssembly, addMethod.IsFamily, addMethod.IsFamilyOrAssembly, addMethod.IsPrivate, addMethod.IsPublic);
							declTemp.IsStatic = addMethod.IsStatic;                
	
							declTemp.SetObsolete(eventInfo, CompileUnit);
	
							if (!declTemp.Type.IsPointer())
							{
								if (!DeclarationsExists)
								{
									Declarations = new CASTDeclarationCollection();
								}
								Declarations.Add(declTemp);
							}
						}
					}
				}
				catch (Exception ex)
				{
					if (ex is FileLoadException)
					{
						FileLoadException flex = (FileLoadException) ex;
						Clarion.CWarning.Report(Clarion.ErrorCode.CANTCONVERTIMPORTEDFIELD, Pos, eventInfo.Name, tpeBase.FullName, flex.Message);
					}
				}
	
			}
	
			//htPropEvents (like htMethods) srvices [Try not to ]report duplicates in case if get/set methods are named like manually added properties 
	
			foreach (PropertyDefinition propInfo in colProps)
			{
				try
				{
	
					// Dotted names are left out here and again in the method pass, so neither a
					// property nor its accessors are loaded under such a name.
					if (propInfo.Name.IndexOf('.') >= 0) // Special for extensions on figures
						continue;
	
					bool bIsIndexer = false;
					bool bInherited = false;
	
					MethodDefinition propGetMethod = propInfo.GetMethod;
					MethodDefinition propSetMethod = propInfo.SetMethod;
	
					// The property counts as the indexer when its own name or either accessor's
					// name equals the default member name.
					if ((strClassIndexer == propInfo.Name)
						||
						((propGetMethod != null) && (strClassIndexer == propGetMethod.Name))
						||
						((propSetMethod != null) && (strClassIndexer == propSetMethod.Name))
						)
					{
						bIsIndexer = true;
					}
	
					// A full load also keeps indexers and properties with an abstract accessor,
					// even when IsLexemAllowed rejects the name.
					if ((strAddDecl != null && propInfo.Name.Equals(strAddDecl, StringComparison.CurrentCultureIgnoreCase))
							|| (strAddDecl == null && (CompileUnit.IsLexemAllowed(propInfo.Name, tpeBase)
									|| bIsIndexer
									|| ((propGetMethod != null) && (propGetMethod.IsAbstract))
									|| ((propSetMethod != null) && (propSetMethod.IsAbstract)))))
					{
						ERWAccess eAccess = ERWAccess.NOACCESS;
						bool bCanRead = (propGetMethod != null);
						bool bCanWrite = (propSetMethod != null);
	
						if (propGetMethod != null)
						{
							htPropEvents.Add(propGetMethod, 0);
						}
	
						if (propSetMethod != null)
						{
							htPropEvents.Add(propSetMethod, 0);
						}
	
						bool bClassPublic = true;
						bool bIsStatic = false;
						// A private, family-and-assembly or assembly accessor is treated as
						// absent. A usable one supplies the static flag, and any non-public one
						// clears bClassPublic.
						if ((bCanRead) && (propGetMethod != null))
						{
							if (propGetMethod.IsPrivate || propGetMethod.IsFamilyAndAssembly || propGetMethod.IsAssembly)
							{
								bCanRead = false;
							}
							else
							{
								bIsStatic = propGetMethod.IsStatic;
								if (!propGetMethod.IsPublic)
								{
									bClassPublic = false;
								}
							}
						}
	
						if ((bCanWrite) && (propSetMethod != null))
						{
							if (propSetMethod.IsPrivate || propSetMethod.IsFamilyAndAssembly || propSetMethod.IsAssembly)
							{
								bCanWrite = false;
							}
							else
							{
								// When both accessors are usable, the setter's static flag
								// replaces the getter's.
								bIsStatic = propSetMethod.IsStatic;
								if (!propSetMethod.IsPublic)
								{
									bClassPublic = false;
								}
							}
						}
	
						if (bCanRead)
						{
							if (bCanWrite)
							{
								// With both accessors usable, the property is public if either one
								// is; for example, a public get with a protected set gives true.
								bClassPublic = propGetMethod.IsPublic | propSetMethod.IsPublic;
							}
						}
	
						// Both unusable leaves NOACCESS, and the property is then skipped by the
						// next check.
						if ((bCanRead) && (bCanWrite))
						{
							eAccess = ERWAccess.READWRITE; 
						}
						else
						{
							if (bCanRead)
							{
								eAccess = ERWAccess.READONLY;
							}
							else
							{
								if (bCanWrite)
								{
									eAccess = ERWAccess.WRITEONLY;
								}
							}
						}
	
						if ((bCanRead) || (bCanWrite))
						{
							Mono.Collections.Generic.Collection<Mono.Cecil.ParameterDefinition> colPars = propInfo.Parameters;
							bool isObsoleteDecl = false;
							CASTPropertyDecl declTemp = null;
							// Indexers of the FILE, BLOB, VIEW and KEY types, and of types in
							// namespaces starting with clarion.controls, are named m_strSYSPROP;
							// all others use m_strINDEXER.
							string strSystemMember = m_strINDEXER;
							if (tpeBase.FullName.Equals(CASTType.m_strTYPE_FILE, StringComparison.CurrentCultureIgnoreCase)
										|| tpeBase.FullName.Equals(CASTType.m_strTYPE_BLOB, StringComparison.CurrentCultureIgnoreCase)
										|| tpeBase.FullName.Equals(CASTType.m_strTYPE_VIEW, StringComparison.CurrentCultureIgnoreCase)
										|| tpeBase.FullName.Equals(CASTType.m_strTYPE_KEY, StringComparison.CurrentCultureIgnoreCase)
										|| tpeBase.Namespace.StartsWith("clarion.controls", StringComparison.CurrentCultureIgnoreCase))
								strSystemMember = m_strSYSPROP;
							// An indexer with no parameters is loaded as an ordinary property
							// under its own name.
							if ((bIsIndexer) && (colPars.Count > 0))
							{
								declTemp = new CASTIndexerDecl(this, strSystemMember, propInfo.PropertyType, colPars, ref isObsoleteDecl);
							}
							else
							{
								declTemp = new CASTPropertyDecl(this, propInfo.Name, propInfo.PropertyType, colPars, ref isObsoleteDecl);
							}
							declTemp.Imported = true;
							declTemp.IsStatic = bIsStatic;
							declTemp.Virtual = ((propGetMethod != null) && propGetMethod.IsVirtual) || ((propSetMethod != null) && propSetMethod.IsVirtual);
							declTemp.Derived = bInherited;
							declTemp.Final = ((propGetMethod != null) && propGetMethod.IsFinal) || ((propSetMethod != null) && propSetMethod.IsFinal);
							declTemp.IsAbstract = ((propGetMethod != null) && propGetMethod.IsAbstract) || ((propSetMethod != null) && propSetMethod.IsAbstract);
							// Interface members are not marked abstract, though their CLR
							// accessors are abstract.
							if (tpeBase.IsInterface)
								declTemp.IsAbstract = false;
							// The property as a whole is public when bClassPublic is set and
							// protected otherwise; each accessor then gets its own modifier, and
							// the trailing flag marks the setter.
							declTemp.SetAccessModifier(false, false, !bClassPublic, false, false, bClassPublic);
							if (propSetMethod != null)
							{
								declTemp.SetPropAccessModifier(propSetMethod.IsAssembly, propSetMethod.IsFamilyAndAssembly, propSetMethod.IsFamily, propSetMethod.IsFamilyOrAssembly, propSetMethod.IsPrivate, propSetMethod.IsPublic, true);
							}
							if (propGetMethod != null)
							{
								declTemp.SetPropAccessModifier(propGetMethod.IsAssembly, propGetMethod.IsFamilyAndAssembly, propGetMethod.IsFamily, propGetMethod.IsFamilyOrAssembly, propGetMethod.IsPrivate, propGetMethod.IsPublic, false);
							}
							declTemp.ReturnType.Access = eAccess;
							declTemp.ResolvedParent = this;
							declTemp.OwnerClass = this;
							declTemp.SetObsolete(propInfo, CompileUnit);
							if (CompileUnit.GetCustomAttribute(typeof(Clarion.ClaAttributeAttribute), propInfo) != null)
								declTemp.IsAttribute = true;
	
							// A missing or unusable getter makes the property set-only; the same
							// for the setter makes it get-only.
							if (!bCanRead)
							{
								declTemp.SetOnly = true;
							}
							if (!bCanWrite)
							{
								declTemp.GetOnly = true;
							}
	
							// The constructor reports obsolete members through the ref flag, and
							// these are not added.
							if (!isObsoleteDecl)
							{
								if (!DeclarationsExists)
								{
									Declarations = new CASTDeclarationCollection();
								}
								Declarations.Add(declTemp);
							}
						}
					}
				}
				catch (Exception ex)
				{
					if (ex is FileLoadException)
					{
						FileLoadException flex = (FileLoadException) ex;
						Clarion.CWarning.Report(Clarion.ErrorCode.CANTCONVERTIMPORTEDFIELD, Pos, propInfo.Name, tpeBase.FullName, flex.Message);
					}
				}
			}
	
			/*
			* Methods
			*/
	
			if (!(this is CASTGroupDecl))
			{
	
				// Group declarations receive no methods at all.
				foreach (MethodDefinition methodInfo in colPropEvents)
				{
					try
					{
						if (CompileUnit.GetCustomAttribute(typeof(Clarion.InternalProcAttribute), methodInfo) != null)
							continue;
	
						// Operator methods go to AddOperator first and are loaded as plain
						// procedures only when it returns false.
						if (methodInfo.IsSpecialName)
						{
							if (methodInfo.Name.StartsWith("op_", StringComparison.CurrentCultureIgnoreCase))
							{
								bool isImported = AddOperator(methodInfo);
								if (isImported)
									continue;
							}
						}
	
						// Because && binds tighter than ||, the accessor and dotted-name checks
						// apply only in a full load; in a partial load a name match alone is
						// enough, so an accessor can be loaded by its own name.
						if ((strAddDecl != null && methodInfo.Name.Equals(strAddDecl, StringComparison.CurrentCultureIgnoreCase))
								|| (strAddDecl == null && (methodInfo.IsAbstract
																|| IsOper(methodInfo)
																|| CompileUnit.IsLexemAllowed(methodInfo.Name, tpeBase))
								&& !htPropEvents.Contains(methodInfo) && methodInfo.Name.IndexOf('.') < 0))
						{
							bool isObsoleteDecl = false;
							bool isExtension = CompileUnit.IsExtension(methodInfo);
							CASTProcedureDecl declTemp = null;
							// Generic methods are built from the whole MethodDefinition; other
							// methods only need their name, return type and parameters.
							if (methodInfo.GenericParameters.Count > 0)
							{
								declTemp = new CASTProcedureDecl(this, methodInfo, ref isObsoleteDecl);
							}
							else
							{
								declTemp = new CASTProcedureDecl(this, methodInfo.Name, methodInfo.ReturnType, methodInfo.Parameters, ref isObsoleteDecl);
							}
	
							declTemp.Virtual = methodInfo.IsVirtual;
							declTemp.Final = methodInfo.IsFinal;
							declTemp.Imported = true;
							declTemp.IsStatic = methodInfo.IsStatic;
							declTemp.ResolvedParent = this;
							declTemp.OwnerClass = this;
							declTemp.IsAbstract = methodInfo.IsAbstract;
							declTemp.IsOperator = IsOper(methodInfo);
							if (tpeBase.IsInterface)
								declTemp.IsAbstract = false;
							declTemp.ReflectMethod = methodInfo;
							declTemp.GlobalProc = (CompileUnit.GetCustomAttribute(typeof(Clarion.ClaProcAttribute), methodInfo) != null);
							declTemp.ProcAttr = (CompileUnit.GetCustomAttribute(typeof(Clarion.NonProcAttribute), methodInfo) == null);
							// NotSupported is set only when the method carries C7Attribute and the
							// compile unit is not a C7 file.
							declTemp.NotSupported = (CompileUnit.GetCustomAttribute(typeof(Clarion.C7Attribute), methodInfo) != null && !CompileUnit.C7File);
	
							declTemp.SetObsolete(methodInfo, CompileUnit);
	
							oAttribute = CompileUnit.GetCustomAttribute(typeof(Clarion.NameAttribute), methodInfo);
							if (oAttribute != null)
							{
								// As with fields, a NameAttribute on a method overwrites the
								// class's ExtName.
								ExtName = ((Clarion.NameAttribute)oAttribute).NAME;
							}
	
							declTemp.SetAccessModifier(methodInfo.IsAssembly, methodInfo.IsFamilyAndAssembly, methodInfo.IsFamily, methodInfo.IsFamilyOrAssembly, methodInfo.IsPrivate, methodInfo.IsPublic);
	
							if (!isObsoleteDecl)
							{
								if (!DeclarationsExists)
								{
									Declarations = new CASTDeclarationCollection();
								}
								Declarations.Add(declTemp);
								// Extension methods are also listed per namespace in
								// CompileUnit.Extensions, and each namespace gets a new collection
								// on first use.
								if (isExtension)
								{
									Hashtable htExtensions = CompileUnit.Extensions;
									CASTExtensionCollection colExtensions;
									if (htExtensions.Contains(strNameSpace))
									{
										colExtensions = (CASTExtensionCollection)htExtensions[strNameSpace];
									}
									else
									{
										colExtensions = new CASTExtensionCollection();
										htExtensions[strNameSpace] = colExtensions;
									}
									colExtensions.Add(declTemp);
								}
							}
						}
					}
					catch (Exception ex)
					{
						if (ex is FileLoadException)
						{
							FileLoadException flex = (FileLoadException) ex;
							Clarion.CWarning.Report(Clarion.ErrorCode.CANTCONVERTIMPORTEDFIELD, Pos, methodInfo.Name, tpeBase.FullName, flex.Message);
	
						}
					}
				}
			}
	
			if (strAddDecl == null)
			{
				/*
				* Constructors
				*/
				foreach (MethodDefinition ctorInfo in colConstr)
				{
					try
					{
						// Static constructors are never loaded.
						if (!ctorInfo.IsStatic)
						{
							bool isObsoleteDecl = false;
							CASTProcedureDecl declTemp = new CASTProcedureDecl(this, m_strCTOR, null, ctorInfo.Parameters, ref isObsoleteDecl);
							declTemp.Virtual = ctorInfo.IsVirtual;
							declTemp.Final = ctorInfo.IsFinal;
							declTemp.Imported = true;
							declTemp.IsStatic = ctorInfo.IsStatic;
							declTemp.ResolvedParent = this;
							declTemp.OwnerClass = this;
							declTemp.SetAccessModifier(ctorInfo.IsAssembly, ctorInfo.IsFamilyAndAssembly, ctorInfo.IsFamily, ctorInfo.IsFamilyOrAssembly, ctorInfo.IsPrivate, ctorInfo.IsPublic);
							declTemp.SetObsolete(ctorInfo, CompileUnit);
							// A parameterless constructor of a value type is left out, because the
							// block below adds one public parameterless constructor for every
							// value type on a full load.
							if ((ctorInfo.Parameters.Count != 0) || (!IsValueType))
							{
								if (!DeclarationsExists)
								{
									Declarations = new CASTDeclarationCollection();
								}
								Declarations.Add(declTemp);
							}
						}
					}
					catch (Exception ex)
					{
						if (ex is FileLoadException)
						{
							FileLoadException flex = (FileLoadException) ex;
							Clarion.CWarning.Report(Clarion.ErrorCode.CANTCONVERTIMPORTEDFIELD, Pos, ctorInfo.Name, tpeBase.FullName, flex.Message);
						}
					}
				}
			}
	
			if ((IsValueType) && (strAddDecl == null))
			{
				// For example, a struct importing a constructor taking an int ends up with that
				// one plus this parameterless one.
				CASTProcedureDecl declCTor = new CASTProcedureDecl(m_strCTOR);
				declCTor.ResolvedParent = this;
				declCTor.AccessModifier = EAccessModifier.PUBLIC;
				if (!DeclarationsExists)
				{
					Declarations = new CASTDeclarationCollection();
				}
				Declarations.Add(declCTor);
			}
	
			/*
			* Nested types
			*/
	
			Mono.Collections.Generic.Collection<Mono.Cecil.TypeDefinition> colNested;
			// Port Namespace group types in a class declaration
			try
			{
			   // An exception from any nested type ends the whole nested-type loop silently, so
			   // the types after it are not loaded.
			   colNested = tpeBase.NestedTypes;
				if (strAddDecl == null)
				{
					foreach (TypeDefinition tpeInfo in colNested)
					{
	
						// Each nested declaration is already in Declarations, with its parent set,
						// before LoadFrom fills it in.
						CASTDeclaration declTemp = CASTDeclaration.Preload(tpeInfo, CompileUnit);
						declTemp.ResolvedParent = this;
						declTemp.OwnerClass = this;
						declTemp.OriginalName = tpeInfo.Name;
						// Not-public or nested-private types become private, and public or
						// nested-public types become public.
						declTemp.SetAccessModifier(tpeInfo.IsNestedAssembly, tpeInfo.IsNestedFamilyAndAssembly, tpeInfo.IsNestedFamily, tpeInfo.IsNestedFamilyOrAssembly, tpeInfo.IsNotPublic || tpeInfo.IsNestedPrivate, tpeInfo.IsPublic || tpeInfo.IsNestedPublic);
						if (!DeclarationsExists)
						{
							Declarations = new CASTDeclarationCollection();
						}
						Declarations.Add(declTemp);
						declTemp.LoadFrom(tpeInfo, this);
					}
				}
			}
			catch (Exception)
			{
			}
	    }

	   /// <summary>
	   /// Only the last StripArgCount(tp.Name) generic arguments are added, since a nested generic
	   /// type's argument list also holds its outer types' arguments; for example, with three
	   /// arguments and a count of 2, indices 1 and 2 are added.
	   /// </summary>
	   private void AddGenericParams(Type tp)
	   {
		    if (!tp.IsGenericType)
				return;
			
			int iArgCount = CASTType.StripArgCount(tp.Name);
			Type[] type = tp.GetGenericArguments();
			for(int i = (type.Length - iArgCount); i < type.Length; i++)
			{
				CASTGenericParam gpTemp = new CASTGenericParam(type[i]);
				gpTemp.InitParent = this;
				if (GenericParams == null)
					GenericParams = new CASTGenericParamCollection();
				GenericParams.Add(gpTemp);
			}
		}
		
		
		/// <summary>
		/// Same as the reflection overload, but it reads the Cecil GenericParameters collection and
		/// checks genericity through IsGenericType.
		/// </summary>
		private void AddGenericParams(TypeReference tp)
		{
		   
		   	if (!IsGenericType(tp))
				return;
		     
			int iArgCount = CASTType.StripArgCount(tp.Name);
			Mono.Collections.Generic.Collection<Mono.Cecil.GenericParameter> type = tp.GenericParameters;
			for(int i = (type.Count - iArgCount); i < type.Count; i++)
			{
				CASTGenericParam gpTemp = new CASTGenericParam(type[i]);
				gpTemp.InitParent = this;
				if (GenericParams == null)
					GenericParams = new CASTGenericParamCollection();
				GenericParams.Add(gpTemp);
			}
		}
	}
}
