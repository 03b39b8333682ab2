using System;
using System.IO;
using System.Text;
using System.Collections.Generic;
using System.CodeDom;
using System.CodeDom.Compiler;
using Clarion;

namespace ClarionCompiler
{
	/// <summary>
	/// Each CodeDOM entry point reduces its input to file names or source strings plus an argument
	/// array. It then calls CompileFilesAndSources with both the command-line flag and the ASP flag
	/// set to true.
	/// </summary>
	public class Compiler : ICodeCompiler
	{
		/// <summary>
		/// Writes the code model to a new temp .cln file (sources must end in .cln or .clw) as
		/// source text and returns its path. The file is not deleted here.
		/// </summary>
		string GenFile(CodeCompileUnit unit)
		{
			ClarionCodeGenerator g = new ClarionCodeGenerator();
            // Path.GetRandomFileName gives a random name with a random extension; ChangeExtension
            // swaps that extension for .cln, and the name is placed in the user's temp folder.
            string strInFile = Path.Combine(Path.GetTempPath(), Path.ChangeExtension(Path.GetRandomFileName(), ".cln"));
			StreamWriter sw = new StreamWriter(strInFile);
			((ICodeGenerator)g).GenerateCodeFromCompileUnit( unit, sw, new CodeGeneratorOptions() );
			sw.Close();
			return strInFile;
		}

        #region ICodeCompiler Members

		CompilerResults ICodeCompiler.CompileAssemblyFromDom(CompilerParameters options, CodeCompileUnit compilationUnit)
		{
			// The generated file then takes the same route as a caller-supplied file, so DOM
			// compiles and file compiles share one option-building and parsing path.
			string strInFile = GenFile(compilationUnit);
			return ((ICodeCompiler)this).CompileAssemblyFromFile(options, strInFile);
		}

        CompilerResults ICodeCompiler.CompileAssemblyFromDomBatch(CompilerParameters options, CodeCompileUnit[] compilationUnits)
        {
            // Each unit gets its own temporary file, in array order. With an empty array, only
            // switches reach the parser, and it ends with the no-input-files message, or with help
            // if options is also null.
            System.Collections.ArrayList files = new System.Collections.ArrayList();
            foreach (CodeCompileUnit ccu in compilationUnits)
            {
                files.Add(GenFile(ccu));
            }
            // ToArray(typeof(string)) turns the untyped ArrayList into the string array that the
            // file batch method expects.
            string[] filesarr = (string[])files.ToArray(typeof(string));
            return ((ICodeCompiler)this).CompileAssemblyFromFileBatch(options, filesarr);
        }

        CompilerResults ICodeCompiler.CompileAssemblyFromFile(CompilerParameters options, string fileName)
        {
            // The file name is placed ahead of every switch. CompileFilesAndSources depends on
            // this: it treats every argument before the first recognised switch as an input file.
            return CompileFilesAndSources(CompilerParametersToCompilerString(options, new string[] { fileName }), null, true, true);
        }

        CompilerResults ICodeCompiler.CompileAssemblyFromFileBatch(CompilerParameters options, string[] fileNames)
        {
            return CompileFilesAndSources(CompilerParametersToCompilerString(options, fileNames), null, true, true);
        }

        CompilerResults ICodeCompiler.CompileAssemblyFromSource(CompilerParameters options, string source)
        {
            // No file names are passed, so the argument array holds only switches and the source
            // text travels separately. The non-null sources array keeps CompileFilesAndSources out
            // of the help screen even when options is null and the argument array is empty.
            return CompileFilesAndSources(CompilerParametersToCompilerString(options, null), new string[] { source }, true, true);
        }

        CompilerResults ICodeCompiler.CompileAssemblyFromSourceBatch(CompilerParameters options, string[] sources)
        {
            // Same as the single-source form; each string in sources is compiled together in one
            // run.
            return CompileFilesAndSources(CompilerParametersToCompilerString(options, null), sources, true, true);
        }

        #endregion

        /// <summary>
        /// Builds arguments in the syntax that CompileFilesAndSources parses: the given file names
        /// first, unchanged, then one entry per option. A null options yields only the file names,
        /// and a null file list yields only the switches. Neither null produces a null result.
        /// </summary>
        internal String[] CompilerParametersToCompilerString(CompilerParameters options, String[] commandLineString)
        {
            List<String> cmds = new List<string>();
            if (commandLineString != null)
            {
                foreach (String str in commandLineString)
                {
                    cmds.Add(str);
                }
            }

            if (options != null)
            {

                bool delaySignReferences = false;     //References System.Windows.Forms
                StringBuilder sb = new StringBuilder();
                // All references go into one /r: argument as a comma-separated list of quoted
                // paths, for example /r:"a.dll","b.dll". The parser later splits on commas and
                // trims the quotes off again.
                if (options.ReferencedAssemblies != null && options.ReferencedAssemblies.Count > 0)
                {
                    sb.Append("/r:");
                    foreach (String str in options.ReferencedAssemblies)
                    {
                        sb.Append("\"");
                        sb.Append(str);

                        // The flag is set once any reference path contains
                        // System.Windows.Forms.dll. Later it selects a Windows executable target
                        // instead of a console one.
                        if (!delaySignReferences && str.Contains("System.Windows.Forms.dll")) { delaySignReferences = true; }

                        sb.Append("\"");
                        sb.Append(",");
                    }
                    // ToString(0, Length - 1) drops the trailing comma left by the loop. The
                    // builder is then emptied because the resource lists below reuse it.
                    cmds.Add(sb.ToString(0, sb.Length - 1));
                    sb.Remove(0, sb.Length);
                }

                if (options.OutputAssembly != null && options.OutputAssembly.Trim() != String.Empty)
                {
                    // OutputAssembly names the file; /out: takes it without the extension it adds.
                    string outName = options.OutputAssembly.Trim();
                    // Only the extension that matches the target is removed, ignoring case. For
                    // example, "app.exe" with GenerateExecutable set becomes /out:"app", while
                    // "app.dll" in that case keeps its extension.
                    if (outName.EndsWith(options.GenerateExecutable ? ".exe" : ".dll", StringComparison.OrdinalIgnoreCase))
                        outName = outName.Substring(0, outName.Length - 4);
                    cmds.Add("/out:\"" + outName + "\"");
                }

                // A library target is chosen whenever GenerateExecutable is false, whatever the
                // Windows Forms flag says.
                if (options.GenerateExecutable)
                {
                    if (delaySignReferences)
                    {
                        cmds.Add("/target:winexe");
                    }
                    else
                    {
                        cmds.Add("/target:exe");
                    }
                }
                else
                {
                    cmds.Add("/target:library");
                }

                if (options.IncludeDebugInformation)
                {
                    // Both switches are passed. The parser turns /debug+ into debug output, which
                    // also sets the unit's DebugMode, and /debug:Full into the debug type string.
                    cmds.Add("/debug+");
                    cmds.Add("/debug:Full");
                }

                // /nowarn is added when warnings are not to be treated as errors. The parser then
                // turns warning reporting off for the whole compile.
                if (!options.TreatWarningsAsErrors)
                {
                    cmds.Add("/nowarn");
                }

                if (options.EmbeddedResources != null && options.EmbeddedResources.Count > 0)
                {
                    // Embedded resources are joined the same way as references. The parser splits
                    // this list on commas, and then each entry on its first semicolon.
                    sb.Append("/res:");
                    foreach (String str in options.EmbeddedResources)
                    {
                        sb.Append("\"");
                        sb.Append(str);
                        sb.Append("\"");
                        sb.Append(",");
                    }
                    cmds.Add(sb.ToString(0, sb.Length - 1));
                    sb.Remove(0, sb.Length);
                }

                if (options.LinkedResources != null && options.LinkedResources.Count > 0)
                {
                    // Linked resources are joined the same way. The parser splits them on both
                    // commas and semicolons.
                    sb.Append("/lres:");
                    foreach (String str in options.LinkedResources)
                    {
                        sb.Append("\"");
                        sb.Append(str);
                        sb.Append("\"");
                        sb.Append(",");
                    }
                    cmds.Add(sb.ToString(0, sb.Length - 1));
                    sb.Remove(0, sb.Length);
                }

                if (options.Win32Resource != null && options.Win32Resource.Trim() != String.Empty)
                {
                    // The Win32 resource path is added after trimming but without quotes.
                    cmds.Add("/win32res:" + options.Win32Resource.Trim());
                }

                if (options.CompilerOptions != null && options.CompilerOptions.Trim() != String.Empty)
                {
                    // Free-form CompilerOptions are split on single spaces, and each non-blank
                    // piece becomes its own argument, so a value containing a space arrives as
                    // several arguments. These come last, and the parser assigns scalar switches
                    // such as /target: or /out: in order, so a user value here overrides the
                    // generated one.
                    foreach (String str in options.CompilerOptions.Split(' '))
                    {
                        if (str.Trim().Length > 0) cmds.Add(str.Trim());
                    }
                }
            }  // null options

            return cmds.ToArray();
		}

