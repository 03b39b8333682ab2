/*
 * Keeps a scope's declarations in a Hashtable keyed by the upper-cased identifier from
 * CLexAnalyzer.GetID, alongside an insertion-ordered list of the declarations themselves.
 * Same-named procedure declarations share one CASTProcedureList entry. Add also assigns generated
 * names, registers source chunks and reports redefinitions. After declarations are collected,
 * ProcessPREAttributes walks PRE-prefixed groups, files and records and adds "PREFIX:Field" names
 * that map to member-reference expressions. ResolveNames resolves each item and then warns about
 * names repeated in the enclosing scope. StoreState and RestoreState snapshot the ordered list and
 * later rebuild the table from that snapshot.
 */
using System;
using Clarion;
using Clarion.RTL;
using System.IO;
using System.Collections;
using Mono.Cecil;
using System.Collections.Generic;

namespace ClarionCompiler.AST
{
/// <summary>
/// The hashtable values are declarations, CASTProcedureList objects, or expressions stored by
/// AddNRItem; only declarations that pass through Add also enter m_arrItems.
/// </summary>
public class CASTDeclarationCollection : Hashtable, IComparable
{
	/// <summary>
	/// Declarations in the order they were accepted by Add; Items, GetFirst, GetLast and CompareTo
	/// read this list, not the hashtable.
	/// </summary>
	protected List<CASTDeclaration> m_arrItems ;
	/// <summary>
	/// Snapshot taken by StoreState; it is null while no state is stored.
	/// </summary>
	protected List<CASTDeclaration> m_arrStoredItems ;

	public CASTDeclarationCollection()
	{
		m_arrItems = new List<CASTDeclaration>() ;
	}

	/// <summary>
	/// Non-key items are resolved in list order, and CASTKeyDecl items are held back so that every
	/// other item is resolved before any key is. The duplicate check runs only after all of them.
	/// </summary>
	public void ResolveNames(CASTElement oParent, CASTClassDecl oOwnerClass, object oParams)
	{
		ArrayList list = new ArrayList() ;
		for (int i = 0; i < m_arrItems.Count; i++)
		{
			CASTDeclaration oDecl = m_arrItems[i] ;
			if (oDecl is CASTKeyDecl)
				list.Add(oDecl) ;
			else
				oDecl.ResolveNames(oParent, oOwnerClass, oParams) ;
		}
		foreach (CASTKeyDecl oDecl in list)
			oDecl.ResolveNames(oParent, oOwnerClass, oParams) ;
		CheckDbl(oParent) ;	

	}

	/// <summary>
	/// Warns when a local enum, class, variable or expression entry with a source position hides a
	/// same-named element found from the parent's parent scope in the same module.
	/// Class-declaration parents and parents with no parent object are skipped.
	/// </summary>
	private void CheckDbl(CASTElement oParent)
	{
		if (oParent.IsClassDecl) return ;
		if (oParent.ParentObject == null) return ;
		CASTElement oScope = oParent.ParentObject ;
		foreach (string strName in this.Keys)
		{
			CASTElement oDecl = this[strName] as CASTElement;
			// This is a return, not a continue: the first entry that is a declaration outside the
			// local assembly ends the whole check, whatever keys remain in the table.
			if (oDecl != null && oDecl is CASTDeclaration && !((CASTDeclaration)oDecl).IsLocalAssembly)
				return;
			if (oDecl != null)
				if (oDecl is CASTEnumDecl || oDecl.IsClassDecl || oDecl is CASTVariableDecl || oDecl is CASTExpression)
					if (oDecl.Pos != null)
					{
						// The lookup may fail, and errors are suppressed around it so a miss does
						// not report anything; a null result just means no clash.
						CError.SkipErrors(true);
						CASTElement oRelevant = oScope.Lookup(strName, strName, oDecl, EASTElementKind.REFERENCE, null, null, null);
						CError.SkipErrors(false);
						if (oRelevant != null)
						{
							if (oRelevant.IsClassDecl)
							{
								// ImportType is read as a System.Type when the scope is not CF and
								// as a Mono.Cecil TypeDefinition when it is. Classes imported for
								// system types listed in m_htSysTypesToETypes never count as
								// clashes.
								if (!oScope.IsCF)
								{
									Type T = (Type)((CASTClassDecl)oRelevant).ImportType;
									if (T != null)
										if (CASTType.m_htSysTypesToETypes.Contains(T.FullName.ToUpper()))
											continue;
								}
								else
								{
									TypeDefinition T = (TypeDefinition)((CASTClassDecl) oRelevant).ImportType;
									if (T != null)
										if (CASTType.m_htSysTypesToETypes.Contains(T.FullName.ToUpper()))
											continue;
								}
							}
							// Reporting needs two different positions in the same module, so an
							// entry found by its own lookup does not warn against itself.
							if (oDecl.Pos != null && oRelevant.Pos != null && !oDecl.Pos.Equals(oRelevant.Pos) && oDecl.CurrentModule == oRelevant.CurrentModule)
								CWarning.Report(ErrorCode.DUPLICATE_ORDER, oDecl.Pos, strName) ;
						}
					}
		}
	}

