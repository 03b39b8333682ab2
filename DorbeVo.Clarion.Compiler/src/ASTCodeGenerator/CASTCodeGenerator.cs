/*
 * Turns a Clarion abstract syntax tree into a built .NET assembly. Process converts the tree into
 * a CodeDom unit and appends an internal support namespace holding the startup class, the
 * reference wrappers, the QUEUE FUNC compare adapters and the entry-point class. It writes that
 * unit as C# with the C# CodeDom provider, embeds any IMAGE resources, and runs an external C#
 * compiler through a response file, turning its output lines into Clarion errors. For
 * DLL-exporting libraries it collects the exported procedures before the tree is discarded and
 * passes them to DllExporter once the DLL exists. Wrappers and adapters registered through the Add
 * methods before the support namespace is built are emitted into it.
 */
#pragma warning disable 402
#pragma warning disable 5359
#pragma warning disable 219
#pragma warning disable 414
#pragma warning disable 168

using System;
using System.CodeDom.Compiler;
using System.CodeDom;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Resources;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;

using System.Diagnostics.CodeAnalysis;

using Clarion;
using Clarion.Controls.Reports;

using ClarionCompiler.AST;
using ClarionCompiler.DllExport;

namespace ClarionCompiler.ASTCodeGenerator
{
	public class CASTCodeGenerator
	{
		/// <summary>
		/// Each thread keeps its own generator. GetInstance returns null on a thread that has not
		/// called Create, and each Create replaces the previous instance for that thread.
		/// </summary>
		[ThreadStatic]
		private static CASTCodeGenerator m_Inst = null;

		/// <summary>
		/// Prefix of the generated global class names. GetClarionGlobalPrefix adds the escaped
		/// assembly name to it.
		/// </summary>
		public const string m_cGlobalClass	= "__CLA_ClarionGlobal_";
		/// <summary>
		/// Name of the class that holds the entry point, and the start of every adapter name. The
		/// /main switch in GenerateAssembly names this class inside the support namespace, so the
		/// two must stay in step.
		/// </summary>
		public const string m_Tag			= "__CLA_";
		public const string m_DelegateFieldName = "__CLA___delegate";
		public const string m_CompareName	= "__CLA___Compare";
		public const string m_QueDelegateName = "__QueDelegate";

		/// <summary>
		/// Used both as the suffix of the startup class name and as the name of its static method.
		/// </summary>
		public string m_strStartupPostfix = "_Startup";

		//
		//  Members
		//
		/// <summary>
		/// Is this a runnable Clarion program file
		/// </summary>
		private bool					m_bProgram;
		/// <summary>
		/// Pointer to abstract syntax tree compliation unit
		/// </summary>
		private CASTCompileUnit			m_ast;
		/// <summary>
		/// Compiler options
		/// </summary>
		private CompilerOptions			m_compOpt;
		/// <summary>
		/// Used to convert from an AST to CodeDom objects
		/// </summary>
		private CASTCompileUnitConverter m_conv;
		/// <summary>
		/// The name of the file to create, the C# output file
		/// </summary>
		private string					m_outCSharpFile;
		/// <summary>
		/// C# CodeDom provider
		/// </summary>
		private CodeDomProvider			m_provider;
		/// <summary>
		/// code compilation results
		/// </summary>
		private CompilerResults			m_cr;
		/// <summary>
		/// Do we have a library to generate?
		/// </summary>
		private bool					_LIBCreated = false;
		/// <summary>
		/// Do we need to export a dll?
		/// </summary>
		private bool					_ExportDll = false;
		/// <summary>
		/// Used to create a unique function name for QUEUE FUNC support based 
		/// off of the procedure signature
		/// </summary>
#pragma warning disable 0169
		private Hashtable				m_ArrWrappers = new Hashtable();
		/// <summary>
		/// Keys are the registered items and the values are only markers, so registering the same
		/// key twice keeps one entry.
		/// </summary>
		private Hashtable				m_ClassWrappers = new Hashtable();
		/// <summary>
		/// Maps a procedure parameter signature to an object array holding the adapter name and the
		/// first declaration seen with that signature.
		/// </summary>
		private Hashtable				m_QueFuncAdapters = new Hashtable();
		/// <summary>
		/// Counter appended to adapter names so that each adapter gets its own name within this
		/// generator.
		/// </summary>
		private int						m_nCou = 0;
		/// <summary>
		/// Collects the compiler's standard output line by line from the async output handler until
		/// CallCompiler parses it.
		/// </summary>
		private StringBuilder			compilerOutputText = new StringBuilder();

		/// <summary>
		/// Stores the tree and options, and derives the C# output name by appending ".cs" to the
		/// output file name.
		/// </summary>
		CASTCodeGenerator(CASTCompileUnit ast, CompilerOptions compOpt)
		{
			m_ast = ast;
			m_compOpt = compOpt;
			m_outCSharpFile = compOpt.outFileName + ".cs";

			//
			//  LIBSRC
			//
			if (m_compOpt.exportDll && !m_compOpt.compact && m_compOpt.target.ToUpperInvariant() == "LIBRARY" && m_ast.ASP == false)
			{
				// DLL export needs all four conditions: exportDll set, compact off, a LIBRARY
				// target (compared case-insensitively), and a tree that is not ASP.
				_ExportDll = true;
			}
			else
			{
				_ExportDll = false;
			}
		}