        public Compiler()
        {
            // The resolve handler is static and holds no state. Each new Compiler adds another
            // subscription to this process-wide event.
            AppDomain.CurrentDomain.AssemblyResolve += new ResolveEventHandler(CurrentDomain_AssemblyResolve);
        }

        /// <summary>
        /// Answers load requests for three runtime assemblies by reading the matching DLL from the
        /// application base directory. For any other name it returns null.
        /// </summary>
        static System.Reflection.Assembly CurrentDomain_AssemblyResolve(object sender, ResolveEventArgs args)
        {
            string baseDir = AppDomain.CurrentDomain.BaseDirectory;

            // Names are matched by case-insensitive substring, so this branch is reached both by a
            // full display name and by a request that names the file, as long as it contains this
            // text.
            if (args.Name.ToLowerInvariant().Contains("dorbevo.clarion.fileio"))
            {
                // GetAssemblyName reads the assembly identity from the file without loading it
                // into the domain.
                System.Reflection.AssemblyName asmName = System.Reflection.AssemblyName.GetAssemblyName(baseDir + @"DorbeVo.Clarion.FileIO.dll");
                if (asmName != null)
                {
                    // An exact full-name match loads the assembly. Otherwise the request is
                    // compared, ignoring case, with the file name of the assembly's CodeBase,
                    // which covers requests such as "DorbeVo.Clarion.FileIO.dll".
                    if (args.Name == asmName.FullName)
                    {
                        return AppDomain.CurrentDomain.Load(asmName);
                    }
                    // An exception from the CodeBase comparison is swallowed, so the handler falls
                    // through to return null.
                    try
                    {
                        if (args.Name.ToLowerInvariant() == Path.GetFileName(asmName.CodeBase).ToLowerInvariant())
                        {
                            return AppDomain.CurrentDomain.Load(asmName);
                        }
                    }
                    catch (Exception)
                    {
                    }
                }
            }
            else if (args.Name.ToLowerInvariant().Contains("dorbevo.clarion.runtime.classes"))
            {
                // Same two-step match as the FileIO branch: exact full name first, then the
                // CodeBase file name, against DorbeVo.Clarion.Runtime.Classes.dll.
                System.Reflection.AssemblyName asmName = System.Reflection.AssemblyName.GetAssemblyName(baseDir + @"DorbeVo.Clarion.Runtime.Classes.dll");
                if (asmName != null)
                {
                    if (args.Name == asmName.FullName)
                    {
                        return AppDomain.CurrentDomain.Load(asmName);
                    }
                    try
                    {
                        if (args.Name.ToLowerInvariant() == Path.GetFileName(asmName.CodeBase).ToLowerInvariant())
                        {
                            return AppDomain.CurrentDomain.Load(asmName);
                        }
                    }
                    catch (Exception)
                    {
                    }
                }
            }
            else if (args.Name.ToLowerInvariant().Contains("dorbevo.clarion.runtime.procedures"))
            {
                // Same two-step match, against DorbeVo.Clarion.Runtime.Procedures.dll.
                System.Reflection.AssemblyName asmName = System.Reflection.AssemblyName.GetAssemblyName(baseDir + @"DorbeVo.Clarion.Runtime.Procedures.dll");
                if (asmName != null)
                {
                    if (args.Name == asmName.FullName)
                    {
                        return AppDomain.CurrentDomain.Load(asmName);
                    }
                    try
                    {
                        if (args.Name.ToLowerInvariant() == Path.GetFileName(asmName.CodeBase).ToLowerInvariant())
                        {
                            return AppDomain.CurrentDomain.Load(asmName);
                        }
                    }
                    catch (Exception)
                    {
                    }
                }
            }

            // Null tells the runtime that this handler could not supply the assembly, so
            // resolution carries on with other handlers or fails as usual.
            return null;
        }