	/// <summary>
	/// Combining passes bCombine = true, which bypasses the C7 chunk-exists skip and the AddChunk
	/// registration in Add.
	/// </summary>
	public void Combine(CASTDeclaration oElement)
	{
		Add(oElement, null, true) ;
	}

	public void Combine(CASTDeclarationCollection oColl)
	{
		foreach (CASTDeclaration oDecl in oColl.Items)
			Add(oDecl, null, true) ;
	}

	/// <summary>
	/// Stores the element under the upper-cased ID without adding it to m_arrItems, so Items does
	/// not list it and RestoreState does not bring it back. A chunk is added for the first
	/// namespace whose Data holds the same key, and the search stops there.
	/// </summary>
	public void AddNRItem(string strID, CASTElement oElement, CASTModule oModule)
	{
		this[CLexAnalyzer.GetID(strID).NameUp] = oElement ;
		if (oModule.CompileUnit != null)
		{
			string strName = CLexAnalyzer.GetID(strID).NameUp ;
			foreach (CASTNamespace oNS in oModule.Namespaces.Values)
				foreach (string strKey in oNS.Data.Keys)
					if (strKey == strName)
					{
						oModule.CompileUnit.AddChunk(strName, oElement.Pos, oNS) ;
						return ;
					}
		}
	}

	/// <summary>
	/// Subclasses narrow this type; only the single-argument Add consults it, and it drops elements
	/// of other types without any error.
	/// </summary>
	public virtual Type ElemType()
	{
		return typeof (CASTDeclaration);
	}

	public virtual void Add(CASTElement oElem)
	{
		if (ElemType().IsAssignableFrom(oElem.GetType()))
			Add(oElem, null, false) ;
	}

	public void Add(CASTElement oElement, string strNameIn)
	{
		Add(oElement, strNameIn, false) ;
	}