		/// <summary>
		/// Builds a generator and makes it the current instance for the calling thread.
		/// </summary>
		public static CASTCodeGenerator Create(CASTCompileUnit ast, CompilerOptions compOpt)
		{
			m_Inst = new CASTCodeGenerator(ast, compOpt);
			return m_Inst;
		}

		public static CASTCodeGenerator GetInstance()
		{
			return m_Inst;
		}
		/// <summary>
		/// For example, an output path ending in "App" gives "__CLA_ClarionGlobal_" followed by the
		/// escaped form of "App" as returned by CThreadSupport.GetEscAsmName.
		/// </summary>
		public string GetClarionGlobalPrefix()
		{
			return m_cGlobalClass + GetEscAssName();
		}

		/// <summary>
		/// Only the file-name part of outFileName is escaped; any directory part is dropped first.
		/// </summary>
		private string GetEscAssName()
		{
			return Clarion.RTL.CThreadSupport.GetEscAsmName(Path.GetFileName(m_compOpt.outFileName));
		}

		public bool NoLines
		{
			get{return m_compOpt.noLines;}
		}

		public CompilerResults GetCompilerResults()
		{
			return m_cr;
		}

		public CompilerOptions GetCompOpt()
		{
			return m_compOpt;
		}

		/// <summary>
		/// m_bProgram is copied from the converter inside Process, so this is false until Process
		/// has converted the tree. A LIBRARY or MODULE target, in any letter case, is never treated
		/// as a program.
		/// </summary>
		bool IsProgram()
		{
			return m_bProgram && 
				(m_compOpt.target.ToUpperInvariant() != "LIBRARY") && 
				(m_compOpt.target.ToUpperInvariant() != "MODULE");
		}

		/// <summary>
		/// Looks only at the first program module that has namespaces and only at that module's
		/// first namespace, qualifying each procedure with "namespace.GlobalClassName". A missing
		/// namespace or map ends the search with an empty list. A prototype is exported only when
		/// it is public, has attributes, has been resolved, is not a delegate or a .NET or legacy
		/// DLL import, and has a non-empty external name.
		/// </summary>
		DllExportCollection FillExportList(CASTCompileUnit ast)
		{
			DllExportCollection exportList = new DllExportCollection();

			foreach (CASTModule module in ast.Modules)
			{
				if (module.IsProgram && module.Namespaces.Items.Count > 0)
				{
					CASTNamespace ns = (CASTNamespace) module.Namespaces.Items[0];
					// do the export in the global class.

					if (ns == null || !ns.MapExists)
						break;

					string cName = ns.Name + "." + ns.GlobalClassName;

					foreach (CASTModuleDecl modDecl in ns.Map.Values)
					{
						if (!modDecl.ProcPrototypesExists)
							continue;

						foreach (CASTProcedureDecl procDecl in modDecl.ProcPrototypes.Items)
						{
							if (procDecl.AccessModifier == EAccessModifier.PUBLIC && 
											procDecl.AttributesExists && 
											procDecl.ResolvedElement != null &&
											!procDecl.Delegate &&
											!procDecl.DllImportDotNet &&
											!procDecl.DllImportLegacy &&
											!String.IsNullOrEmpty(procDecl.ExtName)
											)
							{
								exportList.AddProcedure(cName, 
										procDecl.Name, 
										procDecl.ExtName);
							}
						}
					
					}
					// we only look at the first module, all programs have one module
					break;
				}
			}
			return exportList;
		}

		public bool LIBCreated
		{
			get { return _LIBCreated; }
		}

		public bool ExportDll
		{
			get{return _ExportDll; }
		}

