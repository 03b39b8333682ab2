/*
 * Keeps validation handlers keyed by the runtime type name of a record and runs them on demand.
 * Each typed handler is stored wrapped in a closure that builds the typed event args, calls the
 * handler with the manager as sender, and returns the args so Validate can read the ErrorText the
 * handler left. Validate runs the record handlers first, then every column handler once per public
 * instance field, and returns the collected errors as an IDataErrorInfo.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Reflection;

using Clarion;

namespace LINQToFileProvider.QueryExtensions.Validation
{
    /// <summary>The record being validated; a handler sets ErrorText to refuse it.</summary>
    public class RecordValidationEventArgs : EventArgs
    {
        private CGroup m_record;

        public RecordValidationEventArgs(CGroup record)
        {
            m_record = record;
        }

        public CGroup Record { get { return m_record; } }

        /// <summary>
        /// Null until a handler sets it; Validate treats null and empty text alike as accepting the
        /// record or value.
        /// </summary>
        public string ErrorText { get; set; }
    }

    public class RecordValidationEventArgs<F> : RecordValidationEventArgs where F : CGroup
    {
        public RecordValidationEventArgs(F record)
            : base(record)
        {
        }

        /// <summary>
        /// Hides the base property; the cast holds because the only constructor takes an F.
        /// </summary>
        public new F Record { get { return (F)base.Record; } }
    }

    /// <summary>One field of the record being validated; a handler sets ErrorText to refuse its value.</summary>
    public class ColumnValidationEventArgs : RecordValidationEventArgs
    {
        private string m_columnName;
        private object m_value;

        public ColumnValidationEventArgs(CGroup record, string columnName, object value)
            : base(record)
        {
            m_columnName = columnName;
            m_value = value;
        }

        public string ColumnName { get { return m_columnName; } }
        public object Value { get { return m_value; } }
    }

    public class ColumnValidationEventArgs<F> : ColumnValidationEventArgs where F : CGroup
    {
        public ColumnValidationEventArgs(F record, string columnName, object value)
            : base(record, columnName, value)
        {
        }

        public new F Record { get { return (F)base.Record; } }
    }

    /// <summary>
    /// Holds the validation handlers by record type and runs them on a record: the record
    /// handlers give the record's error, the column handlers each field's error.
    /// </summary>
    internal class ValidationManager : IValidationManager
    {
        /// <summary>
        /// Keys are GetType().ToString() names, so handlers apply only to records whose runtime
        /// type has exactly that name, not to subclasses or base types.
        /// </summary>
        private Dictionary<string, List<Func<CGroup, RecordValidationEventArgs>>> m_record = new Dictionary<string, List<Func<CGroup, RecordValidationEventArgs>>>();
        private Dictionary<string, List<Func<CGroup, string, object, ColumnValidationEventArgs>>> m_column = new Dictionary<string, List<Func<CGroup, string, object, ColumnValidationEventArgs>>>();

        public void AddValidation<F>(F recordToValidate, RecordValidationEventHandler<F> validation) where F : CGroup
        {
            // Uses the instance's runtime type, not F, so passing a subclass instance registers
            // under the subclass name.
            string name = recordToValidate.GetType().ToString();
            if (!m_record.ContainsKey(name))
                m_record.Add(name, new List<Func<CGroup, RecordValidationEventArgs>>());
            m_record[name].Add(delegate(CGroup record)
            {
                // Validate looks handlers up by the record's type name, so the record reaching
                // this cast has the same type name as the registering instance.
                RecordValidationEventArgs<F> args = new RecordValidationEventArgs<F>((F)record);
                validation(this, args);
                return args;
            });
        }

        public void AddValidation<F>(F recordToValidate, ColumnValidationEventHandler<F> validation) where F : CGroup
        {
            string name = recordToValidate.GetType().ToString();
            if (!m_column.ContainsKey(name))
                m_column.Add(name, new List<Func<CGroup, string, object, ColumnValidationEventArgs>>());
            m_column[name].Add(delegate(CGroup record, string column, object value)
            {
                ColumnValidationEventArgs<F> args = new ColumnValidationEventArgs<F>((F)record, column, value);
                validation(this, args);
                return args;
            });
        }

        /// <summary>
        /// The name must be in the GetType().ToString() form used as the key, for example
        /// namespace-qualified.
        /// </summary>
        public bool HasValidator(string recordToValidateName)
        {
            return m_record.ContainsKey(recordToValidateName) || m_column.ContainsKey(recordToValidateName);
        }

        public IDataErrorInfo Validate(CGroup record)
        {
            ValidationResult result = new ValidationResult();
            string name = record.GetType().ToString();

            List<Func<CGroup, RecordValidationEventArgs>> recordHandlers;
            if (m_record.TryGetValue(name, out recordHandlers))
            {
                foreach (Func<CGroup, RecordValidationEventArgs> handler in recordHandlers)
                {
                    // Non-empty texts are joined with Environment.NewLine: handlers returning "A",
                    // null and "B" give Error "A" + newline + "B".
                    string text = handler(record).ErrorText;
                    if (!string.IsNullOrEmpty(text))
                        result.Error = string.IsNullOrEmpty(result.Error) ? text : result.Error + Environment.NewLine + text;
                }
            }

            List<Func<CGroup, string, object, ColumnValidationEventArgs>> columnHandlers;
            if (m_column.TryGetValue(name, out columnHandlers))
            {
                // GetFields() without binding flags returns public fields, static ones included,
                // which the next check skips along with names starting with "__CLA".
                foreach (FieldInfo field in record.GetType().GetFields())
                {
                    if (field.IsStatic || field.Name.StartsWith("__CLA"))
                        continue;
                    // Every column handler sees every field; a handler picks the columns it checks
                    // from ColumnName.
                    foreach (Func<CGroup, string, object, ColumnValidationEventArgs> handler in columnHandlers)
                    {
                        string text = handler(record, field.Name, field.GetValue(record)).ErrorText;
                        // Only the first error reported for a field is kept; later handlers' texts
                        // for that field are dropped.
                        if (!string.IsNullOrEmpty(text) && !result.Columns.ContainsKey(field.Name))
                            result.Columns.Add(field.Name, text);
                    }
                }
            }
            // Error stays null when no record handler set text, and Columns stays empty when no
            // column handler did.
            return result;
        }

        private class ValidationResult : IDataErrorInfo
        {
            /// <summary>
            /// Filled by Validate with field name to error text; only fields with an error appear.
            /// </summary>
            public Dictionary<string, string> Columns = new Dictionary<string, string>();

            public string Error { get; set; }

            public string this[string columnName]
            {
                get
                {
                    string text;
                    // Leaves text null for a column with no error, so the indexer returns null.
                    Columns.TryGetValue(columnName, out text);
                    return text;
                }
            }
        }
    }
}