	/// <summary>
	/// The element must be a CASTDeclaration, because the cast throws otherwise. The key is
	/// strNameIn when given, else the declaration's name. Procedure declarations collect into a
	/// CASTProcedureList, and any other clash goes to HandleAlreadyDefined instead of replacing the
	/// existing entry.
	/// </summary>
	public void Add(CASTElement oElement, string strNameIn, bool bCombine)
	{
		// The recursive Add for partial classes runs while the lock is still held; C# locks are
		// re-entrant, so it does not block.
		lock(this)
		{
			CASTDeclaration oDecl = (CASTDeclaration)oElement;
			CASTCompileUnit oUnit = oElement.CompileUnit ; 
			if (oUnit != null && oDecl.Pos != null)
			{
				// When not combining, a C7 unit drops a declaration whose chunk already exists,
				// before it reaches the table. Otherwise Pos2Decls keeps the first declaration
				// seen at each position, except in command-line mode.
				if (!bCombine && oUnit.C7File && oUnit.ChunkExists(oDecl))
					return ;
				else if (!oUnit.CommandLineMode)
					if (!oUnit.Pos2Decls.ContainsKey(oDecl.Pos))
						oUnit.Pos2Decls[oDecl.Pos] = oDecl ;  
			}

			if (oDecl is IASTNamedObjectDecl || oDecl.IsClassDecl)
				if (oDecl.Name == null && oDecl.Pos != null)
				{
					String strFileName = oDecl.Pos.File;
					for (int i = 0; i < strFileName.Length; i++)
						if (!Char.IsLetterOrDigit(strFileName[i]))
							strFileName = strFileName.Replace(strFileName[i], '_') ;
					oDecl.OriginalName = "__CLA_" + strFileName + "_" + oDecl.Pos.Line + "_" + oDecl.Pos.Column ;
				}
			// Other unnamed declarations get the current entry count as their name, such as "7"
			// when seven keys already exist.
			if (oDecl.Name == null)
			{
				if (oDecl is CASTNamespace)
				{
					CASTNamespace oNS = (CASTNamespace)oDecl ;
					// Only the text after the last backslash of the target assembly name is kept,
					// escaped and suffixed "NS". The warning fires when a non-C7 unit has an
					// unnamed namespace that holds code, data, procedures or routines.
					String projectName = oNS.CompileUnit.TargetAssemblyName;
					if (projectName != null && projectName.IndexOf("\\") >= 0)
						projectName = projectName.Substring(projectName.LastIndexOf("\\") + 1);

					oNS.GeneratedName = true ;
					oNS.OriginalName = CThreadSupport.GetEscAsmName(projectName) + "NS";
					if (!oNS.CompileUnit.C7File && (oNS.CodeExists || oNS.DataExists || oNS.ProceduresExists || oNS.RoutinesExists))
						CWarning.Report(ErrorCode.MODULE_NAMESPACE, oNS.Pos, oNS.GivenName);
				}
				else
					oDecl.OriginalName = this.Count.ToString() ;
			}
			else if (oDecl is CASTNamespace)
				if (((CASTNamespace)oDecl).FullName == null)
					((CASTNamespace)oDecl).OriginalName = oDecl.Name ;

			// Chunks are registered only for new, positioned, named declarations, and equate
			// variables are left out.
			if (oUnit != null && oDecl.Pos != null && !bCombine && oDecl.Name != null)
				if (!(oDecl is CASTVariableDecl) || !((CASTVariableDecl)oDecl).Type.IsEquate)
					oUnit.AddChunk(oDecl);
		
			string strName = null ;
			// Procedure definitions get the entry count appended to their key, so "Main" added
			// when four keys exist is stored as "MAIN4" and never clashes with an earlier
			// definition.
			if (strNameIn == null)
			{
				strName = oDecl.Name ;
				if (oDecl is CASTProcedureDefinition)
					strName = strName + this.Count.ToString() ; 
			}
			else
				strName = strNameIn ;
			if (strName == null)
				strName = String.Empty ;

			string strIDName = CLexAnalyzer.GetID(strName).NameUp ;

			// bProperty holds when the existing entry is a single position-less declaration whose
			// AccessModifier byte is numerically greater than the new one's. In that case the new
			// declaration replaces the entry instead of clashing with it.
			bool bProperty = Contains(strIDName) && !(base[strIDName] is CASTProcedureList) && ((CASTDeclaration)this[strIDName]).Pos == null && (byte)((CASTDeclaration)this[strIDName]).AccessModifier > (byte)oDecl.AccessModifier ;
			// The names Dispose and .Construct, in any case, are accepted only for procedures. A
			// positioned declaration of another kind is reported and left out, while position-less
			// ones pass on.
			if (strName.Equals("Dispose", StringComparison.CurrentCultureIgnoreCase) || strName.Equals(".Construct", StringComparison.CurrentCultureIgnoreCase))
			{
				if (!(oElement is CASTProcedureDecl || oElement is CASTProcedureDefinition) && oElement.Pos != null)
				{
					CError.Report(ErrorCode.RESERVED_METHOD, oElement.Pos, strName);
					return;
				}
			}

			if (Contains(strIDName) && !(oDecl is CASTProcedureDecl) && !bProperty)
			{
				oDecl.HandleAlreadyDefined(strName, this[strIDName] as CASTElement) ;
				// A partial slave class that clashes is still stored, under the key name +
				// "_PART_0", through a nested Add call.
				if (oDecl.IsClassDecl && ((CASTClassDecl)oDecl).IsPartialSlave())
					Add(oElement, strName + "_PART_0") ;
			}
			else if (oDecl is CASTProcedureDecl)
			{
				// A new list replaces a missing entry or a replaceable position-less one; if the
				// key holds a single non-procedure declaration, the else branch reports it.
				if (!Contains(strIDName) || bProperty)
					this[strIDName] = new CASTProcedureList() ;
				if (this[strIDName] is CASTProcedureList)
				{
					CASTProcedureList oProcs = (CASTProcedureList)this[strIDName] ;
					if (oProcs.Count > 0)
					{
						if (oProcs[0] is CASTPropertyDecl && !(oDecl is CASTPropertyDecl))
						{
							// A reflected method named as a reflected property but for its case (a
							// report STRING's Reset and its attribute RESET) is left out: the
							// language does not tell them apart, and the property, loaded first, stays.
							if (oDecl.Pos == null && ((CASTElement)oProcs[0]).Pos == null)
								return ;
							oDecl.HandleAlreadyDefined(strName, oProcs[0] as CASTElement) ;
						}
						// Mixing properties and methods under one name is reported, but unless the
						// position-less case above returned, the declaration is still appended to
						// the list.
						if (!(oProcs[0] is CASTPropertyDecl) && oDecl is CASTPropertyDecl) 
							oDecl.HandleAlreadyDefined(strName, oProcs[0] as CASTElement) ;
					}
					oProcs.Add(oDecl) ;
					m_arrItems.Add(oDecl) ;
				}
				else
					oDecl.HandleAlreadyDefined(strName, this[strIDName] as CASTElement) ;
			}
			else
			{
				// If bProperty held, this overwrites the older entry in the table, and the new
				// declaration is appended to the list.
				this[strIDName] = oDecl ;
				m_arrItems.Add(oDecl) ;
			}
		}
	}