		/// <summary>
		/// Process the AST and produce CodeDom code, turn that into C# code
		///  Create the assembly
		/// </summary>
		public void Process()
		{
			// clear out our private data
			_LIBCreated = false;

			//
			//  Build the Code Document 
			//
			m_conv = new CASTCompileUnitConverter();
			// The conversion must happen before the tree is cleared below, because the converter
			// reads it.
			CodeCompileUnit ccu = m_conv.Convert(m_ast);

			DllExportCollection lExportList = null;
			if (ExportDll)
			{
				// The export list is read from the tree here, before Cleanup and the clearing
				// below empty it.
				lExportList = FillExportList(m_ast);
			}

			m_ast.Cleanup();

			// dispose of the AST
			m_ast.Modules.Clear();
			// The tree is released once everything needed from it has been taken. After this point
			// m_ast is null, so Process cannot be run a second time on the same generator.
			m_ast.Namespaces.Clear();
			m_ast.BuiltInClass = null;
			m_ast = null;

			
			
			ccu.AssemblyCustomAttributes.Add(new CodeAttributeDeclaration(new ClaCodeTypeReference("Clarion.ClaAssembly")));
			// The program flag comes from the converter and must be copied before m_conv is
			// dropped, because IsProgram and GenerateAssembly depend on it.
			m_bProgram = m_conv.m_bProgram;
		
			// Must run while m_conv is still set, because GenStartupClass reads the converter's
			// global classes.
			GenInternalSupportNS(ccu, m_conv.m_Main);
			m_conv = null;
			if (Clarion.CError.HasErrors())
				return;

			//
			//  Turn CodeDom into C# code
			//
			m_provider = new Microsoft.CSharp.CSharpCodeProvider();

			// A false result means no C# file was produced, and it stops the build before any
			// resources are generated or the compiler is run.
			if (!GenerateCSharp(ccu))
				return;
			ccu = null;

			// Must run before GenerateAssembly, which turns every entry that this adds to
			// m_compOpt.resources into a /resource switch.
			GenerateResources();

			//
			//  Create the assembly
			//
			if (!GenerateAssembly())
				return;

			
			if (ExportDll)
			{
				try
				{
					// Post-processes the built DLL at outFileName plus ".dll" using the export
					// list gathered earlier.
					CompilerErrorCollection errors = DllExporter.Process(lExportList, m_compOpt.outFileName + ".dll", m_compOpt.debug);
									
					if (errors != null && errors.HasErrors)
					{
						foreach (CompilerError error in errors)
						{
							// Exporter diagnostics are re-reported as Clarion errors or warnings
							// at the exporter's file, line and column.
							Clarion.CError.Report(error.ErrorText, new Clarion.CASTPosition(0, 0, error.Line, error.Column, error.FileName, new CASTPragma(error.Line, error.FileName)), error.IsWarning);
						}
					}
					else
					{
						// Set only when the exporter returns no errors. An exception from the
						// exporter is swallowed and leaves the flag false.
						_LIBCreated = true;
					}
				}
				catch
				{
				}
			}
		}

		/// <summary>
		/// Emits a public class named after the escaped assembly name plus "_Startup". Its static
		/// "_Startup" method calls __InitThreadSupport on every global class the converter
		/// produced, in Hashtable key order.
		/// </summary>
		private void GenStartupClass(CodeNamespace ns)
		{
			//adds INIT Startup method
			CodeTypeDeclaration type		= new CodeTypeDeclaration(GetEscAssName() + m_strStartupPostfix);
			type.Attributes					= MemberAttributes.Public;

			CodeMemberMethod method			= new CodeMemberMethod();
			
			method.Name						= m_strStartupPostfix;
			method.Attributes				= MemberAttributes.Final | MemberAttributes.Static | MemberAttributes.Public;
			
			Hashtable globals = m_conv.GetGlobals();
			foreach (string key in globals.Keys)
			{
				CodeTypeDeclaration classType = (CodeTypeDeclaration)globals[key];
				
				CodeTypeReferenceExpression doit = 
					new ClaCodeTypeReferenceExpression(key);

				CodeMethodInvokeExpression call		= new CodeMethodInvokeExpression(
					new CodeMethodReferenceExpression(doit, ("__InitThreadSupport")), 
					new CodeExpression[]{});

				method.Statements.Add(new CodeExpressionStatement(call));
			}
			
			type.Members.Add(method);
			ns.Types.Add(type);
		}

		/// <summary>
		/// Assembles the namespace Clarion.RTL.__CLA_InternalSupport in this order: the startup
		/// class, the class wrappers, the array wrappers, the QUEUE FUNC adapters and finally the
		/// entry-point holder. Null wrapper results are skipped.
		/// </summary>
		private void GenInternalSupportNS(CodeCompileUnit cu, CodeEntryPointMethod main)
		{
			// Create internal support namespace
			CodeNamespace ns = new CodeNamespace("Clarion.RTL.__CLA_InternalSupport");
			
			GenStartupClass(ns);
			ICollection classWrappers = GetClassWrappers();
			ICollection arrayWrappers = GetArrayWrappers();
			foreach (CASTClassDecl c in classWrappers)
			{
				CodeTypeDeclaration type = CASTReferenceWrapperSupport.GenClassWrapper(c);
				if (type != null)
					ns.Types.Add(type);
			}
			foreach (CASTType t in arrayWrappers)
			{
				CodeTypeDeclaration type = CASTReferenceWrapperSupport.GenArrayWrapper(t);
				if (type != null)
					ns.Types.Add(type);
			}
			//
			//  QUEUE FUNC Adapters
			//
			foreach(object[] o in GetAdapterList())
			{
				CodeTypeDeclaration type = 
					GenQueAdapter((string) o[0], (CASTProcedureDecl) o[1]);
				ns.Types.Add(type);
			}

			ns.Types.Add(GenClaTag(main));
			cu.Namespaces.Add(ns);
		}

		/// <summary>
		/// The entry-point class gets the converter's Main method when there is one, and is
		/// otherwise emitted empty.
		/// </summary>
		private CodeTypeDeclaration GenClaTag(CodeEntryPointMethod main)
		{
			CodeTypeDeclaration type = new CodeTypeDeclaration(CASTCodeGenerator.m_Tag);
			
			type.TypeAttributes = TypeAttributes.NestedAssembly;
			
			if (main != null)
				type.Members.Add(main);
			return type;
		}

		//
		//  QUEUE FUNC support
		//

