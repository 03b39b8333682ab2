/*
 * Assigns next values to a group of auto-increment fields of a file record by querying the file
 * through FileQueryProvider. CreateInstance picks a variant by index: with 0 every listed field is
 * incremented from a cached running maximum. Otherwise the first index fields stay fixed, and the
 * rest get the maximum among rows sharing the record's fixed values. Process builds a
 * Queryable.Max expression per field, optionally filtered by the variant's where clause, runs it,
 * adds 1 and writes the result into the record through reflection.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Reflection;
using Clarion;

namespace LINQToFileProvider.QueryExtensions.AutoIncrement
{
    abstract class CompoundAutoInc : IAutoIncInstance
    {
        /// <summary>
        /// Placeholder until CreateInstance overwrites it; the subclass constructors never set it.
        /// </summary>
        private string m_label = "Must Call CreateInstance";
        public string Label { get { return m_label; } }

        /// <summary>
        /// Supplies the predicate applied before taking a field's maximum when GetMaxValues runs
        /// with useWhere true; it must be a lambda over recordType.
        /// </summary>
        protected abstract LambdaExpression GetWhereClause(Type recordType, string field);


        protected List<string> m_autoincFields = new List<string>();
        protected CFile m_file;

        /// <summary>
        /// Example: fields [A, B, C] with index 2 keep A and B fixed and auto-increment C; index 0
        /// auto-increments all three.
        /// </summary>
        public static CompoundAutoInc CreateInstance(string label, CFile file, List<string> fields, int index)
        {
            CompoundAutoInc result = index == 0 ? new CompoundAllAutoInc(file, fields) : new CompoundCommonAutoInc(file, fields, index);
            result.m_label = label;
            return result;
        }

        /// <summary>
        /// The record is changed in place through reflection and also returned; each call queries
        /// through a new provider.
        /// </summary>
        public virtual CGroup Process(CGroup record)
        {
            //1. retrieve max values for autoinc fields
            FileQueryProvider provider = new FileQueryProvider();
            IFileQuery queryFile = provider.GetQueryableFile(m_file);
            Expression source = Expression.Constant(queryFile);
            Type recordType = record.GetType();
            Dictionary<string, ClaAny> max = GetMaxValues(provider, source, recordType, m_autoincFields, true);

            //2. increment values for autoinc fields 
            record = Increment(record, max);
            return record;
        }

        public List<string> GetAutoIncFields()
        {
            return m_autoincFields;
        }

        public bool ContainsField(string fieldName)
        {
            return m_autoincFields.Contains(fieldName);
        }

        /// <summary>
        /// Each field's where clause is applied to the unfiltered source on its own, so one field's
        /// maximum is not filtered by another field's clause.
        /// </summary>
        protected Dictionary<string, ClaAny> GetMaxValues(FileQueryProvider provider, Expression source, Type recordType, List<string> fields, bool useWhere)
        {
            Dictionary<string, ClaAny> values = new Dictionary<string, ClaAny>();

            ParameterExpression p = Expression.Parameter(recordType, "g");

            foreach (string field in fields)
	        {
                Expression fieldSource = source;
                if (useWhere)
                {
                LambdaExpression lambdaWhere = GetWhereClause(recordType, field);

                    fieldSource = Expression.Call(typeof(System.Linq.Queryable), "Where",
                        new Type[] { recordType },
                        source, lambdaWhere);
                }

                // Its FieldType supplies the TResult type argument of Queryable.Max, so each name
                // must match a public field of the record type exactly.
                FieldInfo fieldInfo = recordType.GetField(field);

                LambdaExpression lambdaMax = Expression.Lambda(
                    Expression.PropertyOrField(p, field),
                    p
                    );

                Expression maxExpression = Expression.Call(typeof(System.Linq.Queryable), "Max",
                    new Type[] { recordType, fieldInfo.FieldType },
                    fieldSource, lambdaMax);

                object max = provider.Execute(maxExpression);

                values.Add(field, new ClaAny(max));
	        }

            return values;
        }

        /// <summary>
        /// Writes max plus 1 into each named field, located on the record's runtime type; a stored
        /// maximum of 41 becomes 42.
        /// </summary>
        protected static CGroup Increment(CGroup record, Dictionary<string, ClaAny> values)
        {
            ClaAny value = new ClaAny(1);

            foreach (KeyValuePair<string, ClaAny> item in values)
            {
                FieldInfo fieldInfo = record.GetType().GetField(item.Key);
                ClaAny newValue = ClaAny.Add(item.Value, value);
                fieldInfo.SetValue(record, newValue.Value);
            }
            
            return record;
        }


    }

    class CompoundAllAutoInc : CompoundAutoInc
    {
        /// <summary>
        /// Last value handed out per field, seeded from the unfiltered maximum at construction and
        /// replaced after each Process.
        /// </summary>
        Dictionary<string, object> m_maxValues = new Dictionary<string, object>();
        public CompoundAllAutoInc(CFile file, List<string> fields)
        {
            m_file = file;
            m_autoincFields = fields;
            RetrieveMax();
        }

        /// <summary>
        /// Relies on base.Process changing record in place; the new values are read back and cached
        /// so the next call filters from them.
        /// </summary>
        public override CGroup Process(CGroup record)
        {
            base.Process(record);
            //3. set local max values

            Type recordType = record.GetType();
            
            foreach (string field in m_autoincFields)
            {
                FieldInfo fieldInfo = recordType.GetField(field);
                m_maxValues[field] = fieldInfo.GetValue(record);
            }

            return record;
        }


        /// <summary>
        /// Limits the Max query to rows whose field is at least the cached value: with 10 cached,
        /// only rows from 10 up are scanned, and a maximum of 10 yields 11.
        /// </summary>
        protected override LambdaExpression GetWhereClause(Type recordType, string field)
        {
            ParameterExpression p = Expression.Parameter(recordType, "p");
            Expression left = Expression.PropertyOrField(p, field);
            Expression right = Expression.Constant(m_maxValues[field]);

            Expression body = Expression.GreaterThanOrEqual(left, right);

            return Expression.Lambda(body, p);
        }

        /// <summary>
        /// Runs without the where clause because m_maxValues is still empty here, and
        /// GetWhereClause would look the field up in it.
        /// </summary>
        void RetrieveMax()
        {
            FileQueryProvider provider = new FileQueryProvider();
            IFileQuery queryFile = provider.GetQueryableFile(m_file);
            Expression source = Expression.Constant(queryFile);
            Type recordType = m_file.__CLA_GetRecord().GetType();
            Dictionary<string, ClaAny> max = GetMaxValues(provider, source, recordType, m_autoincFields, false);
            foreach (var item in max)
            {
                m_maxValues.Add(item.Key, item.Value.Value);
            }
        }

    }

    class CompoundCommonAutoInc : CompoundAutoInc
    {
        private List<string> m_freeFields = new List<string>();

        /// <summary>
        /// Splits the ordered field list at index: positions below it become free fields matched by
        /// equality, and the rest are incremented.
        /// </summary>
        public CompoundCommonAutoInc(CFile file, List<string> fields, int index)
        {
            m_file = file;

            for (int i = 0, n = fields.Count; i < n; i++)
            {
                if (i < index)
                {
                    m_freeFields.Add(fields[i]);
                }
                else
                {
                    m_autoincFields.Add(fields[i]);
                }
            }
        }

        public override CGroup Process(CGroup record)
        {
            Type recordType = record.GetType();
            ParameterExpression p = Expression.Parameter(recordType, "p");
            
            Expression body = null;
            foreach (string field in m_freeFields)
            {
                FieldInfo fieldInfo = recordType.GetField(field);
                Expression left = Expression.PropertyOrField(p, field);
                Expression right = Expression.Constant(fieldInfo.GetValue(record));

                Expression eqExp = Expression.Equal(left, right);

                body = body == null ? eqExp : Expression.And(body, eqExp);
            }

            // Kept in a field because base.Process reaches it only through GetWhereClause; it is
            // cleared right after, so it applies to this call only.
            whereClause = Expression.Lambda(body, p);

            record = base.Process(record);

            whereClause = null;

            return record;
        }

        LambdaExpression whereClause;
        /// <summary>
        /// Returns the same predicate for every auto-increment field and ignores both parameters.
        /// </summary>
        protected override LambdaExpression GetWhereClause(Type recordType, string field)
        {
            return whereClause;
        }

    }
}