	/// <summary>
	/// The string argument used below binds to Hashtable.Remove(object key), not to this method.
	/// </summary>
	public void Remove(CASTDeclaration oElement)
	{
		lock (this)
		{
			bool bProcList = false;
			string strKeyToRemove = null;
			// Procedure lists that do not hold the element are skipped; the search stops at the
			// first list that held it or at the key that maps directly to it.
			foreach (string strKey in Keys)
				if (this[strKey] is CASTProcedureList)
				{
					CASTProcedureList oList = (CASTProcedureList)this[strKey];
					int iCount = oList.Count;
					oList.Remove(oElement);
					if (oList.Count == iCount)
						continue;
					if (oList.Count == 0)
					{
						strKeyToRemove = strKey;
						break;
					}
					else
					{
						bProcList = true;
						break;
					}
				}
				else if (this[strKey] == oElement)
				{
					strKeyToRemove = strKey;
					break;
				}
			// A key is dropped only when it mapped straight to the element or its procedure list
			// became empty; a list that still holds overloads stays. The element is removed from
			// m_arrItems in every case.
			if (!bProcList && strKeyToRemove != null)
				this.Remove(strKeyToRemove);			
			m_arrItems.Remove(oElement) ;
		}
	}

	/// <summary>
	/// Sets PreName from PRE attributes on groups and LIKE variables, then registers prefixed names
	/// for their members. It recurses into the Data collections of procedure and routine
	/// definitions, so each local scope registers its names in its own collection.
	/// </summary>
	public void ProcessPREAttributes()
	{
		foreach (CASTDeclaration oDecl in m_arrItems)
			if (oDecl.IsClassDecl || oDecl is CASTVariableDecl)
			{
				if (oDecl.AttributesExists)
					foreach (CASTAttribute oAttr in oDecl.Attributes)
						if (oAttr.AttrType == EASTAttributeType.PRE)
							if (oDecl is CASTGroupDecl || (oDecl is CASTVariableDecl && ((CASTVariableDecl)oDecl).Type.Name.Equals("LIKE", StringComparison.CurrentCultureIgnoreCase)))
							{
								oAttr.Processed = true ;
								// A file takes its prefix from the attribute even when the
								// attribute has no arguments.
								if (oAttr.ArgumentsExists && oAttr.Arguments.Count > 0 || oDecl is CASTFileDecl)
									oDecl.PreName = oAttr.GetStringFromAttribute(true, 1, 1, 0) ;
								if (oDecl is CASTProcedureDecl)
									CError.Report(ErrorCode.INVALID_PREFIX_STRING, oAttr.Pos);
							}
				// arrPath is the chain from the top declaration down to the member being handled;
				// ProcessInPreDecl pushes and pops it like a stack.
				ArrayList arrPath = new ArrayList() ;
				arrPath.Add(oDecl) ;
				// A file with no PRE of its own lends its record's PRE to its fields; the path
				// becomes [file, record]. If the record has several PRE attributes, the last one
				// wins.
				if (oDecl is CASTFileDecl && oDecl.PreName == null)
				{
					CASTGroupDecl oRecord = ((CASTFileDecl)oDecl).GetRecord() ;
					if (oRecord != null)
					{
						if (oRecord.AttributesExists)
							foreach (CASTAttribute oAttr in oRecord.Attributes)
								if (oAttr.AttrType == EASTAttributeType.PRE)
									oRecord.PreName = oAttr.GetStringFromAttribute(true, 1, 1, 0) ;
						if (oRecord.PreName != null)
						{
							arrPath.Add(oRecord) ;
							ProcessInPreDecl(this, arrPath, oRecord, false) ;
						}
					}
				}
				if (oDecl.PreName != null && oDecl.PreName.Length > 0)
					ProcessInPreDecl(this, arrPath, oDecl, false) ;
				if (oDecl is CASTProcedureDefinition && ((CASTProcedureDefinition)oDecl).DataExists)
					((CASTProcedureDefinition)oDecl).Data.ProcessPREAttributes() ;
				else if (oDecl is CASTRoutineDefinition && ((CASTRoutineDefinition)oDecl).DataExists)
					((CASTRoutineDefinition)oDecl).Data.ProcessPREAttributes() ;
			}
	}