		/// <summary>
		/// Create the adapter class that dispatches QUEUE FUNC compare calls
		/// </summary>
		/// <param name="name"></param>
		/// <param name="proc"></param>
		/// <returns></returns>
		CodeTypeDeclaration GenQueAdapter(string name, CASTProcedureDecl proc)
		{		
			//
			//  Generate a standard delegate declaration using the converter
			//
			CASTDelegateConverter conv = new CASTDelegateConverter(EDeclType.DT_CLASS, proc);
			CodeTypeDelegate del = conv.Convert();
			del.Name = m_QueDelegateName;
			del.Attributes = MemberAttributes.Public;
			del.TypeAttributes = TypeAttributes.Class | TypeAttributes.Public;
			//
			//  Create the Adapter wrapper class
			//
			CodeTypeDeclaration adapt = new CodeTypeDeclaration(name);
			adapt.TypeAttributes = TypeAttributes.NestedAssembly;

			adapt.Members.Add(del);				// class delegate type
			// The delegate is referenced by its simple name, which resolves to the nested delegate
			// inside this adapter class.
			CodeTypeReference delTR = new CodeTypeReference(m_QueDelegateName);
			CodeMemberField f = new CodeMemberField(delTR, m_DelegateFieldName);
			// A null target object makes the reference a bare field name, so the same expression
			// serves the assignment in the constructor and the invocation in Compare.
			CodeFieldReferenceExpression fieldRef = new CodeFieldReferenceExpression(
				null, m_DelegateFieldName);
			f.Attributes = MemberAttributes.Public;
			adapt.Members.Add(f);	// field of delegate type
			//
			//  Constructor to initialize the delegates in the adapter instance
			//
			CodeConstructor cons = new CodeConstructor();
			cons.Attributes = MemberAttributes.Public;
			cons.Parameters.Add(new CodeParameterDeclarationExpression(
				delTR, "deleg"));
			CodeArgumentReferenceExpression args = 
				new CodeArgumentReferenceExpression("deleg");
			
			cons.Statements.Add(new CodeAssignStatement(
				fieldRef, args));
			
			adapt.Members.Add(cons);

			//
			//  Generate the Compare method to dispatch on the instance
			//
			CodeMemberMethod comp = new CodeMemberMethod();
			comp.Name = m_CompareName;
			comp.Attributes = MemberAttributes.Public;
			comp.ReturnType = new ClaCodeTypeReference(typeof(int));
			comp.Parameters.Add(
				new CodeParameterDeclarationExpression(typeof(Object), "parm1"));
			comp.Parameters.Add(
				new CodeParameterDeclarationExpression(typeof(Object), "parm2"));
		    
			CodeExpression e1 = new CodeCastExpression(
				del.Parameters[0].Type,
				new CodeArgumentReferenceExpression("parm1"));
			CodeExpression e2 = new CodeCastExpression(
				del.Parameters[1].Type,
				new CodeArgumentReferenceExpression("parm2"));
			CodeDelegateInvokeExpression invoke =
				new CodeDelegateInvokeExpression(fieldRef, new CodeExpression[]{e1, e2});
			comp.Statements.Add(
				new CodeMethodReturnStatement(invoke));

			adapt.Members.Add(comp);
			return adapt; 
		}

		/// <summary>
		/// Delete a file used for compiling, or for outputting
		/// </summary>
		/// <param name="name"></param>
		/// <returns></returns>
		bool DeleteFile(string name)
		{
			try
			{
				File.Delete(name);
			}
			catch (DirectoryNotFoundException )
			{
				return true;
			}
			catch (Exception )
			{
				CError.Report(ErrorCode.CannotDeleteFile, name);
				return false;
			}
			return true;
		}

		/// <summary>
		/// Dynamic resources created for IMAGE based projects
		/// </summary>
		private void GenerateResources()
		{
			// A null image list means no IMAGE resources were gathered, and then no resource file
			// is written.
			ArrayList imageList = IMAGE.m_ImageList;
			
			if (imageList == null)
				return;

			string resourceName = "Clarion.IMAGE.resources";

			// Written into the current directory under a fixed name and then registered as an
			// embedded resource.
			ResourceWriter resWriter = new ResourceWriter(resourceName);

			// only add each resource once
			Hashtable distinctImages = new Hashtable();

			foreach (string imageName in imageList)
			{
				if (!distinctImages.Contains(imageName))
				{
					// Each image is loaded from its path, and the path itself becomes the resource
					// key, so a path listed twice is stored only once.
					Image image = Image.FromFile(imageName);
					resWriter.AddResource(imageName, image);
					distinctImages[imageName] = true;
				}
			}
			
            resWriter.Generate();
            resWriter.Close();

			// The null value means GenerateAssembly adds no ",name" suffix to this resource's
			// switch.
			m_compOpt.resources.Add(resourceName, null);
		}

