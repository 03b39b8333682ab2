/*
 * Static helpers for the query code. They build the label-to-position map of a record, and
 * recognise record and file types by reflection. They copy or compare named record fields through
 * reflection, and read the filter and end-of-file state of a view. CheckOpen opens a file,
 * retrying once after creating or building it. UpdateKeyComponents works with FileProperties: it
 * clears the file's record buffer, then copies in only the primary key fields named by
 * GetKeyFields.
 */
#region Usings

using Clarion;
using LINQToFileProvider.Data;
using System;
using System.Collections.Generic;
using System.Reflection;


#endregion

namespace LINQToFileProvider.Language
{
    internal class FileUtils
    {
        /// <summary>
        /// Returns the text before the first '|', trimmed; "A:B | X" gives "A:B". Text with no '|'
        /// is returned unchanged.
        /// </summary>
        public static string StripLabel(string lbl)
        {
            int a = lbl.IndexOf("|");
            if (a == -1)
                return lbl;
            return lbl.Substring(0,a).Trim();
        }

        /// <summary>
        /// Asks WHO for the label at position 1, 2, … until it returns an empty label. The "PRE:"
        /// text is removed from each label before it is upper-cased. With no prefix, only ":" is
        /// removed, so ":NAME" becomes "NAME". Two labels that are the same after this make
        /// Dictionary.Add throw.
        /// </summary>
        public static Dictionary<string, int> GetFieldsMap(CGroup record)
        {
            Dictionary<string, int> result = new Dictionary<string, int>();
            int nextIdx = 1;
            string field = null;
            string pre = record.__CLA___GetPre();
            if (String.IsNullOrEmpty(pre))
            {
                pre = ":";
            }
            else
            {
                pre += ":";
            }
            pre = pre.ToUpper();

            do
            {
                field = RTLProcs.WHO(record, nextIdx);
                field = StripLabel(field);
                 
                if (field.Length == 0)
                    break;
                field = field.Contains(":") ? field.Replace(pre, "") : field;

                result.Add(field.ToUpper(), nextIdx);
                nextIdx++;

            }
            while (true);

            return result;
        }

        /// <summary>
        /// Returns the type of the first public field whose type derives directly from CGroup, or
        /// null when no field qualifies.
        /// </summary>
        public static Type GetFileRecordType(Type file)
        {
            Type result = null;
            FieldInfo[] fields = file.GetFields();
            foreach (FieldInfo member in fields)
            {
                if (IsClarionRecord(member))
                {
                    result = member.FieldType;
                    break;
                }
            }
            return result;
        }

        /// <summary>
        /// Only a direct subclass of CGroup matches; CGroup itself and deeper subclasses do not.
        /// </summary>
        public static bool IsClarionRecord(FieldInfo member)
        {
            return (member.FieldType.BaseType != null && member.FieldType.BaseType.Equals(typeof(CGroup)));
        }

        /// <summary>
        /// Unlike the FieldInfo overload, this one also accepts CGroup itself.
        /// </summary>
        public static bool IsClarionRecord(Type type)
        {
            return type.Equals(typeof(CGroup)) || (type.BaseType != null && type.BaseType.Equals(typeof(CGroup)));
        }

        /// <summary>
        /// Only the exact CFile type matches, not subclasses.
        /// </summary>
        public static bool IsClarionFile(Type type)
        {
            return type.Equals(typeof(CFile));
        }
        
        /// <summary>
        /// True when the two dates are equal.
        /// </summary>
        public static bool CompareClaDate(ClaDate left, ClaDate right)
        {
            return left.CompareTo(right) == 0;
        }
        
        /// <summary>
        /// True when the two times compare as equal.
        /// </summary>
        public static bool CompareClaTime(ClaTime left, ClaTime right)
        {
            return left.CompareTo(right) == 0;
        }


        /// <summary>
        /// Both values go through Convert.ToInt32, so T must convert to an int; a value that cannot
        /// be converted throws.
        /// </summary>
        public static bool LessThanClaDateTime<T>(T left,T right)
        {
            int l = Convert.ToInt32(left);
            int r = Convert.ToInt32(right);
            return l < r;
        }

