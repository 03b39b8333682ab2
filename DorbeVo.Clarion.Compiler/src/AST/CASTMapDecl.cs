/*
 * Collects the MODULE entries of a MAP, keyed by the uppercase identifier of each module's source
 * file. A module whose key repeats is not stored; its prototypes are merged into the first module
 * with that key. Every prototype is also indexed by uppercase name into a procedure list, so
 * overloads spread over several modules come back together from GetProcList. Name resolution and
 * resolution checks go to each stored module in turn.
 */
using System;
using System.Collections;
using System.IO;
using Clarion;
using System.Reflection;

namespace ClarionCompiler.AST 
{
	/// <summary>
	/// Container for the Map declaration in Module code.
	/// </summary>
	public class CASTMapDecl : CASTElement
	{
		/// <summary>
		/// Maps the uppercase source-file key to the first CASTModuleDecl added under it.
		/// </summary>
		private Hashtable m_htMap = new Hashtable();
		/// <summary>
		/// Maps the uppercase procedure name to a CASTProcedureList. It is created on the first
		/// prototype.
		/// </summary>
		private Hashtable m_htProc;

		public CASTMapDecl () {}

		public CASTMapDecl (CASTBodyRegion oBodyReg)
		{
			BodyReg = oBodyReg;
		}
		
		/// <summary>
		/// The element must be a CASTModuleDecl, or the cast throws. A new key stores the module
		/// and indexes its prototypes. A repeated key only indexes and moves its prototypes.
		/// </summary>
		public void Add(CASTElement oElement)
		{
			CASTProcedureList oList = null;

			CASTModuleDecl oModule = (CASTModuleDecl)oElement;
			// A null file name becomes an empty string, so modules without a source file share one
			// key.
			string strExternalSourceFile = oModule.ExternalSourceFile == null? string.Empty : oModule.ExternalSourceFile;
			string sNameUp = CLexAnalyzer.GetID(strExternalSourceFile).NameUp;

			CASTModuleDecl oModule2 = (CASTModuleDecl)(m_htMap.ContainsKey(sNameUp)?m_htMap[sNameUp]:null);

			string strName;

			if(oModule2 == null)
			{
				m_htMap[sNameUp] = oModule;
				if(oModule.ProcPrototypesExists)
				{
					foreach(CASTDeclaration oDecl in oModule.ProcPrototypes.Items)
					{
						strName = oDecl.NameUp;
	                    
						if(m_htProc == null)
							m_htProc = new Hashtable();
	                    
						if(m_htProc.ContainsKey(strName))
						{
							oList = (CASTProcedureList)m_htProc[strName];
						}
						else
						{
							oList = new CASTProcedureList();
							m_htProc[strName] = oList;
						}

						oList.Add(oDecl);
					}
				}
			}
			else if(oModule.ProcPrototypesExists)
			{
				string strNameUp;
				foreach(CASTDeclaration oDecl in oModule.ProcPrototypes.Items)
				{
					strNameUp = oDecl.NameUp;
					
					if(m_htProc == null)
						m_htProc = new Hashtable();
					
					if(m_htProc.ContainsKey(strNameUp))
					{
						oList = (CASTProcedureList)m_htProc[strNameUp];
					}
					else
					{
						oList = new CASTProcedureList();
						m_htProc[strNameUp] = oList;
					}

					oList.Add(oDecl);

					// Reparents the prototype to the stored module, because the incoming module is
					// not kept in the map.
					oDecl.InitParent = oModule2;
	                
					if(!oModule2.ProcPrototypesExists)
						oModule2.ProcPrototypes = new CASTDeclarationCollection();
	                
					oModule2.ProcPrototypes.Combine(oDecl);
					// Drops the enclosing procedure's overload cache for this name, because the
					// set of prototypes under it has just grown.
					if(oModule.ParentObject is CASTProcedureDefinition)
						((CASTProcedureDefinition)oModule.ParentObject).ClearOverloadedCache(oDecl.Name);
				}
			}
		}

		/// <summary>
		/// Returns null both when no prototype was ever added and when the name is absent, since a
		/// Hashtable indexer gives null for a missing key.
		/// </summary>
		public CASTProcedureList GetProcList(string sNameUp)
		{
			if(m_htProc != null)
				return (CASTProcedureList)m_htProc[sNameUp];
			else
				return null;
		}

		public CASTRegion BodyRegion
		{
			get
			{
				if(m_oPos != null)
				{
					// The stored position must be a CASTBodyRegion. The region runs from the body
					// start to its end.
					CASTBodyRegion oReg = (CASTBodyRegion)m_oPos;
					return new CASTRegion(oReg.Index, oReg.PositionBody, oReg.LineBody, oReg.ColumnBody,
						oReg.PositionEnd, oReg.LineEnd, oReg.ColumnEnd, oReg.File, oReg.PragmaLine);
				}
				return null;
			}
		}

		public void CheckResolved()
		{
			foreach(CASTModuleDecl oModule in Values)
				oModule.CheckResolved();
		}

		public override CASTElement ResolveNames(CASTElement oParent, CASTClassDecl oOwnerClass, object oParams)
		{
			foreach(CASTElement oElement in Values)
			{
				oElement.ResolveNames(oParent, oOwnerClass, oParams);
			}

			return null;
		}

		public void Remove(CASTElement oElement)
		{
			/// the module without an external source file
			CASTModuleDecl procMod = (CASTModuleDecl)m_htMap[string.Empty];
			if(procMod != null && procMod.ProcPrototypesExists)
				procMod.ProcPrototypes.Remove(oElement);
		}

		/// <summary>
		/// Only the module table is emptied; procedure lists stay until Cleanup.
		/// </summary>
		public void Clear()
		{
			m_htMap.Clear();
		}

		public override void Cleanup()
		{
			if(m_htProc != null)
				m_htProc.Clear();
		}

		public CASTElement this[string name]
		{
			get
			{
				return (CASTElement)m_htMap[name];
			}
			set
			{
				// Storing through the indexer does not index the module's prototypes.
				m_htMap[name] = value;
			}
		}

		public ICollection Keys
		{
			get
			{
				return m_htMap.Keys;
			}
		}

		public ICollection Values
		{
			get
			{
				return m_htMap.Values;
			}
		}
	}
}