		/// <summary>
		/// Generate C# file
		/// </summary>
		/// <returns></returns>
		bool GenerateCSharp(CodeCompileUnit cu)
		{
			//
			//  Turn CodeDom into C# code - use the C# runtime library to
			//   generate the code.  It is easier to debug, and this is
			//   just a stepping stone along the way
			//
			if (cu == null)
				return false;
			// The configured .cs name is cleared first even when a temporary file will be used
			// instead.
			if (!DeleteFile(m_outCSharpFile))
				return false;
			
			StreamWriter uStream;
			if (!m_compOpt.removeCSharpFile)
			{
				 uStream = new StreamWriter(m_outCSharpFile);
			}
			else
			{
				// With removeCSharpFile set, the C# goes to a temporary file, and GenerateAssembly
				// deletes that file after compiling.
				m_outCSharpFile = Path.GetTempFileName();
				 uStream = new StreamWriter(m_outCSharpFile);
			}

			uStream.AutoFlush = false;
			m_provider.GenerateCodeFromCompileUnit(cu, uStream, new CodeGeneratorOptions());
			uStream.Close();
			return true;
		}

		void GenerateClarion(CodeCompileUnit cu)
		{
			// Writes the CodeDom unit through CodeProvider with the CLAOLD option set to a fixed
			// file named CodeDOM.cln. Any generation exception is ignored and the stream is still
			// closed.
			CodeProvider p = new CodeProvider();
			StreamWriter stm = new StreamWriter("CodeDOM.cln");
			CodeGeneratorOptions opt = new CodeGeneratorOptions();
			opt["CLAOLD"] = true;
			
			try
			{
				p.GenerateCodeFromCompileUnit(cu, stm, opt);
			}
			catch (Exception )
			{
			}
			stm.Close();
		}