		/// <summary>
		/// Prints the logo and the usage text to the console, writes out any recorded errors, and
		/// returns an empty CompilerResults, so callers get a non-null result with nothing built.
		/// </summary>
		static CompilerResults ShowHelp( bool bCommandLine )
		{

                ShowLogo();

	          OutString("Usage:");
	          OutString("");
	          OutString("CLC /help");
	          OutString("CLC <infiles> [options]");
	          OutString("");
	          OutString("/help                   Display this usage message (short form: /?)");
	          OutString("<infiles>               List of Clarion.Net files separated with blanks");
	          OutString("[options]               List of Clarion.Net compiler options (see below)");
	          OutString("");

	          OutString("");
	          OutString("Options:");
	          OutString("                        - OUTPUT FILES -");
	          // The name is given without an extension, which matches how
	          // CompilerParametersToCompilerString strips .exe or .dll from OutputAssembly.
	          OutString("/out:<file>             Target assembly file name without extension");
	          OutString("/target:exe             Build a console executable (default; short form: /t:exe)");
	          OutString("/target:winexe          Build a Windows executable (short form: /t:winexe)");
	          OutString("/target:library         Build a library (short form: /t:library)");
	          OutString("/target:module          Build a module that can be added to another assembly");
	          OutString("                        (short form: /t:module)");
	          OutString("/compact                Build a Compact Framwork-compatible assembly");
	          OutString("/delaysign[+|-]         Delay-sign the assembly using only the public portion of");
	          OutString("                        the strong name key");
	          OutString("/doc:<file>             XML Documentation file to generate");
	          OutString("/keyfile:<file>         Specify a strong name key file");
	          OutString("/platform:<string>      Limit which platforms this code can run on: x86, Itanium,");
	          OutString("                        x64, or anycpu. The default is anycpu.");
	          OutString("");

	          OutString("                        - INPUT FILES -");
	          OutString("/reference:<file list>  Reference metadata from the specified assembly files");
	          OutString("                        separated with commas (short form: /r)");
	          // Under /noautoref, CompileFilesAndSources checks that the runtime and System
	          // assemblies listed here were supplied through /reference. It demands
	          // System.Windows.Forms only when /catchall is given.
	          OutString("                        The following assemblies are referenced by default:");
	          OutString("                          System.dll, System.Data.dll, System.Windows.Forms.dll,");
	          OutString("                          System.XML.dll, ");
	          OutString("                          DorbeVo.Clarion.FileIO.dll,");
	          OutString("                          DorbeVo.Clarion.Runtime.Procedures.dll,");
	          OutString("                          DorbeVo.Clarion.Runtime.Classes.dll");
	          OutString("/noautoref              Suppress the reference to the default assemblies.");
              OutString("                        Only the referenced assemblies thru /reference or /R will be used.");
	          OutString("/netdrv[+|-]            Add run-time support for .Net drivers (if omitted default is OFF)");
	          OutString("");


	          OutString("                        - RESOURCES -");
	          OutString("/win32res:<file>        Specify a Win32 resource file (.res)");
	          OutString("/icon:<file>            Use this icon for the output");
	          OutString("/res:<file list>        Embed the specified resources separated with commas");
	          OutString("/lres:<file list>       Link the specified resources (separated with commas) to this");
	          OutString("                        assembly");
	          OutString("");

	          OutString("                        - CODE GENERATION -");
	          OutString("/debug[+|-]             Emit debugging information");
	          OutString("/debug:[full|pdbonly]   Specify debugging type ('full' is default, and enables");
	          OutString("                        attaching a debugger to a running program)");
	          OutString("/opt[+|-]               Enable optimizations");
	          OutString("/catchall               Generate Clarion.Net exception handler");
	          OutString("");

	          OutString("                        - MISCELLANEOUS -");
	          OutString("/d:debug                Define DEBUG constant");
	          OutString("/d:trace                Define TRACE constant");
	          OutString("/nowarn                 Suppress compiler warnings");
	          OutString("/equates:<equates list> Define external equates (short form: /e)");
	          OutString("                        <equates list> is a semicolon separated list of equates that");
	          OutString("                        could be in form of Name or Name=>Value, where Name - valid");
	          OutString("                        equate name, Value - on (means equal 1), off (means equal 0)");
	          OutString("                        or integer constant. If Value is omitted equate will be equal 1");
	          OutString("/baseaddress:<address>  Base address for the library to be built (hexadecimal)");
	          OutString("/filealign:<n>          Specify the alignment used for output file sections");
	          OutString("/inc:<dir list>         Specify additional directories (separated with commas) to");
	          OutString("                        search included files");
	          OutString("/red:<path>             Specify directory for redirection file");
	          OutString("@<response file>        Read response file containing compiler options. Each key or");
	          OutString("                        parameter must be in a separate line. It is possible to");
	          OutString("                        mix other options and response file in one command line");
               OutString("/exportDll              Export the Global Named procedures and generate the Claeion Win32 .LIB");

            // Errors are written out even on the help path, since CError was already initialized
            // for this compile.
            Clarion.CError.LogoutErrors(bCommandLine);

            return new CompilerResults(null);
		}

		/// <summary>
		/// Reached when neither input files nor source strings remain after parsing. It prints the
		/// logo and the no-input message and returns an empty result.
		/// </summary>
		static CompilerResults ShowCommandLineArgsError( bool bCommandLine )
		{
			ShowLogo();

			OutString( CError.GetErrMsg(ErrorCode.NoInputFiles) );

			CError.LogoutErrors(bCommandLine);
			
			return new CompilerResults(null);
		}


		static void ShowLogo()
		{
            System.Reflection.Assembly objAssembly = typeof(ClarionCompiler.Compiler).Assembly;
            System.Reflection.AssemblyName asmName = new System.Reflection.AssemblyName(objAssembly.FullName);
			
			string strVersion = String.Empty;
            if (asmName.Version.Major != -1)
            {
                strVersion += asmName.Version.Major.ToString();
            }				
            if (asmName.Version.Minor != -1)
            {
                strVersion += "." + asmName.Version.Minor.ToString();
            }				
            if (asmName.Version.Build != -1)
            {
                strVersion += "." + asmName.Version.Build.ToString();
            }				
            if (asmName.Version.Revision != -1)
            {
                strVersion += "." + asmName.Version.Revision.ToString();
            }
            if (strVersion == String.Empty)
            {
                strVersion = "1.0";
            }
			
			OutString( "Clarion.NET Compiler version " + strVersion );

			string strCopyright = "Copyright DorbeVo";
            object[] arrAttrs = objAssembly.GetCustomAttributes(typeof(System.Reflection.AssemblyCopyrightAttribute), true);
            if (arrAttrs.Length > 0)
            {
                strCopyright = ((System.Reflection.AssemblyCopyrightAttribute)arrAttrs[0]).Copyright;
            }				
			OutString( strCopyright + ", All Rights Reserved." );

			OutString("");
		}


        enum EKeys
        {
            K_NA, K_LOAD, K_LOADSYS, K_RES, K_LRES, K_INC
        }

