/*
 * Runs element operators over a FileQueryReader. ElementAt, First, Single and Last advance the
 * reader with Read and project the current record, with orDefault choosing between default(T) and
 * an exception when no record comes. CreatePartioningSubqueryWhere instead turns each record into
 * one AND group of field = value tests and joins the groups with OR.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace LINQToFileProvider.Language
{
    /// <summary>
    /// Define actions for element operators of EQ methods.
    /// </summary>
    class ElementExecutors
    {
        /// <summary>
        /// Takes the first record the reader yields, with no index applied here; with none it
        /// throws ArgumentOutOfRangeException unless orDefault.
        /// </summary>
        public static T ElementAt<T>(FileQueryReader reader, Func<FileQueryReader, T> projector, bool orDefault)
        {
            T result = default(T);
            if (reader.Read())
            {
                return projector(reader);
            }
            if (!orDefault)
            {
                throw new ArgumentOutOfRangeException();
            }
            return result;
        }

        public static T First<T>(FileQueryReader reader, Func<FileQueryReader, T> projector, bool orDefault)
        {
            T result = default(T);
            if (reader.Read())
                return projector(reader);

            if (!orDefault)
            {
                throw new InvalidOperationException("There are no records satisfying the requirements.");
            }
            return result;

        }

        public static T Single<T>(FileQueryReader reader, Func<FileQueryReader, T> projector, bool orDefault)
        {
            T result = default(T);
            if (reader.Read())
            {
                result = projector(reader);
                // A second successful Read means more than one record, which throws even when
                // orDefault is set.
                if (reader.Read())
                    throw new InvalidOperationException("Source sequence contains more than one matching item.");

                return result;
            }

            if (!orDefault)
            {
                throw new InvalidOperationException("There are no records satisfying the requirements.");
            }
            return result;
        }

        public static T Last<T>(FileQueryReader reader, Func<FileQueryReader, T> projector, bool orDefault)
        {
            T result = default(T);
            bool success = false;
            // Every record is projected and only the last kept, so the projector runs once per
            // record.
            while (reader.Read())
            {
                success = true;
                result = projector(reader);
            }

            if (!success && !orDefault)
            {
                throw new InvalidOperationException("There are no records satisfying the requirements.");
            }
            return result;
        }

        public static bool Any<T>(FileQueryReader reader, Func<FileQueryReader, T> projector, bool orDefault)
        {
            // Answers from a single Read: true when at least one record exists.
            return reader.Read();
        }

        public static T Aggregate<T>(FileQueryReader reader, Func<FileQueryReader, T> projector, bool orDefault)
        {
            // The reader is not advanced here; the projector receives it as it stands.
            return projector(reader);
        }

        public static string CreatePartioningSubqueryWhere(FileQueryReader reader, Dictionary<string, Delegate> fieldsMap)
        {
            StringBuilder partitioningQuery = new StringBuilder();

            // Two records with fields A and B whose delegates return 1, 2 and 3, 4 give ((A = 1
            // AND B = 2) OR (A = 3 AND B = 4)); values are appended exactly as the delegates
            // return them.
            while (reader.Read())
            {
                StringBuilder groupCondition = new StringBuilder();
                partitioningQuery.Append(" OR ");
                partitioningQuery.Append("(");

                foreach (KeyValuePair<string, Delegate> item in fieldsMap)
                {
                    groupCondition.Append(" AND ");

                    // Each delegate must be a Func<FileQueryReader, string>, or the cast throws
                    // InvalidCastException.
                    Func<FileQueryReader, string> func = (Func<FileQueryReader, string>)item.Value;
                    groupCondition.Append(item.Key + " = " + func(reader));
                }
                // Every term carries a leading AND, so the first one is cut off; an empty
                // fieldsMap leaves () for that record.
                groupCondition = groupCondition.Length == 0 ? groupCondition : groupCondition.Remove(0, " AND ".Length);
                partitioningQuery.Append(groupCondition + ")");

            }

            partitioningQuery = partitioningQuery.Length == 0 ? partitioningQuery :
                partitioningQuery.Remove(0, " OR ".Length);
            // With no records the result is ().
            return "(" + partitioningQuery + ")";
        }
    }
}