	/// <summary>
	/// With bProcessCurrent true and a path of two or more items, registers prefixed names for the
	/// last item of arrPath. It then walks into that item's group, or the group its type resolves
	/// to, and handles each member the same way.
	/// </summary>
	private void ProcessInPreDecl(CASTDeclarationCollection collPreScope, ArrayList arrPath, CASTDeclaration oGroupToProcess, bool bProcessCurrent)
	{
		CASTDeclaration oDecl = (CASTDeclaration)arrPath[arrPath.Count - 1] ;
		if (arrPath.Count > 1)
		{
			if (bProcessCurrent)
				if (oDecl is CASTVariableDecl || oDecl is CASTGroupDecl)
				{
					// Builds Root.M1.M2… as a member-reference chain, with each node's
					// ResolvedElement set to the matching path item, so the prefixed name maps to
					// an already resolved expression.
					CASTSimpleReferenceExpr oSRE = new CASTSimpleReferenceExpr(((CASTDeclaration)arrPath[0]).Name, new CASTPosition(((CASTDeclaration)arrPath[0]).Pos)) ;
					oSRE.ResolvedElement = (CASTElement)arrPath[0] ;
					CASTExpression oExpr = oSRE ;
				
					for (int i = 1 ; i < arrPath.Count ; i++)
					{
						CASTPosition Pos = (((CASTDeclaration)arrPath[i]).Pos) == null ? null : new CASTPosition(((CASTDeclaration)arrPath[i]).Pos) ;
						CASTMemberReferenceExpr oMRE = new CASTMemberReferenceExpr(oExpr, ((CASTDeclaration)arrPath[i]).Name, Pos) ; 
						oMRE.ResolvedElement = (CASTElement)arrPath[i] ;
						oExpr = oMRE ;
					}

					AddPrefixedID(collPreScope, arrPath, (CASTMemberReferenceExpr)oExpr, (CASTMemberReferenceExpr)oExpr) ;

					CASTExpression oRefExpr = oExpr ;
					// Each pass drops intermediate items: for path [G, H, X], the first call
					// registers P:H:X and this loop adds G.X, so P:X also maps to G.H.X when H has
					// no PRE.
					for (int i = 2 ; i < arrPath.Count ; i++)
					{
						oExpr = oSRE ;
						for (int j = i ; j < arrPath.Count ; j++)
						{
							CASTMemberReferenceExpr oMRE = new CASTMemberReferenceExpr(oExpr, ((CASTDeclaration)arrPath[j]).Name, new CASTPosition(((CASTDeclaration)arrPath[j]).Pos)) ; 
							oMRE.ResolvedElement = (CASTElement)arrPath[j] ;
							oExpr = oMRE ;
						}		
						AddPrefixedID(collPreScope, arrPath, (CASTMemberReferenceExpr)oExpr, (CASTMemberReferenceExpr)oRefExpr) ;
					}					
				}
				else
					return ;
		}
		
		// Walks up to the enclosing class, passing through a method definition's resolved Class.
		// If that class does not resolve, oScope becomes null and no members are processed.
		bool bProcess = true;
		CASTElement oScope = oGroupToProcess.ParentObject;
		while (oScope != null && !oScope.IsClassDecl)
			if (oScope is CASTProcedureDefinition && ((CASTProcedureDefinition)oScope).Class != null)
			{
				((CASTProcedureDefinition)oScope).Class.ResolveNames(oScope.ParentObject, null, null);
				oScope = ((CASTProcedureDefinition)oScope).Class.ResolvedElement;
				if (oScope == null)
					bProcess = false;
			}
			else
				oScope = oScope.ParentObject;

		if (bProcess)
		{
			CASTGroupDecl oProcessGroup = null;
			// A non-control variable is expanded only when a clone of its type, resolved with
			// errors suppressed, names a group and is not a reference.
			if (oGroupToProcess is CASTGroupDecl)
				oProcessGroup = (CASTGroupDecl)oGroupToProcess;
			else if (oGroupToProcess is CASTVariableDecl && !(oGroupToProcess is CASTControlDecl))
			{
				CASTVariableDecl oVarDecl = (CASTVariableDecl)oGroupToProcess ;
				CASTType oType = (CASTType)oVarDecl.Type.Clone() ;
				CError.SkipErrors(true);
				oType.ResolveNames(oVarDecl.ParentObject, (CASTClassDecl)oScope, oVarDecl.Arguments.Clone(), oType.Pos) ;
				CError.SkipErrors(false);
				if (oType.ResolvedElement is CASTGroupDecl && !oType.IsReference) 
					oProcessGroup = (CASTGroupDecl)oType.ResolvedElement ;
			}
			if (oProcessGroup != null)
			{
				// Members of the group named by Parent are processed with the same path, so they
				// get the same prefixes; for a queue, its inner group is used.
				if (oProcessGroup.Parent != null && !(oProcessGroup is CASTControlContainerDecl))
				{
					oProcessGroup.Parent.ResolveNames(oProcessGroup.ParentObject, (CASTClassDecl)oScope, null) ;
					if (oProcessGroup.Parent.ResolvedElement is CASTGroupDecl)
						if (oProcessGroup.Parent.ResolvedElement is CASTQueueDecl)
						{
							CASTGroupDecl oG = ((CASTQueueDecl)oProcessGroup.Parent.ResolvedElement).GetInnerGroup() ;
							ProcessInPreDecl(collPreScope, arrPath, oG, false) ;
						}
						else
							ProcessInPreDecl(collPreScope, arrPath, (CASTGroupDecl)oProcessGroup.Parent.ClassDecl, false) ;
				}
				
				// Each member is pushed, processed, then popped, so arrPath is back to its entry
				// state when this call returns.
				if (oProcessGroup.DeclarationsExists)
					foreach (CASTDeclaration oG in oProcessGroup.Declarations.Items)
					{
						arrPath.Add(oG) ;
						if (oProcessGroup is CASTFileDecl && oG is CASTGroupDecl && oG.AttributesExists) //We need to check for PREs on TYPEs
							foreach (CASTAttribute oAttr in oG.Attributes)
								if (oAttr.AttrType == EASTAttributeType.PRE)
								{
									oAttr.Processed = true ;
									if (oAttr.ArgumentsExists && oAttr.Arguments.Count > 0)
										oG.PreName = oAttr.GetStringFromAttribute(true, 1, 1, 0) ;
								}
						ProcessInPreDecl(collPreScope, arrPath, oG, true) ;
						arrPath.RemoveAt(arrPath.Count - 1) ;
					}
			}
		}
	}