        /// <summary>
        /// A view with no filter yields "", so callers can join strings without a null check.
        /// </summary>
        public static string GetViewFilter(CView view)
        {
            object result = view.GetProperty(PROP.FILTER, 0);
            return result != null ? result.ToString() : "";
        }

        /// <summary>
        /// Files are numbered from 1 to the PROP.FILES count. The view counts as at end as soon as
        /// any one of its files reports EOF.
        /// </summary>
        public static bool IsEOFView(CView view)
        {
            int filesCount = Convert.ToInt32(view.GetProperty(PROP.FILES, 0));
            for (int i = 1; i <= filesCount; i++)
            {
                CFile cFile = (CFile)view.GetProperty(PROP.FILE, i);
                if (RTLProcs.EOF(cFile) != 0)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Copies each listed member's value from newRecord into oldRecord by name. Returns false,
        /// with nothing copied, when the two record types differ. Every name must be a public field
        /// of the record type.
        /// </summary>
        public static bool UpdateRecord(CGroup oldRecord, CGroup newRecord, IEnumerable<MemberInfo> fieldsToUpdate)
        {
            Type type = oldRecord.GetType();
            if (!type.Equals(newRecord.GetType()))
                return false;
            foreach (MemberInfo member in fieldsToUpdate)
            {
                FieldInfo info = type.GetField(member.Name);
                object value = info.GetValue(newRecord);
                info.SetValue(oldRecord, value);
            }
            return true;
        }

        /// <summary>
        /// The file's record buffer is cleared first, so every field outside the primary key ends
        /// up blank. Returns false when the file has no primary key; the buffer is still cleared in
        /// that case.
        /// </summary>
        public static bool UpdateKeyComponents(FileProperties fileprop, CGroup newRecord)
        {
            RTLProcs.CLEAR(fileprop.Record);
            if (fileprop.PrimaryKey != null)
            {
               var fieldsToUpdate = fileprop.GetKeyFields(fileprop.PrimaryKey);
               return FileUtils.UpdateRecord(fileprop.Record, newRecord, fieldsToUpdate);
            }
            return false;
        }

        /// <summary>
        /// Same copy as the MemberInfo overload, but driven by field names such as those returned
        /// by FileProperties.GetKeyFields.
        /// </summary>
        public static bool UpdateRecord(CGroup oldRecord, CGroup newRecord, IEnumerable<string> fieldsToUpdate)
        {
            Type type = oldRecord.GetType();
            if (!type.Equals(newRecord.GetType()))
                return false;
            foreach (string member in fieldsToUpdate)
            {
                FieldInfo info = type.GetField(member);
                object value = info.GetValue(newRecord);
                info.SetValue(oldRecord, value);
            }
            return true;
        }

        /// <summary>
        /// Changes the given record and returns that same instance, not a copy.
        /// </summary>
        public static CGroup UpdateRecordField(CGroup record, string fieldName, object fieldValue)
        {
            Type type =  record.GetType();
            FieldInfo member = type.GetField(fieldName);
            member.SetValue(record, fieldValue);
            return record;
        }

        /// <summary>
        /// Returns the names of the members whose values differ. The list is also empty when the
        /// record types differ, so an empty result does not prove the records are equal.
        /// </summary>
        public static List<string> CompareRecords(CGroup oldRecord, CGroup newRecord, IEnumerable<MemberInfo> mappedMembers)
        {
            List<string> result = new List<string>();
            Type type = oldRecord.GetType();
            if (!type.Equals(newRecord.GetType()))
                return result;

            foreach (MemberInfo member in mappedMembers)
            {
                FieldInfo info = type.GetField(member.Name);
                object value1 = info.GetValue(newRecord);
                object value2 = info.GetValue(oldRecord);
                if (!value1.Equals(value2))
                    result.Add(member.Name);
            }
            return result;
        }

        /// <summary>
        /// Fields are resolved on each record's own type, so records of different types can be
        /// compared when both have the named fields. The method stops at the first difference, and
        /// an empty name list gives true.
        /// </summary>
        public static bool AreRecordsEqual(CGroup oldRecord, CGroup newRecord, IEnumerable<string> fieldsToCompare)
        {
            Type oldType = oldRecord.GetType();
            Type newType = newRecord.GetType();
            foreach (string member in fieldsToCompare)
            {
                FieldInfo oldInfo = oldType.GetField(member);
                FieldInfo newInfo = newType.GetField(member);
                object newValue = newInfo.GetValue(newRecord);
                object oldValue = oldInfo.GetValue(oldRecord);
                if (!newValue.Equals(oldValue))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Check if the value of a field is empty (not set,blank or NoRecord value).
        /// Clarion has no concept of NULL.
        /// </summary>
        /// <param name="record">Record that contains the field</param>
        /// <param name="fieldName">Field to check</param>
        public static bool IsFieldEmpty(CGroup record,string fieldName)
        {
            // A value-type field counts as empty when it equals its default; for an int field, 0
            // is empty. A reference-type field counts as empty only when it is null.
            Type type = record.GetType();
            FieldInfo member = type.GetField(fieldName);
            Type fieldType = member.FieldType;
            object value = member.GetValue(record);
            bool result = false;
            if (!fieldType.IsValueType)
            {
                result = value == null;
                return result;
            }

            result = value.Equals(Activator.CreateInstance(fieldType));
            return result;
        }

        #region RTL
        /// <summary>
        /// CheckOpen results a caller tells apart: Shared means the file was already open.
        /// </summary>
        public static class Open
        {
            public const int Shared = (int)ErrorCode.FileAlreadyOpen;
        }

        /// <summary>
        /// Check for any errors that occur while opening a table.
        /// <remarks>Throws InvalidOperationException if can't open the file.</remarks>
        /// </summary>
        public static int CheckOpen(CFile file)
        {
            // This overload always throws on failure instead of returning the code.
            return CheckOpen(file,true);
        }
        /// <summary>
        /// Check for any errors that occur while opening a table.
        /// </summary>
        public static int CheckOpen(CFile file,bool throwError)
        {
            // Runs at most two passes. In each pass, OPEN is tried, and code 5 gets a recovery
            // SEND and a second OPEN. Success or code 52 stops at once. A missing file is created
            // when PROP.CREATE is "1", and an unavailable file is built; the next pass then
            // reopens it. For example, FileNotFound followed by a successful CREATE leads to a
            // second OPEN that returns NoError. A failed CREATE or BUILD stops with that code.
            int code = 0;
            int cycle = 0;
            do
            {
                cycle++;
                RTLProcs.OPEN(file);
                code = RTLProcs.ERRORCODE();
                if (code == 05)     // DOS 'Access denied-file locked'
                {
                    RTLProcs.SEND(file, "Recover=10");
                    RTLProcs.OPEN(file);
                    code = RTLProcs.ERRORCODE();
                }
                if (code == (int)ErrorCode.NoError || code == 52) // 52:;File is already open
                {
                    break;
                }
                if (code == (int)ErrorCode.FileNotFound)
                {
                    string fileAutoCreate = (string)file.GetProperty(PROP.CREATE, 0); // "1" tells the system that the file must be automatically created when it doesn't exist.
                    if (fileAutoCreate == "1")
                    {
                        RTLProcs.CREATE(file);
                        code = RTLProcs.ERRORCODE();
                        if (code != (int)ErrorCode.NoError)
                            break;
                    }
                }
                else if (code == (int)ErrorCode.FileNotAvailable)
                {
                    RTLProcs.BUILD(file);
                    code = RTLProcs.ERRORCODE();
                    if (code != (int)ErrorCode.NoError)
                        break;
                }
            } while (cycle < 2);

            // The exception text reads ERRORCODE and ERROR again at this point, so it shows the
            // runtime's latest error.
            if (code != (int)ErrorCode.NoError && code != (int)ErrorCode.FileAlreadyOpen && throwError)
            {
                throw new InvalidOperationException(String.Format("Can't open the file '{0}'. Reason: ({1}) {2}", file.Name(), RTLProcs.ERRORCODE().ToString(), RTLProcs.ERROR()));
            }

            // Callers that pass throwError false can compare this code with Open.Shared or
            // NoError.
            return code;
        }

        #endregion

    }
}