        /// <summary>
        /// Runs one complete compile. args holds input files followed by switches, and sources
        /// holds in-memory source text or null. bCommandLine goes to error logging and to the
        /// compile unit, while bASP only sets the unit's ASP flag. It returns an empty result for
        /// help, argument or reference errors, CError's results when a stage fails, and otherwise
        /// the generator's results with CError entries placed first.
        /// </summary>
        public CompilerResults CompileFilesAndSources(String[] args, string[] sources, bool bCommandLine, bool bASP)
        {
            // Error state is static and shared, so it is reset before anything can report.
            // Otherwise errors left over from an earlier compile would fail this one.
            CError.Initialize();
            Clarion.Controls.Reports.IMAGE.m_ImageList = null; // reinitialize after compile to free old UImages

            // bCode and bData are not changed below, so the unit always gets NoCode and NoData
            // false. bC7File becomes true only on /debug+.
            bool bCode = false;
            bool bData = false;
            bool bC7File = false;

		    // With no arguments and no sources there is nothing to compile, so help is shown.
		    if( args.Length == 0 && sources == null )
		    {
			    return ShowHelp(bCommandLine);
		    }

		    if( args.Length == 1 )
		    {
			    // Only a lone argument is checked here. "/?" must match exactly and "/help"
			    // ignores case. Either one next to other arguments falls through to the
			    // unknown-option check.
			    if( args[0] == "/?" || args[0].ToLowerInvariant() == "/help" )
			    {
				    return ShowHelp(bCommandLine);
			    }
		    }

            // nFilesEnd starts at the array length, so an argument list with no switches is all
            // files. The first recognised switch lowers it to its own index and clears bFiles;
            // after that, any plain argument is rejected. Example: ["a.cln", "b.clw", "/t:exe",
            // "/nowarn"] gives nFilesEnd 2 and the files a.cln and b.clw.
            int nFilesEnd = args.Length;
            bool bFiles = true;         //Look for Source Files when true stop looking when false
            bool bNoRefDefault = false;
            CompilerOptions Options = new CompilerOptions();
            System.Collections.ArrayList refasms = new System.Collections.ArrayList();
            for (int i = 0; i < args.Length; i++)
            {
                // Switch names are matched on an upper-cased copy, so matching ignores case.
                // Values are cut from the original args[i], so paths and names keep their case.
                String sArg = args[i].ToUpperInvariant();
                if (sArg.StartsWith("/OUT:"))
                {
                    if (bFiles)
                    {
                        nFilesEnd = i;
                        bFiles = false;
                    }
                    // The length test rejects a bare "/out:" of five characters. Spaces and quotes
                    // are trimmed from the value, which undoes the quoting added by
                    // CompilerParametersToCompilerString.
                    if (args[i].Length > 5)
                    {
                        Options.outFileName = args[i].Substring(5).Trim(' ', '"');
                    }
                    else
                    {
                        // A reported error does not stop the loop. All such errors are checked
                        // together only after references are loaded and the redirection and driver
                        // lookups are done.
                        CError.Report(ErrorCode.no_output_file);
                    }
                }
                else if (sArg.StartsWith("/T:") ||
                    sArg.StartsWith("/TARGET:"))
                {
                    if (bFiles)
                    {
                        nFilesEnd = i;
                        bFiles = false;
                    }
                    // The value starts after whichever prefix was used: 3 characters for "/T:" and
                    // 8 for "/TARGET:". Unlike most path values, it is not trimmed of quotes.
                    int nkey = sArg.StartsWith("/T:") ? 3 : 8;
                    if (args[i].Length > nkey)
                    {
                        Options.target = args[i].Substring(nkey);
                    }
                    else
                    {
                        CError.Report(ErrorCode.no_target);
                    }
                }
                else if (sArg == "/COMPACT")
                {
                    if (bFiles)
                    {
                        nFilesEnd = i;
                        bFiles = false;
                    }
                    Options.compact = true;
                }
                else if (sArg == "/D:DEBUG")
                {
                    if (bFiles)
                    {
                        nFilesEnd = i;
                        bFiles = false;
                    }
                    Options.constDebug = true;
                }
                else if (sArg == "/D:TRACE")
                {
                    if (bFiles)
                    {
                        nFilesEnd = i;
                        bFiles = false;
                    }
                    Options.constTrace = true;
                }
                else if (sArg == "/DELAYSIGN+")
                {
                    if (bFiles)
                    {
                        nFilesEnd = i;
                        bFiles = false;
                    }
                    Options.delaySign = true;
                }
                else if (sArg == "/DELAYSIGN-")
                {
                    if (bFiles)
                    {
                        nFilesEnd = i;
                        bFiles = false;
                    }
                    Options.delaySign = false;
                }
                else if (sArg.StartsWith("/DOC:"))
                {
                    if (bFiles)
                    {
                        nFilesEnd = i;
                        bFiles = false;
                    }
                    if (args[i].Length > 5)
                    {
                        // The documentation file name is taken after the five-character "/DOC:"
                        // prefix, with spaces and quotes trimmed.
                        Options.docFileName = args[i].Substring(5).Trim(' ', '"');
                    }
                    else
                    {
                        CError.Report(ErrorCode.no_doc_file);
                    }
                }
                else if (sArg.StartsWith("/KEYFILE:"))
                {
                    if (bFiles)
                    {
                        nFilesEnd = i;
                        bFiles = false;
                    }
                    if (args[i].Length > 9)
                    {
                        // "/KEYFILE:" is nine characters; the key file path after it is trimmed of
                        // spaces and quotes.
                        Options.keyFileName = args[i].Substring(9).Trim(' ', '"');
                    }
                    else
                    {
                        CError.Report(ErrorCode.no_key_file);
                    }
                }
                else if (sArg.StartsWith("/PLATFORM:"))
                {
                    if (bFiles)
                    {
                        nFilesEnd = i;
                        bFiles = false;
                    }
                    if (args[i].Length > 10)
                    {
                        // The platform value after the ten-character prefix is stored exactly as
                        // written, without trimming.
                        Options.platform = args[i].Substring(10);
                    }
                    else
                    {
                        CError.Report(ErrorCode.bad_platform);
                    }
                }
                else if (sArg.StartsWith("/R:") ||
                    sArg.StartsWith("/REFERENCE:"))
                {
                    if (bFiles)
                    {
                        nFilesEnd = i;
                        bFiles = false;
                    }
                    // "/R:" takes 3 characters and "/REFERENCE:" takes 11. The list splits on
                    // commas or semicolons, so /r:"a.dll","b.dll" yields a.dll and b.dll. Repeated
                    // /r switches add to refasms rather than replace it.
                    int nkey = sArg.StartsWith("/R:") ? 3 : 11;
                    if (args[i].Length > nkey)
                    {
                        string[] asms = args[i].Substring(nkey).Split(',',';');
                        foreach (string asm in asms)
                        {
                            refasms.Add(asm.Trim(' ', '"'));
                        }
                    }
                    else
                    {
                        CError.Report(ErrorCode.no_assms);
                    }
                }
                else if (sArg == "/NOAUTOREF")
                {
                    if (bFiles)
                    {
                        nFilesEnd = i;
                        bFiles = false;
                    }
                    // Only records the request. Default references are then skipped, and the
                    // required-assembly check runs after all /r references are loaded.
                    bNoRefDefault = true;
                }
                else if (sArg == "/NETDRV+")
                {
                    if (bFiles)
                    {
                        nFilesEnd = i;
                        bFiles = false;
                    }
                    // netdrv, together with compact, decides which runtime assembly names the
                    // /noautoref check expects and which driver assembly is searched for CDriver.
                    Options.netdrv = true;
                }
                else if (sArg == "/NETDRV-")
                {
                    if (bFiles)
                    {
                        nFilesEnd = i;
                        bFiles = false;
                    }
                    Options.netdrv = false;
                }
                else if (sArg.StartsWith("/WIN32RES:"))
                {
                    if (bFiles)
                    {
                        nFilesEnd = i;
                        bFiles = false;
                    }
                    if (args[i].Length > 10)
                    {
                        // "/WIN32RES:" is ten characters long; the resource file path after it is
                        // trimmed of spaces and quotes.
                        Options.win32ResFile = args[i].Substring(10).Trim(' ', '"');
                    }
                    else
                    {
                        CError.Report(ErrorCode.no_win32_res);
                    }
                }
                else if (sArg.StartsWith("/ICON:"))
                {
                    if (bFiles)
                    {
                        nFilesEnd = i;
                        bFiles = false;
                    }
                    if (args[i].Length > 6)
                    {
                        // The icon path follows the six-character "/ICON:" prefix and is trimmed
                        // of spaces and quotes.
                        Options.iconFile = args[i].Substring(6).Trim(' ', '"');
                    }
                    else
                    {
                        CError.Report(ErrorCode.no_icon_file);
                    }
                }
                else if (sArg.StartsWith("/RES:"))
                {
                    if (bFiles)
                    {
                        nFilesEnd = i;
                        bFiles = false;
                    }
                    if (args[i].Length > 5)
                    {
                        // Entries are separated by commas. Within an entry, the part before the
                        // first ';' is the resource path, trimmed of spaces and quotes. The part
                        // after it, untrimmed, is stored as that key's value, or null when absent.
                        // Example: "a.resx;Name" gives key a.resx and value Name, and "a;b;c"
                        // keeps only b.
                        string[] resources = args[i].Substring(5).Split(',');
                        foreach (String r in resources)
                        {
                            String[] sResource = r.Split(';');
                            Options.resources.Add(sResource[0].Trim(' ', '"'),
                                sResource.Length > 1 ? sResource[1] : null);
                        }
                    }
                    else
                    {
                        CError.Report(ErrorCode.bad_resource_name);
                    }
                }
                else if (sArg.StartsWith("/LRES:"))
                {
                    if (bFiles)
                    {
                        nFilesEnd = i;
                        bFiles = false;
                    }
                    if (args[i].Length > 6)
                    {
                        // Unlike /res:, /lres: treats ';' as one more separator, so every piece is
                        // a separate linked file.
                        string[] resources = args[i].Substring(6).Split(',', ';');
                        foreach (String r in resources)
                        {
                            Options.linkResources.Add(r.Trim(' ', '"'));
                        }
                    }
                    else
                    {
                        CError.Report(ErrorCode.bad_link_res);
                    }
                }
                else if (sArg == "/DEBUG+")
                {
                    if (bFiles)
                    {
                        nFilesEnd = i;
                        bFiles = false;
                    }
                    // /debug+ also sets bC7File, which becomes the unit's DebugMode. /debug-
                    // clears Options.debug but leaves bC7File alone, so a /debug+ anywhere on the
                    // line keeps DebugMode on.
                    Options.debug = true;
                    bC7File = true;
                }
                else if (sArg == "/DEBUG-")
                {
                    if (bFiles)
                    {
                        nFilesEnd = i;
                        bFiles = false;
                    }
                    Options.debug = false;
                }
                else if (sArg.StartsWith("/DEBUG:"))
                {
                    if (bFiles)
                    {
                        nFilesEnd = i;
                        bFiles = false;
                    }
                    // A bare "/debug:" is accepted without a report and leaves the debug type as
                    // it was.
                    if (args[i].Length > 7)
                    {
                        Options.debugType = args[i].Substring(7);
                    }
                }
                else if (sArg == "/OPT+")
                {
                    if (bFiles)
                    {
                        nFilesEnd = i;
                        bFiles = false;
                    }
                    Options.optimize = true;
                }
                else if (sArg == "/OPT-")
                {
                    if (bFiles)
                    {
                        nFilesEnd = i;
                        bFiles = false;
                    }
                    Options.optimize = false;
                }
                else if (sArg == "/CATCHALL")
                {
                    if (bFiles)
                    {
                        nFilesEnd = i;
                        bFiles = false;
                    }
                    Options.catchAll = true;
                }
                else if (sArg == "/NOWARN" || sArg == "/NOWARNING")
                {
                    if (bFiles)
                    {
                        nFilesEnd = i;
                        bFiles = false;
                    }
                    // Warning reporting is switched off right here, during parsing, before any
                    // compile stage runs. /nowarning is treated the same way.
                    CWarning.DontReport();
                    Options.noWarnings = true;
                }
                else if (sArg.StartsWith("/E:") ||
                    sArg.StartsWith("/EQUATES:"))
                {
                    if (bFiles)
                    {
                        nFilesEnd = i;
                        bFiles = false;
                    }
                    // "/E:" takes 3 characters and "/EQUATES:" takes 9. The list is parsed into
                    // Options.equates at once, and a false return reports a format error. The
                    // equates are later handed to the syntax analyzer.
                    int nkey = sArg.StartsWith("/E:") ? 3 : 9;
                    if (args[i].Length > nkey)
                    {
                        if (!CompilerOptions.ParseExternalEquatesString(Options.equates, args[i].Substring(nkey)))
                        {
                            CError.Report(ErrorCode.bad_external_equates);
                        }
                    }
                    else
                    {
                        CError.Report(ErrorCode.no_external_equates);
                    }
                }
                else if (sArg.StartsWith("/BASEADDRESS:"))
                {
                    if (bFiles)
                    {
                        nFilesEnd = i;
                        bFiles = false;
                    }
                    // A bare "/baseaddress:" is accepted without a report; the value after the
                    // 13-character prefix is stored unchecked.
                    if (args[i].Length > 13)
                    {
                        Options.baseAddress = args[i].Substring(13);
                    }
                }
                else if (sArg.StartsWith("/FILEALIGN:"))
                {
                    if (bFiles)
                    {
                        nFilesEnd = i;
                        bFiles = false;
                    }
                    if (args[i].Length > 11)
                    {
                        // The alignment after the eleven-character "/FILEALIGN:" prefix is stored
                        // as text; an empty value is reported.
                        Options.fileAlign = args[i].Substring(11);
                    }
                    else
                    {
                        CError.Report(ErrorCode.no_output_alignment);
                    }
                }
                else if (sArg.StartsWith("/INC:"))
                {
                    if (bFiles)
                    {
                        nFilesEnd = i;
                        bFiles = false;
                    }
                    if (args[i].Length > 5)
                    {
                        // Include folders split on commas or semicolons and accumulate across
                        // repeated /inc switches; they go to both the unit and the analyzer.
                        string[] dirs = args[i].Substring(5).Split(',', ';');
                        foreach (String r in dirs)
                        {
                            Options.includeFolders.Add(r.Trim(' ', '"'));
                        }
                    }
                    else
                    {
                        CError.Report(ErrorCode.no_include_dirs);
                    }
                }
                else if (sArg.StartsWith("/RED:"))
                {
                    if (bFiles)
                    {
                        nFilesEnd = i;
                        bFiles = false;
                    }
                    if (args[i].Length > 5)
                    {
                        // A bare "/red:" is accepted without a report and leaves the redirection
                        // folder unset, so the base directory is used.
                        Options.outRedDir = args[i].Substring(5).Trim(' ', '"');
                    }
                }
                else if (sArg == "/NOTHROW")
                {
                    // /nothrow is accepted and ends the file list, but it sets no option.
                    if (bFiles)
                    {
                        nFilesEnd = i;
                        bFiles = false;
                    }
                }
                else if (sArg == "/AUTOINST")
                {
                    if (bFiles)
                    {
                        nFilesEnd = i;
                        bFiles = false;
                    }
                    Options.autoInst = true;
                }
                else if (sArg == "/INDEX1")
                {
                    if (bFiles)
                    {
                        nFilesEnd = i;
                        bFiles = false;
                    }
                    Options.index1 = true;
                }
                else if (sArg == "/EXPORTDLL")
                {
                    if (bFiles)
                    {
                        nFilesEnd = i;
                        bFiles = false;
                    }
                    Options.exportDll = true;
                }
                else
                {
                    // A switch that is not recognised stops the compile at once, and so does a
                    // plain argument that appears after the file list has ended. An absolute path
                    // of an existing file in the file list is a file, not a switch.
                    if (args[i].StartsWith("/") && !(bFiles && File.Exists(args[i])))
                    {
                        OutString(CError.GetErrMsg(ErrorCode.UnknownOption, args[i]));
                        CError.LogoutErrors(bCommandLine);
                        return new CompilerResults(null);
                    }
                    if (!bFiles)
                    {
                        OutString(CError.GetErrMsg(ErrorCode.UnknownOption, args[i]));
                        CError.LogoutErrors(bCommandLine);
                        return new CompilerResults(null);
                    }
                }
            }
            // All parsed settings are copied onto the compile unit before any reference is loaded
            // through it.
            var outdll = new ClarionCompiler.AST.CASTCompileUnit();
            outdll.TargetAssemblyName = Options.outFileName;
            outdll.DebugMode = bC7File;
            outdll.C7File = Options.c7mode;
            outdll.AutoInst = Options.autoInst;
            outdll.Index1 = Options.index1;
            outdll.NoCode = bCode;
            outdll.NoData = bData;
            outdll.CommandLineMode = bCommandLine;
            outdll.ASP = bASP;
            outdll.CF = Options.compact;
            outdll.Framework = Options.framework;
            outdll.IncludeDirs = Options.includeFolders.ToArray();
            outdll.NetDrv = Options.netdrv;
            // Without /noautoref the unit's InitAssms is called. With /noautoref the check below
            // demands that the runtime and System assemblies appear among the /r references.
            if (!bNoRefDefault)
            {
                outdll.InitAssms();
            }

            foreach (String str in refasms)
            {
                // A rooted path is first tried as a file, with CError.SkipErrors on, so a failed
                // file load reports nothing. It is then tried as an assembly full name. On
                // success, the given string is stored as the path, keyed by the loaded assembly's
                // full name.
                if (System.IO.Path.IsPathRooted(str))
                {
                    CError.SkipErrors(true);
                    System.Reflection.Assembly ass = outdll.LoadAssembly(str);
                    CError.SkipErrors(false);
                    if (ass == null)
                    {
                        ass = outdll.LoadAssemblyFullName(str);
                    }
                    if (ass != null)
                    {
                        Options.references[ass.FullName] = str;
                    }
                }
                else
                {
                    // Relative names load with errors reported as usual and map to the loaded
                    // assembly's Location.
                    System.Reflection.Assembly ass = outdll.LoadAssembly(str);
                    if (ass != null)
                    {
                        Options.references[ass.FullName] = ass.Location;
                    }
                }
            }
            if (bNoRefDefault)
            {
                bool bClasses = false;
                bool bProcedures = false;
                bool bFileIO = false;
                bool bSystem = false;
                bool bSystemData = false;
                bool bSystemXml = false;
                bool bSystemWinForms = false;
                // Keys are assembly full names, so StartsWith matches the simple name at the
                // start; for example "DorbeVo.Clarion.FileIO, Version=..." matches
                // "DorbeVo.Clarion.FileIO".
                foreach (String asm in Options.references.Keys)
                {
                    // At this point Options.references holds only the /r assemblies; the unit's
                    // reflected assemblies are copied in afterwards. So under /noautoref each
                    // required assembly must be named with /r.
                    System.Reflection.AssemblyName asmName = new System.Reflection.AssemblyName(asm);
                    // With /netdrv or /compact the expected runtime names are the
                    // DorbeVo.Clarion.Procedures, Classes and Files family; otherwise they are
                    // Runtime.Procedures, Runtime.Classes and FileIO. StartsWith also accepts the
                    // CF-suffixed names, for example DorbeVo.Clarion.ClassesCF.
                    if (Options.netdrv || Options.compact)
                    {
                        if (asm.StartsWith("DorbeVo.Clarion.Procedures", StringComparison.InvariantCultureIgnoreCase))
                        {
                            bProcedures = true;
                        }
                        if (asm.StartsWith("DorbeVo.Clarion.Classes", StringComparison.InvariantCultureIgnoreCase))
                        {
                            bClasses = true;
                        }
                        if (asm.StartsWith("DorbeVo.Clarion.Files", StringComparison.InvariantCultureIgnoreCase))
                        {
                            bFileIO = true;
                        }

                    }
                    else
                    {
                        if (asm.StartsWith("DorbeVo.Clarion.Runtime.Procedures", StringComparison.InvariantCultureIgnoreCase))
                        {
                            bProcedures = true;
                        }
                        if (asm.StartsWith("DorbeVo.Clarion.Runtime.Classes", StringComparison.InvariantCultureIgnoreCase))
                        {
                            bClasses = true;
                        }
                        if (asm.StartsWith("DorbeVo.Clarion.FileIO", StringComparison.InvariantCultureIgnoreCase))
                        {
                            bFileIO = true;
                        }
                    }

                    // System assemblies are compared by exact simple name, ignoring case, not by
                    // prefix, so System.Data does not count as System.
                    if (asmName.Name.Equals("System", StringComparison.InvariantCultureIgnoreCase))
                    {
                        bSystem = true;
                    }
                    if (asmName.Name.Equals("System.Data", StringComparison.InvariantCultureIgnoreCase))
                    {
                        bSystemData = true;
                    }
                    if (asmName.Name.Equals("System.Xml", StringComparison.InvariantCultureIgnoreCase))
                    {
                        bSystemXml = true;
                    }
                    if (asmName.Name.Equals("System.Windows.Forms", StringComparison.InvariantCultureIgnoreCase))
                    {
                        bSystemWinForms = true;
                    }

                }
                // Every missing assembly is printed before returning, so one run lists them all.
                // Under /compact the message adds CF to the runtime names.
                bool bErrors = false;
                if (!bClasses)
                {
                    if (Options.netdrv || Options.compact)
                    {
                        OutString(CError.GetErrMsg(ErrorCode.assm_not_referenced, "DorbeVo.Clarion.Classes" + (Options.compact ? "CF" : string.Empty)));
                    }
                    else
                    {
                        OutString(CError.GetErrMsg(ErrorCode.assm_not_referenced, "DorbeVo.Clarion.Runtime.Classes"));
                    }
                    bErrors = true;
                }
                if (!bProcedures)
                {
                    if (Options.netdrv || Options.compact)
                    {
                        OutString(CError.GetErrMsg(ErrorCode.assm_not_referenced, "DorbeVo.Clarion.Procedures" + (Options.compact ? "CF" : string.Empty)));
                    }
                    else
                    {
                        OutString(CError.GetErrMsg(ErrorCode.assm_not_referenced, "DorbeVo.Clarion.Runtime.Procedures"));
                    }
                    bErrors = true;
                }
                if (!bFileIO)
                {
                    if (Options.netdrv || Options.compact)
                    {
                        OutString(CError.GetErrMsg(ErrorCode.assm_not_referenced, "DorbeVo.Clarion.Files" + (Options.compact ? "CF" : string.Empty)));
                    }
                    else
                    {
                        OutString(CError.GetErrMsg(ErrorCode.assm_not_referenced, "DorbeVo.Clarion.FileIO"));
                    }
                    bErrors = true;
                }
                if (!bSystem)
                {
                    OutString(CError.GetErrMsg(ErrorCode.assm_not_referenced, "System"));
                    bErrors = true;
                }
                if (!bSystemData)
                {
                    OutString(CError.GetErrMsg(ErrorCode.assm_not_referenced, "System.Data"));
                    bErrors = true;
                }
                if (!bSystemXml)
                {
                    OutString(CError.GetErrMsg(ErrorCode.assm_not_referenced, "System.Xml"));
                    bErrors = true;
                }
                // System.Windows.Forms is demanded only when /catchall was given.
                if (!bSystemWinForms && Options.catchAll)
                {
                    OutString(CError.GetErrMsg(ErrorCode.assm_not_referenced, "System.Windows.Forms"));
                    bErrors = true;
                }
                if (bErrors)
                {
                    CError.LogoutErrors(bCommandLine);
                    return new CompilerResults(null);
                }
            }
            // Every assembly the unit has reflected is entered by full name with its Location,
            // replacing any earlier path stored under that name. Under CF, mscorlib maps to the
            // unit's MscorlibRef instead.
            foreach (String iName in outdll.ReflectedAssms.Keys)
            {
                System.Reflection.Assembly ass = (System.Reflection.Assembly)outdll.ReflectedAssms[iName];
                String sName = ass.FullName;
                if ("mscorlib".Equals(ass.GetName().Name, StringComparison.InvariantCultureIgnoreCase) && outdll.CF)
                {
                    Options.references[sName] = outdll.MscorlibRef;
                }
                else
                {
                    Options.references[sName] = ass.Location;
                }
            }

            // Input files are the arguments before the first switch, as counted by nFilesEnd.
            for (int i = 0; i < nFilesEnd; i++)
            {
                Options.files.Add(args[i]);
            }

		    // Only a null sources counts as "no sources", so an empty sources array still passes
		    // this test.
		    if( Options.files.Count == 0 && sources == null )
		    {
			    return ShowCommandLineArgsError(bCommandLine);
		    }

			// Check returns a message to print, or null. On a message the compile ends here, and
			// the message is printed directly rather than through CError.
			string strCheck = Options.Check();
			
			if( strCheck != null )
			{
				OutString( strCheck );
				
				return new CompilerResults(null);
			}
			
			string strBase = System.AppDomain.CurrentDomain.SetupInformation.ApplicationBase;
			if (strBase[strBase.Length - 1] != '\\')
			{
				strBase += "\\";
			}
			
			// /red: overrides the folder searched for the redirection file; without it the
			// application base directory is used.
			string strRedDir = Options.outRedDir.Length == 0 ? System.AppDomain.CurrentDomain.BaseDirectory : Options.outRedDir;

            System.Reflection.Assembly redAss = null;
            System.Reflection.AssemblyName redAssName = null;
            object redFile = null;
            Type redType = null;
            try
            {
                // Redirection support is loaded by reflection from Clarion.Core.dll in the base
                // directory. RedirectionFile.Initialize is called with null, then
                // GetRedirectionFile with the folder, an empty string, false and true.
                redAssName = System.Reflection.AssemblyName.GetAssemblyName(AppDomain.CurrentDomain.BaseDirectory + @"Clarion.Core.dll");
                redAss = AppDomain.CurrentDomain.Load(redAssName);
                if (redAss != null)
                {
                    redType = redAss.GetType("Clarion.Core.Redirection.RedirectionFile");
                    System.Reflection.MethodInfo mi = redType.GetMethod("Initialize");
                    mi.Invoke(null, new object[] { null });
                    Type[] types = new Type[] { typeof(String), typeof(String), typeof(bool), typeof(bool) };
                    mi = redType.GetMethod("GetRedirectionFile", types);
                    redFile = mi.Invoke(null, new object[] { strRedDir, String.Empty, false, true });
                    if (redFile == null)
                    {
                        CWarning.Report(ErrorCode.GetRedirectionFileFailed, "GetRedirectionFile failed");
                    }
                }
                else
                {
                    CWarning.Report(ErrorCode.GetRedirectionFileFailed, redAssName + " could not be loaded");
                }
            }
            catch (Exception e)
            {
                // Any failure here, such as a missing file or type, becomes a
                // GetRedirectionFileFailed warning rather than an error, so the compile continues
                // with whatever redType and redFile were reached.
                CWarning.Report(ErrorCode.GetRedirectionFileFailed, e.Message);
            }


            // Either value may be null here; the unit gets them in any case.
            outdll.RedType = redType;
            outdll.RedFile = redFile;

            Type drvType = null;
            try
            {
                // The driver assembly depends on /netdrv and /compact, for example
                // "DorbeVo.Clarion.Files" + "CF". The trailing comma in the match keeps a longer
                // name with the same prefix from being picked.
                string drvAssemblyName = (outdll.NetDrv ? "DorbeVo.Clarion.Files" : "DorbeVo.Clarion.FileIO") + (outdll.CF ? "CF" : "");
                // If no reference key matches, file stays null and GetAssemblyName throws. The
                // empty catch then leaves drvType null, as it does for any other failure in this
                // block.
                string file = null;
                foreach (System.Collections.DictionaryEntry de in Options.references)
                {
                    string key = de.Key as string;
                    if (key != null && key.StartsWith(drvAssemblyName + ",", StringComparison.InvariantCultureIgnoreCase))
                    {
                        file = de.Value as string;
                        break;
                    }
                }
                // redAssName and redAss are reused for the driver assembly; their redirection
                // values were already passed on above.
                redAssName = System.Reflection.AssemblyName.GetAssemblyName(file);
                redAss = AppDomain.CurrentDomain.Load(redAssName);
                if (redAss != null)
                {
                    drvType = redAss.GetType("Clarion.Driver.CDriver");
                }
            }
            catch (Exception)
            {
            }

            // Errors reported while parsing switches and loading references take effect only here,
            // after the redirection and driver lookups.
            if (CError.HasErrors())
            {
                CError.LogoutErrors(bCommandLine);
                return new CompilerResults(null);
            }

            outdll.DrvType = drvType;
            CompilerResults results = null;
            // The analyzer gets the unit, the include folders and the external equates, and it is
            // created before the output-name default is applied.
            ClarionCompiler.SyntaxAnalyzer.CAnalyzer syntaxAnalyzer = new ClarionCompiler.SyntaxAnalyzer.CAnalyzer(outdll, Options.includeFolders.ToArray(), Options.equates);
            if (Options.outFileName == String.Empty)
            {
                // Default output name: the first input file without its extension, so main.cln
                // gives main. With only in-memory sources, a random name in the temp folder is
                // used.
                Options.outFileName = Options.files.Count > 0 ? System.IO.Path.GetFileNameWithoutExtension((string)Options.files[0]) : GetRandomFileName();
            }
            try
            {
                // The result is discarded. The call only raises an exception for a name that the
                // Path class rejects, and that is reported as bad_outfile_name.
                String s = System.IO.Path.GetFileName(Options.outFileName);
            }
            catch (Exception)
            {
                CError.Report(ErrorCode.bad_outfile_name);
                CError.LogoutErrors(bCommandLine);
                return CError.GetCompilerResults();
            }
            // Syntax analysis fills the unit. Each later stage runs only while CError holds no
            // errors, so the first failing stage ends the pipeline.
            syntaxAnalyzer.ProcessFilesAndSources(Options.files, sources, null, null);
            // Drops this method's reference to the analyzer once analysis is done.
            syntaxAnalyzer = null;
            if (!CError.HasErrors())
            {
                outdll.LinkChilds();
            }
            if (!CError.HasErrors())
            {
                // ResolveNames and CheckTypes share one error check, so CheckTypes runs even when
                // ResolveNames reports errors.
                outdll.ResolveNames(null, null, null);
                outdll.CheckTypes();
            }

            if (!CError.HasErrors())
            {
                // The generator is built from the unit and the options. The local unit reference
                // is then dropped, and Process produces the results.
                ClarionCompiler.ASTCodeGenerator.CASTCodeGenerator astCodeGenerator = ClarionCompiler.ASTCodeGenerator.CASTCodeGenerator.Create(outdll, Options);
                outdll = null;
                astCodeGenerator.Process();
                results = astCodeGenerator.GetCompilerResults();
                if (results != null)
                {
                    // CError entries are inserted at the front in their own order. Two CError
                    // errors and three generator errors give c0, c1, g0, g1, g2. A null generator
                    // result falls back to CError's results alone.
                    CompilerResults errsoflar = CError.GetCompilerResults();
                    for (int i = 0; i < errsoflar.Errors.Count; i++)
                    {
                        results.Errors.Insert(i, errsoflar.Errors[i]);
                    }
                }
                else
                {
                    results = CError.GetCompilerResults();
                }
            }
            else
            {
                results = CError.GetCompilerResults();
            }
            // Errors are written out on every path that reaches this line, successful compiles
            // included.
            CError.LogoutErrors(bCommandLine);
            return results;
        }

        /// <summary>
        /// Compares only simple names, with case-sensitive ordinal equality. "System, Version=..."
        /// matches a key whose simple name is System, but "system" does not.
        /// </summary>
        static bool ContainAsm(string strAsm, System.Collections.Hashtable refs)
        {
            System.Reflection.AssemblyName asmName = new System.Reflection.AssemblyName(strAsm);
            String strInAsm = asmName.Name;
            foreach (String asm in refs.Keys)
            {
                System.Reflection.AssemblyName asmName1 = new System.Reflection.AssemblyName(asm);
                String str = asmName1.Name;
                if (str == strInAsm)
                {
                    return true;
                }
            }
            return false;
        }

        static private void OutString(String msg)
        {
            // All messages from this class go to standard output.
            Console.WriteLine(msg);
        }

        static private string GetRandomFileName()
        {
            String tmpDir = Path.GetTempPath();
            // Path.GetRandomFileName returns a short random name with an extension. Only the part
            // before the extension is kept and joined to the temp folder, giving an extensionless
            // output path.
            String fileNoExt = Path.GetFileNameWithoutExtension(Path.GetRandomFileName());
            return Path.Combine(tmpDir, fileNoExt);
        }

    }				// Compiler

}