	/// <summary>
	/// Builds the prefixed name from the PreName of the path root, or of arrPath[1] when a nested
	/// group carries its own PRE, plus ":"-joined member names. The name maps to oRefExpr.
	/// </summary>
	private void AddPrefixedID(CASTDeclarationCollection collPreScope, ArrayList arrPath, CASTMemberReferenceExpr oExpr, CASTMemberReferenceExpr oRefExpr)
	{
		// With three or more path items and a PRE on arrPath[1], the name is added only when the
		// chain below shows that group's PRE.
		bool bDoesNotAdd = (arrPath.Count > 2 && ((CASTDeclaration)arrPath[1]).PreName != null) ;
		bool bOverrideAdd = false;
		string strGroupChain = null ;
		// Walks from the outermost member inward. Once the group right under the root is found to
		// have a PRE, no more names are prepended; for [F, REC, NAME] with REC PRE "R" the result
		// is "R:NAME".
		for (CASTExpression oMRE = oExpr ; oMRE is CASTMemberReferenceExpr ; oMRE = ((CASTMemberReferenceExpr)oMRE).TargetObject)
		{
			CASTMemberReferenceExpr oNextMRE = ((CASTMemberReferenceExpr)oMRE) ;
			if (oNextMRE.TargetObject is CASTSimpleReferenceExpr && oMRE != oExpr)
			{	//Only groups that don't have PREs will start a new group chain
				CASTGroupDecl oRefGroup = oNextMRE.ResolvedElement as CASTGroupDecl ;
				bOverrideAdd = (oRefGroup != null && oRefGroup.PreName != null) ;
			}
			if (!bOverrideAdd)
				strGroupChain = ":" + ((CASTMemberReferenceExpr)oMRE).MemberName + strGroupChain ;
		}

		if (!bDoesNotAdd || bOverrideAdd)
		{
			// strGroupChain starts with ":", so a PRE of "CUS" and chain ":NAME" give "CUS:NAME".
			string strPreFixedName = ((CASTDeclaration)arrPath[bOverrideAdd ? 1 : 0]).PreName + strGroupChain ;
			string strPreFixedIDName = CLexAnalyzer.GetID(strPreFixedName).NameUp ;
			CASTDeclaration oErrorAssociatedDecl = (CASTDeclaration)arrPath[0] ;
			// A clash is reported against the last path item that lies in the root's file on a
			// later line than the root, or against the root if no item does.
			for (int i = 1 ; i < arrPath.Count ; i++)
				if (((CASTDeclaration)arrPath[i]).Pos != null && ((CASTDeclaration)arrPath[i]).Pos.File == ((CASTDeclaration)arrPath[0]).Pos.File && ((CASTDeclaration)arrPath[i]).Pos.Line > ((CASTDeclaration)arrPath[0]).Pos.Line)
					oErrorAssociatedDecl = (CASTDeclaration)arrPath[i] ;
			// Every call shown passes this collection as collPreScope. An existing expression, or
			// a non-private declaration, under the same name is reported and kept, while a private
			// one is overwritten.
			if (this.Contains(strPreFixedIDName))
			{
				if (this[strPreFixedIDName] is CASTMemberReferenceExpr || ((CASTDeclaration)this[strPreFixedIDName]).AccessModifier != EAccessModifier.PRIVATE)
				{
					oErrorAssociatedDecl.HandleAlreadyDefined(strPreFixedName, this[strPreFixedIDName] as CASTElement) ;
					return ;
				}
			}	
			collPreScope.AddNRItem(strPreFixedName, oRefExpr, ((CASTDeclaration)arrPath[0]).CurrentModule) ;			
		}
	}

