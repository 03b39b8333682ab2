/*
 * Represents one MODULE entry of a MAP: an optional external source file name plus the procedure
 * prototypes declared under it. ResolveNames treats the module as an import when the file ends in
 * .dll or .exe, or when the compile unit is a C7 file. An import is flagged DllImport, and
 * .NET-style attributes on its prototypes and their parameters are rejected. Any other file name
 * must be a module file known to the compile unit. CheckResolved runs after resolution and reports
 * prototypes that are not procedures or that found no implementation.
 */
using System;
using System.Runtime.InteropServices;
using System.IO;
using Clarion;
using System.Diagnostics.CodeAnalysis;

namespace ClarionCompiler.AST
{
    /// <summary>
	/// A MODULE declaration inside a MAP, holding procedure prototypes.
	/// </summary>
	public class CASTModuleDecl : CASTElement
	{
		private string m_strExternalSourceFile;
		private CASTDeclarationCollection m_collProcPrototypes;
		
		public CASTModuleDecl (CASTPosition oPos) 
		{
			Pos = oPos;
		}

		/// <summary>
		/// Elements that are not declarations are ignored without error.
		/// </summary>
		public void AddChild(CASTElement oElem)
		{
			if(oElem is CASTDeclaration)
			{
				if(!ProcPrototypesExists)
					ProcPrototypes = new CASTDeclarationCollection();
				ProcPrototypes.Add(oElem);
			}
		}

		public string ExternalSourceFile
		{
			get
			{
				return m_strExternalSourceFile;
			}
			set
			{
				m_strExternalSourceFile = value;
			}
		}

		public CASTDeclarationCollection ProcPrototypes
		{
			get
			{
				// With no stored collection, the getter hands back a fresh empty one that is not
				// kept. For this reason AddChild assigns a collection before adding to it.
				if(m_collProcPrototypes == null)
					return new CASTDeclarationCollection();
				return m_collProcPrototypes;
			}
			set
			{
				m_collProcPrototypes = value;
			}
		}

		public bool ProcPrototypesExists
		{
			get
			{
				return m_collProcPrototypes != null;
			}
		}

		public bool DllImport
		{
			get
			{
				// The flag is kept as one bit in the element's shared m_iFlags.
				if( (m_iFlags & CASTElement.EState.DllImportModule) != 0 )
					return true;
				else
					return false;
			}
			set
			{
				if( value )
					m_iFlags |= EState.DllImportModule;
				else
					m_iFlags &= ~EState.DllImportModule;
			}
		}

		public override void Cleanup()
		{
		}

		public override CASTElement ResolveNames(CASTElement oParent, CASTClassDecl oOwnerClass, object oParams)
		{
			base.ResolveNames(oParent,oOwnerClass,oParams);

			if(m_strExternalSourceFile != null)
			{
				// The extension includes the dot and keeps its case, so "X.DLL" yields ".DLL",
				// which still matches ".dll" case-insensitively.
				string strExt = Path.GetExtension(m_strExternalSourceFile);

				/// if dll or exe then do import
				if( strExt.Equals(".dll",StringComparison.CurrentCultureIgnoreCase) ||
					strExt.Equals(".exe",StringComparison.CurrentCultureIgnoreCase) ||
					CompileUnit.C7File)
				{
					DllImport = true;
					if(ProcPrototypesExists)
					{
						foreach(CASTDeclaration oDecl in ProcPrototypes.Items)
						{
							if(oDecl.AttributesExists)
							{
								foreach(CASTAttribute oAttr in oDecl.Attributes)
								{
									if(oAttr.DotNetStyle)
										CError.Report(ErrorCode.ERR_WRONG_ATTRIB_SYNTAX,oAttr.Pos);
								}
							}
							if(oDecl is CASTProcedureDecl)
							{
								if(((CASTProcedureDecl)oDecl).ParametersExists)
								{
									foreach(CASTParameterDecl oParam in ((CASTProcedureDecl)oDecl).Parameters.Values)
									{
										if(oParam.AttributesExists)
										{
											foreach(CASTAttribute oAttr in oParam.Attributes)
											{
												if(oAttr.DotNetStyle)
													CError.Report(ErrorCode.ERR_WRONG_ATTRIB_SYNTAX,oAttr.Pos);
											}
										}
									}
								}
							}
						}
                    }
				}
				else if(CompileUnit.Modules.GetFile(CLexAnalyzer.GetID(m_strExternalSourceFile).NameUp) == null)
				{
					CError.Report(ErrorCode.ERR_WRONG_MODULE_FILE_NAME_EXTENSION,Pos,m_strExternalSourceFile);
				}
			}

			if(ProcPrototypesExists)
				ProcPrototypes.ResolveNames(this,oOwnerClass,m_strExternalSourceFile);

			return this;
		}

		public void CheckResolved()
		{
			if(ProcPrototypesExists)
			{
				string strModule;
				foreach(CASTDeclaration oDecl in this.ProcPrototypes.Items)
				{
					strModule = oDecl.GetDeclModule();
					if(!(oDecl is CASTProcedureDecl))
					{
						// Only procedure prototypes are valid inside a MODULE. Anything else is
						// reported as an unknown error.
						CError.Report(ErrorCode.ERR_UNKNOWN,oDecl.Pos);
					}
					else if(oDecl.ResolvedElement == null && 
							!((CASTProcedureDecl)oDecl).Delegate && 
							strModule == null &&
							!((CASTProcedureDecl)oDecl).DllImportDotNet)
					{
						// A prototype is reported only when it is unresolved, not a delegate, has
						// no declaring module and is not a .NET DLL import.
						CError.Report(ErrorCode.ERR_PROC_NOT_FOUND_IN_MODULE,oDecl.Pos,oDecl.FullName);
					}
				}
			}
		}
	}
}