		/// <summary>
		/// Create the Clarion assembly from the C# code that we generate
		/// </summary>
		bool GenerateAssembly()
		{
			string outputName;
			bool bExe;

			// Output extension: ".exe" for a program, ".netmodule" for a MODULE target, and ".dll"
			// otherwise.
			if (IsProgram())
			{
				bExe = true;
				outputName = m_compOpt.outFileName + ".exe";
			}
			else
			{
				bExe = false;
				if (m_compOpt.target.ToUpperInvariant() == "MODULE")
				{
					outputName = m_compOpt.outFileName + ".netmodule";
				}
				else
				{
					outputName = m_compOpt.outFileName + ".dll";
				}
			}

			if (!DeleteFile(outputName))
				return false;

			string[] references = new string[m_compOpt.references.Count];
			int i = 0;
			// Any reference whose path contains "mscorlib" is left out and the array is shrunk to
			// the entries kept. For example, three references with one mscorlib path give an array
			// of length 2.
			foreach (string val in m_compOpt.references.Values)
			{
				if (!val.Contains("mscorlib"))
				{
					references[i] = val;
					i++;
				}
			}
			Array.Resize(ref references, i);
			
			CompilerParameters cp = new CompilerParameters(references, outputName, false);

			//
			//  Do not allow the compiler to pass /checked+, we need control over overflow
			//   checking in all cases for the three methods of unchecked math to function.
			//   We will pass in the overflow control in all dynamic expressions.
			//
			cp.CompilerOptions = " /checked-";
            if (m_compOpt.compact)
			{
				cp.CompilerOptions += " /noconfig /nostdlib";
            }

			// An EXE or WINEXE target without a program is built as a library. The option is
			// rewritten to "library" and a ProgramNotFound warning is reported.
			if (!m_bProgram && ((m_compOpt.target.ToUpperInvariant() == "EXE") || (m_compOpt.target.ToUpperInvariant() == "WINEXE")))
			{
				cp.CompilerOptions += " /target:library";
				m_compOpt.target = "library";
				CWarning.Report(ErrorCode.ProgramNotFound);
			}
			else
			{
				// Unknown targets also fall back to library with a warning. The appended /target
				// switch comes after the /t switch that CmdArgsFromParameters derives from
				// GenerateExecutable.
				switch(m_compOpt.target.ToLowerInvariant().Trim())
				{
					case "library" :
						cp.CompilerOptions += " /target:library";
						break;
					case "module" :
						cp.CompilerOptions += " /target:module";
						break;
					case "exe":
						cp.CompilerOptions += " /target:exe";
						break;
					case "winexe":
						cp.CompilerOptions += " /target:winexe";
						break;
					default:
						cp.CompilerOptions += " /target:library";
						CWarning.Report(ErrorCode.WarningUnknownProgramTarget, m_compOpt.target);
						m_compOpt.target = "library";
						break;
				}
			}

			cp.GenerateExecutable = bExe;

			if (m_compOpt.resources.Count > 0)
			{
				foreach (KeyValuePair<string, string> dict in m_compOpt.resources)
				{
					// Each resource becomes a quoted /resource switch, with ",value" added when a
					// value is given.
					cp.CompilerOptions += " /resource:\"" + dict.Key + "\"";
					if (!String.IsNullOrEmpty(dict.Value))
					{
						cp.CompilerOptions += "," + dict.Value;
					}
				}
			}

			if (m_compOpt.linkResources.Count > 0)
			{
				foreach (string res in m_compOpt.linkResources)
				{
					cp.CompilerOptions += " /linkresource:\"" + res + "\" ";
				}
			}

			if (m_compOpt.debug)
			{
				cp.CompilerOptions += " /debug+";
				if(m_compOpt.debugType.ToUpperInvariant() == "PDBONLY")
				{
					cp.CompilerOptions += " /debug:pdbonly";
				}
				else
				{
					cp.CompilerOptions += " /debug:full";
				}
				cp.IncludeDebugInformation = true;
			}
			else
			{
				cp.CompilerOptions += " /debug-";
				cp.IncludeDebugInformation = false;
			}

			// Defines DEBUG, TRACE or both for the generated code, depending on the two flags.
			if (m_compOpt.constDebug || m_compOpt.constTrace)
			{
				if (m_compOpt.constDebug && m_compOpt.constTrace)
					cp.CompilerOptions += " /d:DEBUG;TRACE";
				else if (m_compOpt.constDebug)
					cp.CompilerOptions += " /d:DEBUG";
				else
					cp.CompilerOptions += " /d:TRACE";
			}

			if (m_compOpt.optimize)
			{
				cp.CompilerOptions += " /o";
			}

			// The icon and Win32 resource switches are added only when the trimmed path exists;
			// otherwise a warning is reported and no switch is added.
			if (m_compOpt.iconFile != String.Empty)
			{
				if (File.Exists(m_compOpt.iconFile.Trim()))
					cp.CompilerOptions += " /win32icon:\"" + m_compOpt.iconFile.Trim() + "\"";
				else
				{
					CWarning.Report(ErrorCode.IconFileNotFound);
				}
			}

			if (m_compOpt.delaySign)
			{
				cp.CompilerOptions += " /delaysign+";
			}

			if (m_compOpt.docFileName != String.Empty)
			{
				cp.CompilerOptions += " /doc:\"" + m_compOpt.docFileName + "\"";
			}
	
			if (m_compOpt.keyFileName != String.Empty)
			{
				cp.CompilerOptions += " /keyfile:\"" + m_compOpt.keyFileName + "\"";
			}

			if (m_compOpt.win32ResFile != String.Empty)
			{
				if (File.Exists(m_compOpt.win32ResFile.Trim()))
					cp.CompilerOptions += " /win32res:\"" + m_compOpt.win32ResFile.Trim() + "\"";
				else
				{
					CWarning.Report(ErrorCode.ResourceFileNotFound);
				}
			}

			if (m_compOpt.platform != String.Empty)
			{
				// Matched without regard to case. Any other platform name is reported as a warning
				// and built as anycpu.
				switch(m_compOpt.platform.ToLowerInvariant().Trim())
				{
					case "x86":
						cp.CompilerOptions += " /platform:x86";
						break;
					case "itanium":
						cp.CompilerOptions += " /platform:Itanium";
						break;
					case "x64":
						cp.CompilerOptions += " /platform:x64";
						break;
					case "anycpu":
						cp.CompilerOptions += " /platform:anycpu";
						break;
					default:
						CWarning.Report(ErrorCode.WarningUnknownPlatform, m_compOpt.platform);
						cp.CompilerOptions += " /platform:anycpu";
						break;
				}
			}

			// The value is parsed as hexadecimal only to check it; the original string is what
			// gets passed on. For example, "400000" parses and is added, while "xyz" is silently
			// skipped. Programs never get a base address.
			if (!IsProgram() && m_compOpt.baseAddress != String.Empty)
			{
				int iBaseAddress;
				if (Int32.TryParse(m_compOpt.baseAddress, System.Globalization.NumberStyles.HexNumber, null, out iBaseAddress))
				{
					cp.CompilerOptions += " /baseaddress:" + m_compOpt.baseAddress;
				}
			}

			if (m_compOpt.fileAlign != String.Empty)
			{
				// Only 512, 1024, 2048, 4096 and 8192 are accepted. Any other value is reported as
				// a warning and adds no switch.
				switch (m_compOpt.fileAlign.Trim())
				{
					case "512":
						cp.CompilerOptions += " /filealign:512";
						break;
					case "1024":
						cp.CompilerOptions += " /filealign:1024";
						break;
					case "2048":
						cp.CompilerOptions += " /filealign:2048";
						break;
					case "4096":
						cp.CompilerOptions += " /filealign:4096";
						break;
					case "8192":
						cp.CompilerOptions += " /filealign:8192";
						break;
					default:
						CWarning.Report(ErrorCode.WarningIllegalAlignment, m_compOpt.fileAlign);
						break;
				}
			}

			if (bExe)
			{
				//Main Class have to be given if assembly has more that one main method
				cp.CompilerOptions += " /main:Clarion.RTL.__CLA_InternalSupport.__CLA_";
			}

			//
			//  Do the compilation
			//
			if (!m_compOpt.removeCSharpFile)
			{
				m_cr = CallCompiler(cp, m_outCSharpFile);
			}
			else
			{
				m_cr = CallCompiler(cp, m_outCSharpFile);
				// WE WANT TO DELETE THE CS file when we have finished, regardless of whether 
				// we have encountered errors!  We are generating it tempfile so that we know
				// it won't exist
				DeleteFile(m_outCSharpFile);
			}
			//
			//  Report C# errors
			//
			if (m_cr.Errors.Count > 0)
			{
				foreach(CompilerError err in m_cr.Errors)
				{
					if (err.ErrorNumber == "CS1703")
					{
						CError.Report(err.ErrorText,null, false, false, "CLA51703");
					}
					else if (err.ErrorNumber == "CS0433")
					{
						CError.Report(err.ErrorText,null, false, false, "CLA50433");
					}
					else if (err.ErrorNumber == "CS0012")
					{
						CError.Report(err.ErrorText,null, false, false, "CLA50012");
					}
					else if (err.ErrorNumber == "CS0234")
					{
						CError.Report(err.ErrorText,null, false, false, "CLA50234");
					}
					else if (err.ErrorNumber == "CS0591")
					{
						CError.Report(err.ErrorText,null, false, false, "CLA50591");
					}
					else if (err.ErrorNumber == "CS0695")
					{
						CError.Report(err.ErrorText,null, false, false, "CLA50695");
					}
					else if (err.ErrorNumber == "CS1566")
					{
						CError.Report(err.ErrorText,null, false, false, "CLA51566");
					}
					else if (!err.IsWarning)
					{
						CError.Report(err.ErrorText,null, false, false, err.ErrorNumber.Replace("CS", "CLA5"));
					}
				}
				return false;
			}
			return true;
		}