	public IList<CASTDeclaration> Items
	{
		// A read-only view over the live list, so later adds and removes show through it.
		get { return m_arrItems.AsReadOnly() ; }
	}

	public CASTElement GetFirst()
	{
		if (m_arrItems.Count > 0)
			return m_arrItems[0] ;
		else
			return null ;
	}

	public CASTElement GetLast()
	{
		if (m_arrItems.Count > 0)
			return m_arrItems[m_arrItems.Count - 1] ;
		else
			return null ;
	}

	public bool IsStateStored
	{
		get { return m_arrStoredItems != null ; }
	}

	/// <summary>
	/// Only the first call takes a snapshot; later calls do nothing until RestoreState clears it.
	/// </summary>
	public void StoreState()
	{
		if (m_arrStoredItems == null)
		{
			m_arrStoredItems = new List<CASTDeclaration>() ;
			foreach (CASTDeclaration oDecl in m_arrItems)
				m_arrStoredItems.Add(oDecl) ;
		}
	}

	public override void Clear()
	{
		base.Clear();
		m_arrItems.Clear() ;
	}
	/// <summary>
	/// Empties the table and list, then re-adds each stored declaration through the virtual Add.
	/// The full Add logic runs again and keys can change, such as the counts appended to procedure
	/// definitions. Without a snapshot this only clears.
	/// </summary>
	public void RestoreState()
	{
		Clear() ;
		if (m_arrStoredItems != null)
		{
			foreach (CASTDeclaration oDecl in m_arrStoredItems)
				this.Add(oDecl) ;
			m_arrStoredItems = null ;
		}
	}

