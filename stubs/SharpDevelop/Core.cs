// Stand-in for ICSharpCode.Core, the IDE host's core library: resources, messages, string tags,
// settings, file helpers and add-in commands, with only the members the data dictionary calls.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text;
using System.Windows.Forms;

namespace ICSharpCode.Core
{
    /// <summary>The host's string tables: those registered by RegisterStrings and those of the add-ins; a key none of them holds stands for its own text.</summary>
    public static partial class ResourceService
    {
        /// <summary>As the host registers an add-in's string table when it loads the add-in, each
        /// assembly loaded that holds the table Resources.StringResources has it registered.</summary>
        static ResourceService()
        {
            AppDomain.CurrentDomain.AssemblyLoad += delegate(object sender, AssemblyLoadEventArgs e) { RegisterAddInStrings(e.LoadedAssembly); };
            foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
                RegisterAddInStrings(assembly);
        }

        static void RegisterAddInStrings(Assembly assembly)
        {
            string baseName = assembly.GetName().Name + ".Resources.StringResources";
            if (!assembly.IsDynamic && Array.IndexOf(assembly.GetManifestResourceNames(), baseName + ".resources") >= 0)
                RegisterStrings(baseName, assembly);
        }

        public static string GetString(string name)
        {
            return LookUp(name) ?? name;
        }
    }

    /// <summary>Error and warning output of the host: written to the error stream.</summary>
    public static class MessageService
    {
        public static void ShowError(Exception ex)
        {
            Console.Error.WriteLine(ex);
        }

        public static void ShowError(string message)
        {
            Console.Error.WriteLine(StringParser.Parse(message));
        }

        public static void ShowWarning(string message)
        {
            Console.Error.WriteLine(StringParser.Parse(message));
        }

        public static void ShowMessage(string message, string caption)
        {
            Console.Error.WriteLine(StringParser.Parse(caption) + ": " + StringParser.Parse(message));
        }
    }

    public interface IStringTagProvider
    {
        string[] Tags { get; }
        string Convert(string tag);
    }

    /// <summary>Replaces ${TAG} pieces of a text: ${res:key} from the string table, others from the given values.</summary>
    public static class StringParser
    {
        public static string Parse(string input)
        {
            return Parse(input, (string[,])null);
        }

        public static string Parse(string input, string[,] customTags)
        {
            return Replace(input, delegate(string tag)
            {
                if (tag.StartsWith("res:", StringComparison.OrdinalIgnoreCase))
                    return ResourceService.GetString(tag.Substring(4));
                if (customTags != null)
                    for (int i = 0; i < customTags.GetLength(0); i++)
                        if (string.Equals(customTags[i, 0], tag, StringComparison.OrdinalIgnoreCase))
                            return customTags[i, 1];
                return null;
            });
        }

        /// <summary>Tags starting with prefix are answered by the provider with the rest of the tag.</summary>
        public static string Parse(string input, string prefix, IStringTagProvider provider)
        {
            return Replace(input, delegate(string tag)
            {
                if (tag.StartsWith(prefix, StringComparison.OrdinalIgnoreCase))
                    return provider.Convert(tag.Substring(prefix.Length));
                return null;
            });
        }

        static string Replace(string input, Func<string, string> value)
        {
            if (input == null)
                return null;
            StringBuilder sb = new StringBuilder();
            int pos = 0;
            while (true)
            {
                int start = input.IndexOf("${", pos, StringComparison.Ordinal);
                int end = start < 0 ? -1 : input.IndexOf('}', start + 2);
                if (end < 0)
                {
                    sb.Append(input, pos, input.Length - pos);
                    return sb.ToString();
                }
                sb.Append(input, pos, start - pos);
                string v = value(input.Substring(start + 2, end - start - 2));
                sb.Append(v ?? input.Substring(start, end - start + 1));
                pos = end + 1;
            }
        }
    }

    public delegate void PropertyChangedEventHandler(object sender, PropertyChangedEventArgs e);

    public class PropertyChangedEventArgs : EventArgs
    {
        public PropertyChangedEventArgs(Properties properties, string key, object oldValue, object newValue)
        {
            Properties = properties;
            Key = key;
            OldValue = oldValue;
            NewValue = newValue;
        }

        public Properties Properties { get; private set; }
        public string Key { get; private set; }
        public object OldValue { get; private set; }
        public object NewValue { get; private set; }
    }

    /// <summary>A set of named settings, kept in memory.</summary>
    public class Properties
    {
        readonly Dictionary<string, object> values = new Dictionary<string, object>();

        public event PropertyChangedEventHandler PropertyChanged;

        public T Get<T>(string key, T defaultValue)
        {
            object v;
            if (values.TryGetValue(key, out v) && v is T)
                return (T)v;
            // A missing entry takes the default, so later reads and changes see the same object.
            values[key] = defaultValue;
            return defaultValue;
        }

        public bool Contains(string key)
        {
            return values.ContainsKey(key);
        }

        public void Set<T>(string key, T value)
        {
            object old;
            values.TryGetValue(key, out old);
            values[key] = value;
            if (!Equals(old, value) && PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(this, key, old, value));
        }
    }

    /// <summary>The host's settings, kept in memory for the process.</summary>
    public static partial class PropertyService
    {
        static readonly Properties properties = new Properties();

        public static T Get<T>(string key, T defaultValue)
        {
            return properties.Get(key, defaultValue);
        }

        public static void Set<T>(string key, T value)
        {
            properties.Set(key, value);
        }

        /// <summary>The settings live in memory only, so there is nothing to write.</summary>
        public static void Save()
        {
        }
    }

    public delegate void FileOperationDelegate();

    public delegate void NamedFileOperationDelegate(string fileName);

    public static class FileUtility
    {
        public static string Combine(params string[] paths)
        {
            string result = "";
            foreach (string p in paths)
                if (!string.IsNullOrEmpty(p))
                    result = Path.Combine(result, p);
            return result;
        }

        public static string NormalizePath(string fileName)
        {
            return string.IsNullOrEmpty(fileName) ? fileName : Path.GetFullPath(fileName);
        }

        /// <summary>Runs a save; a failure is shown as an error naming the file.</summary>
        public static void ObservedSave(FileOperationDelegate saveFile, string fileName)
        {
            try
            {
                saveFile();
            }
            catch (Exception e)
            {
                MessageService.ShowError("Can't save " + fileName + ": " + e.Message);
            }
        }

        public static void ObservedSave(NamedFileOperationDelegate saveFileAs, string fileName)
        {
            ObservedSave((FileOperationDelegate)delegate { saveFileAs(fileName); }, fileName);
        }
    }

    /// <summary>A command the host runs from an add-in entry.</summary>
    public abstract class AbstractCommand
    {
        public abstract void Run();
    }

    public abstract class AbstractMenuCommand : AbstractCommand
    {
    }

    /// <summary>One entry of an add-in file.</summary>
    public class Codon
    {
    }

    public interface ISubmenuBuilder
    {
        ToolStripItem[] BuildSubmenu(Codon codon, object owner);
    }

    /// <summary>A menu entry; ${res:...} in the text is looked up.</summary>
    public class MenuCommand : ToolStripMenuItem
    {
        public MenuCommand(string label)
            : base(StringParser.Parse(label))
        {
        }

        public MenuCommand(string label, EventHandler handler)
            : this(label)
        {
            Click += handler;
        }

        public string Description
        {
            get { return ToolTipText; }
            set { ToolTipText = value; }
        }
    }
}
