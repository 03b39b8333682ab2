/*
 * Holds the compiler's settings as public fields with defaults, checks that the file and folder
 * names in them are well formed, and parses equate definitions. Check validates the output,
 * documentation, key, resource and icon names, then the references, resources, linked resources,
 * include folders and source files. It checks them in that order and returns the first error
 * message, or null. ParseExternalEquatesString turns a semicolon-separated string of equate
 * labels, each optionally given a value, into a table mapping label to int.
 */
namespace ClarionCompiler
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Text.RegularExpressions;
    using System.IO;
    using Clarion;

    public class CompilerOptions
    {
        public bool delaySign;
        public bool netdrv;
        /// <summary>
        ///    Не выводить предупреждения в результирующий файл.
        /// </summary>
        public bool noWarnings;
        /// <summary>
        ///    Оптимизация сгенерированного кода.
        /// </summary>
        public bool optimize;
        /// <summary>
        ///    Компактный код.
        /// </summary>
        public bool compact;
        /// <summary>
        /// Catch
        /// </summary>
        public bool catchAll;
        /// <summary>
        /// Режим Clarion #7 
        /// </summary>
        public bool c7mode;
        /// <summary>
        /// DLL export.
        /// </summary>
        public bool exportDll;
        /// <summary>
        /// Создаёт переменные-константы, отвечающие отладочному режиму.
        /// </summary>
        public bool constDebug;
        /// <summary>
        /// Создаёт переменные-константы, отвечающие режиму Trace
        /// </summary>
        public bool constTrace;
        public bool autoInst;
        /// <summary>
        /// Нумерация с единицы
        /// </summary>
        public bool index1;
        public bool noLines;
        /// <summary>
        /// Версия .NET FW, под которую собирается.
        /// </summary>
        public ETargetFramework framework;
        /// <summary>
        /// Директория вывода
        /// </summary>
        public string outRedDir = String.Empty;
        /// <summary>
        /// Имя генерируемого файла.
        /// </summary>
        public string outFileName = String.Empty;
        /// <summary>
        /// Тип файла для генерации. 
        /// EXE : консольное приложение
        /// WINEXE : windows app
        /// LIBRARY : DLL
        /// MODULE : Clarion OBJ - copmile only, don't link
        /// </summary>
        public string target = "EXE";
        public string docFileName = String.Empty;
        public string keyFileName = String.Empty;
        public string win32ResFile = String.Empty;
        /// <summary>
        /// Директивы отладки разрабатываемого файла.
        /// По умолчанию - включены.
        /// </summary>
        public bool debug = true;
        /// <summary>
        /// Параметры отладки для компилятора C#.
        /// </summary>
        public string debugType = "FULL";
        /// <summary>
        /// Параметр компилятора C#.
        /// </summary>
        public string platform = String.Empty;
        public string baseAddress = String.Empty;
        public string fileAlign = String.Empty;
        public string iconFile = String.Empty;
        /// <summary>
        /// Check validates only the values of this table as file names.
        /// </summary>
        public Hashtable references = new Hashtable();

        /// <summary>
        /// Check validates the keys of this dictionary as file names; the values are not checked.
        /// </summary>
        public Dictionary<string, string> resources = new Dictionary<string, string>();
        public List<string> linkResources = new List<string>();
        public List<string> includeFolders = new List<string>();
        /// <summary>
        /// Check also requires each of these names to end in .cln or .clw.
        /// </summary>
        public ArrayList files = new ArrayList();
        public Hashtable equates = new Hashtable();          
        /// <summary>
        /// Указывает, нужно ли удалять C# файл после компиляции.
        /// </summary>
        public bool removeCSharpFile = true;

        /// <summary>
        /// Stops at the first bad name. Empty strings pass, so optional names left at their empty
        /// default are accepted.
        /// </summary>
        public string Check()
        {
            string ret = null;

            ret = IsCorrectFileName(outFileName);
            if (ret != null) return ret;
            ret = IsCorrectFileName(docFileName);
            if (ret != null) return ret;
            ret = IsCorrectFileName(keyFileName);
            if (ret != null) return ret;
            ret = IsCorrectFileName(win32ResFile);
            if (ret != null) return ret;
            ret = IsCorrectFileName(iconFile);
            if (ret != null) return ret;      
            foreach (string str in references.Values)
            {
                ret = IsCorrectFileName(str);
                if (ret != null) return ret;
            }
            foreach (string str in resources.Keys)
            {
                ret = IsCorrectFileName(str);
                if (ret != null) return ret;
            }
            foreach (string str in linkResources)
            {
                ret = IsCorrectFileName(str);
                if (ret != null) return ret;
            }
            foreach (string str in includeFolders)
            {
                ret = IsCorrectFileName(str);
                if (ret != null) return ret;
            }
            foreach (string str in files)
            {
                ret = IsCorrectFileNameExt(str);
                if (ret != null) return ret;
            }

            return null;
        }

        private string IsCorrectFileName(string name)
        {
            // A name fails when it holds a character invalid in paths, when its file-name part
            // holds one invalid in file names, or when Path.GetFileName or Path.GetFullPath
            // throws. Each failure gives the E427 message with the name.
            char[] invalidPathChars = Path.GetInvalidPathChars();
            char[] invalidFileNameChars = Path.GetInvalidFileNameChars();

            int iPath = name.IndexOfAny(invalidPathChars);
            string pureFileName = null; ;
            try
            {
                pureFileName = Path.GetFileName(name);
            }
            catch (Exception)
            {
                return CError.GetErrMsg(ErrorCode.E427_BAD_FILE_NAME, name);
            }
            int iFile = pureFileName.IndexOfAny(invalidFileNameChars);
            if (iPath != -1 || iFile != -1) return CError.GetErrMsg(ErrorCode.E427_BAD_FILE_NAME, name);
            // The empty string skips Path.GetFullPath, which rejects empty input.
            if (name != null && name.Length > 0)
            {
                try
                {
                    Path.GetFullPath(name);
                }
                catch
                {
                    return CError.GetErrMsg(ErrorCode.E427_BAD_FILE_NAME, name);
                }
            }
            return null;
        }

        private string IsCorrectFileNameExt(string name)
        {
            string ret = null;

            string C_EXTENSION = ".cln";
            string C_EXTENSION_ME = ".clw";

            ret = IsCorrectFileName(name);
            if (ret != null) return ret;

            // The extension is compared ignoring case, so MAIN.CLW passes. A name without an
            // extension reports an empty extension in the E428 message.
            if (!Path.GetExtension(name).Equals(C_EXTENSION, StringComparison.CurrentCultureIgnoreCase) &&
                !Path.GetExtension(name).Equals(C_EXTENSION_ME, StringComparison.CurrentCultureIgnoreCase))
            {
                return CError.GetErrMsg(ErrorCode.E428_BAD_FILE_EXT, Path.GetExtension(name));
            }
            return null;
        }

        /// <summary>
        /// Example: "\"DEBUG;LEVEL=&gt;3;TRACE=&gt;off\"" yields DEBUG=1, LEVEL=3 and TRACE=0. A
        /// label without a value gets 1, and on and off match in any case.
        /// </summary>
        public static bool ParseExternalEquatesString(Hashtable table, string equates)
        {
            // A label starts with a letter or underscore and may contain colons, but not as its
            // last character. The optional value follows =>, with optional spaces around it, and
            // is digits, on or off.
            Regex re = new Regex(@"^(?<eqlabel>[A-Za-z_]([0-9A-Za-z_:]*[0-9A-Za-z_])?)(\s*=>\s*(?<digit>(\d+|off|on)))?$", RegexOptions.IgnoreCase);
            // Surrounding quotes, semicolons and spaces are trimmed first, so a trailing ';'
            // leaves no empty item. An empty input still splits into one empty item, which fails
            // the match and returns false.
            equates = equates.Trim(new char[] { '\"', ';', ' ' });

            string[] eqs = equates.Split(';');
            for (int i = 0; i < eqs.Length; i++)
            {
                eqs[i] = eqs[i].Trim();
                Match match = re.Match(eqs[i]);
                if (match.Success)
                {
                    string eqlabel = match.Result("${eqlabel}");
                    int digit;
                    if (match.Result("${digit}").Length > 0)
                    {
                        string d = match.Result("${digit}").ToLowerInvariant();
                        if (d == "on") digit = 1;
                        else if (d == "off") digit = 0;
                        else
                        {
                            try
                            {
                                // Digits that overflow int make Parse throw, which is handled like
                                // a malformed item.
                                digit = int.Parse(d);
                            }
                            catch (Exception)
                            {
                                // A bad item clears the whole table, including entries from
                                // earlier items and anything it held before the call, and then
                                // returns false.
                                table.Clear();
                                return false;
                            }
                        }
                    }
                    else
                    {
                        digit = 1;
                    }
                    table.Add(eqlabel, digit);
                }
                else
                {
                    table.Clear();
                    return false;
                }
            }
            return true;
        }
    }
} // ClarionCompiler