		/// <summary>
		/// Call C# compiler
		/// </summary>
		private CompilerResults CallCompiler(CompilerParameters cp, string m_outCSharpFile)
		{
			//
			//  Do the compilation
			//

			string args = CmdArgsFromParameters (cp) + " \"" + m_outCSharpFile + "\"";
			
			string responseFileArgs = GetResponseFileCmdArgs (cp, args);

			// call compiler
			Process compilerProcess = new Process ();

			compilerProcess.StartInfo.UseShellExecute = false;
			compilerProcess.StartInfo.RedirectStandardOutput = true;
			compilerProcess.OutputDataReceived += new DataReceivedEventHandler (CompilerDataReceivedEventHandler);
			compilerProcess.StartInfo.FileName = GeneratePathToCompiler();
			compilerProcess.StartInfo.Arguments = responseFileArgs;
			compilerProcess.StartInfo.CreateNoWindow = true;
			compilerProcess.Start ();
			compilerProcess.BeginOutputReadLine();
			// The parameterless WaitForExit also waits for redirected async output to finish, so
			// the buffer is complete before it is parsed below.
			compilerProcess.WaitForExit ();

			CompilerResults cr = new CompilerResults (cp.TempFiles);

			String outputLine;
			StringReader outputReader = new StringReader(compilerOutputText.ToString());
			do
			{
				outputLine = outputReader.ReadLine();
				if (outputLine != null)
				{
					cr.Output.Add(outputLine);
					ProcessCompilerOutputLine(cr, outputLine);
				}
			}
			while (outputLine != null);

			//
			// If the compiler failed, remove any assembly it may have left behind.
			//
			if (compilerProcess.ExitCode != 0) {
				try {
				  File.Delete (cp.OutputAssembly);
				}
				catch {
				}
			}

			cp.TempFiles.Delete();

			cr.PathToAssembly = cp.OutputAssembly;

			return cr;
   		}


		/// <summary>
		/// The final null Data event marks the end of the stream and is not stored.
		/// </summary>
		private void CompilerDataReceivedEventHandler(object sender, DataReceivedEventArgs e)
		{
			if (e.Data != null)
				compilerOutputText.AppendLine(e.Data);
		}
		
		//
		//  Process errors from the csc compiler results
		//
		//  regex taken from csharpcodeprovider msdn
		//
		static Regex errorReg = new Regex(@"(^([^(]+)(\(([0-9]+),([0-9]+)\))?: )?(error|warning) ([A-Z]+[0-9]+) ?: (.*)", RegexOptions.Compiled);

		private static void ProcessCompilerOutputLine (CompilerResults results, string line) {
			Match match = errorReg.Match (line);

			if (match.Success)
			{
				CompilerError ce = new CompilerError ();
				if (match.Groups[3].Success) {
					ce.FileName = match.Groups[2].Value;
					ce.Line = int.Parse(match.Groups[4].Value, CultureInfo.InvariantCulture);
					ce.Column = int.Parse(match.Groups[5].Value, CultureInfo.InvariantCulture);
				}

				if (string.Compare (match.Groups[6].Value, "warning", StringComparison.OrdinalIgnoreCase) == 0) {
					return;
				}
				ce.ErrorNumber = match.Groups[7].Value;
				ce.ErrorText = match.Groups[8].Value;

				results.Errors.Add (ce);
			}
		}
		
		private static string GeneratePathToCompiler ()
		{
			// The appSettings key CSharpCompiler of the host program names the C# compiler to run
			// (e.g. Mono's mcs); without it the .NET Framework 4.0 csc.exe is looked up.
			string pathToSetting = System.Configuration.ConfigurationManager.AppSettings["CSharpCompiler"];
			// A non-empty CSharpCompiler setting is returned as it is, with no check that the file
			// exists.
			if (!String.IsNullOrEmpty(pathToSetting))
				return pathToSetting;
			// Otherwise the compiler is the .NET Framework 4.0 csc.exe, whatever framework the tool
			// itself runs on. If it is not installed, a plain Exception is thrown.
			string pathToCompiler = Microsoft.Build.Utilities.ToolLocationHelper.GetPathToDotNetFrameworkFile("Csc.exe", Microsoft.Build.Utilities.TargetDotNetFrameworkVersion.Version40);
			if (pathToCompiler == null) 
			{
				throw new Exception("Framework not found");
			}
			return pathToCompiler;
		}

		