	/// <summary>
	/// Orders first by item count and then item by item, by runtime type name and then by the
	/// declarations' own CompareTo. A null argument sorts this collection first.
	/// </summary>
	public int CompareTo(object obj)
	{
		CASTDeclarationCollection oColl = (CASTDeclarationCollection)obj ;
		if (oColl == null)
			return -1 ;
		if (m_arrItems.Count != oColl.m_arrItems.Count)
			return m_arrItems.Count.CompareTo(oColl.m_arrItems.Count) ;
		else
		{
			int j = 0 ;
			foreach (CASTDeclaration oDecl0 in m_arrItems)
			{
				CASTDeclaration oDecl1 = oColl.Items[j++] ;
				int iObjType = oDecl0.GetType().Name.CompareTo(oDecl1.GetType().Name) ;
				if (iObjType != 0)
					return iObjType ;
				int iCompare = oDecl0.CompareTo(oDecl1) ;
				if (iCompare != 0)
					return iCompare ;
			}
		}
		return 0 ;
	}

}

/// <summary>
/// Limits the single-argument Add to CASTNamespace elements; the other Add overloads do not check
/// the type.
/// </summary>
public class CASTNamespaceCollection : CASTDeclarationCollection
{
	public override System.Type ElemType()
	{
		return typeof (CASTNamespace);
	}

	public CASTNamespaceCollection()
	{
	}
}

}