		/// <summary>
		/// Builds the switches from the CompilerParameters properties, with every path quoted.
		/// CompilerOptions is appended last, so the switches collected in GenerateAssembly come
		/// after the derived /t, /debug and /optimize flags.
		/// </summary>
		private static string CmdArgsFromParameters (CompilerParameters options)
		{
			StringBuilder sb = new StringBuilder (128);

			if (options.GenerateExecutable) 
			{
				sb.Append ("/t:exe ");
				if (options.MainClass != null && options.MainClass.Length > 0) 
				{
					sb.Append ("/main:");
					sb.Append (options.MainClass);
					sb.Append (" ");
				}
			}
			else
			{
				sb.Append ("/t:library ");
			}

			sb.Append ("/utf8output ");

			foreach (string s in options.ReferencedAssemblies)
			{
				sb.Append ("/R:");
				sb.Append ("\"");
				sb.Append (s);
				sb.Append ("\"");
				sb.Append (" ");
			}

			sb.Append ("/out:");
			sb.Append ("\"");
			sb.Append (options.OutputAssembly);
			sb.Append ("\"");
			sb.Append (" ");

			if (options.IncludeDebugInformation) 
			{
				sb.Append ("/D:DEBUG ");
				sb.Append ("/debug+ ");
				sb.Append ("/optimize- ");
			}
			else
			{
				sb.Append ("/debug- ");
				sb.Append ("/optimize+ ");
			}

			if (options.Win32Resource != null) 
			{
				sb.Append ("/win32res:\"" + options.Win32Resource + "\" ");
			}
			foreach (string res in options.EmbeddedResources)
			{
				sb.Append ("/res:\"");
				sb.Append (res);
				sb.Append ("\" ");
			}
			foreach (string res in options.LinkedResources) 
			{
				sb.Append ("/linkres:\"");
				sb.Append (res);
				sb.Append ("\" ");
			}
			if (options.TreatWarningsAsErrors) 
			{
				sb.Append ("/warnaserror ");
			}
			if (options.WarningLevel >= 0) 
			{
				sb.Append ("/w:" + options.WarningLevel + " ");
			}
			if (options.CompilerOptions != null) 
			{
				sb.Append (options.CompilerOptions + " ");
			}

			return sb.ToString ();
		}

		private static string GetResponseFileCmdArgs (CompilerParameters options, string cmdArgs) 
		{
			// The file is created through TempFiles, so the TempFiles.Delete call in CallCompiler
			// removes it.
			string responseFileName = options.TempFiles.AddExtension ("cmdline");
			Stream responseFileStream = new FileStream (responseFileName, FileMode.Create, FileAccess.Write, FileShare.Read);

			try
			{
				using (StreamWriter responseFile = new StreamWriter (responseFileStream, Encoding.UTF8)) 
				{
					responseFile.Write (cmdArgs);
					responseFile.Flush ();
				}
			} 
			finally
			{
				responseFileStream.Close ();
			}

			// The compiler receives only these switches and reads everything else from the
			// response file.
			return "/noconfig /fullpaths @\"" + responseFileName + "\"";
		}

		public void AddArrayWrapper(CASTType tp)
		{
			m_ArrWrappers[tp] = true;
		}

		public void AddClassWrapper(CASTClassDecl cls)
		{
			m_ClassWrappers[cls] = true;
		}

		/// <summary>
		/// Adapters are shared by parameter signature: a second procedure with the same signature
		/// gets the first adapter's name back, and no new adapter is generated for it.
		/// </summary>
		public string AddQueFunc(CASTProcedureDecl decl)
		{
			string sig = decl.GetParamSignature();

			if (m_QueFuncAdapters.Contains(sig))
			{
				return (string) ((object[]) m_QueFuncAdapters[sig])[0];
			}
			string name = GenAdapterName(decl);

			m_QueFuncAdapters[sig] = new object[]{name, decl};
		
			return name;

		}
		string GenAdapterName(CASTProcedureDecl decl)
		{
			// For example, Orig_Name "Cmp" with the counter at 0 gives
			// "__CLA___Adapter_Cmp___ID0", and the counter then moves to 1.
			string ret = CASTCodeGenerator.m_Tag + "__Adapter_" + decl.Orig_Name + "___ID" + m_nCou;
			m_nCou++;
			return ret;
		}

		ICollection GetAdapterList()
		{
			// Each value is an object array holding the adapter name and the procedure
			// declaration, which GenInternalSupportNS casts back to those types.
			return m_QueFuncAdapters.Values;
		}

		public ICollection GetArrayWrappers()
		{
			return m_ArrWrappers.Keys;
		}

		public ICollection GetClassWrappers()
		{
			return m_ClassWrappers.Keys;
		}
	}

}
