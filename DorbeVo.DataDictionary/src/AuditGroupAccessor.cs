/*
 * Turns an AuditGroup's raw ids and Clarion date and time values into readable audit details: the
 * creating and modifying user names, dictionary version numbers and DateTime stamps. The
 * constructor stores the DataDictionaryFile and calls Update, which looks each id up through that
 * file's Users and DictionaryVersions tables and caches the results in private fields. The
 * read-only properties and ToString only report those cached values, so they reflect the
 * AuditGroup most recently passed to Update.
 */
using System;
using System.Text;
using ICSharpCode.Core;
using Clarion;
using Dictionary=DorbeVo.DataDictionary.DataDictionaryFile;

namespace DorbeVo.DataDictionary
{
    /// <summary>
    /// A utility class to use when you realy want to fetch and access
    /// all the Audit information for a file.
    /// </summary>
    public class AuditGroupAccessor
    {
        [ClaOffset(1)] private DataDictionaryFile _DCTFile;
        [ClaOffset(52)] private string _CreateUser;
        [ClaOffset(53)] private DateTime _CreateDate;
        [ClaOffset(54)] private int _CreateVersion = 0;
        [ClaOffset(55)] private string _ModifiedUser;
        [ClaOffset(56)] private DateTime _ModifiedDate;
        [ClaOffset(57)] private int _ModifiedVersion = 0;
        
		/// <summary>
		/// Both arguments must be non-null, and the file is stored before Update runs because
		/// Update reads it for every lookup.
		/// </summary>
		public AuditGroupAccessor(DataDictionaryFile DCTFile, AuditGroup ag)
        {
            if (DCTFile == (DataDictionaryFile)null) throw new ArgumentNullException("DCTFile");
            if (ag == (AuditGroup)null) throw new ArgumentNullException("ag");
            _DCTFile = DCTFile;
            Update(ag);
        }

        public string CreateUser
        {
            get { return _CreateUser; }
        }
        
		public DateTime CreateDate
        {
            get { return _CreateDate; }
        }
        
		public int CreateVersion
        {
            get { return _CreateVersion; }
        }
        
		public string ModifiedUser
        {
            get { return _ModifiedUser; }
        }
        
		public DateTime ModifiedDate
        {
            get { return _ModifiedDate; }
        }
        
		public int ModifiedVersion
        {
            get { return _ModifiedVersion; }
        }

        /// <summary>
        /// Returns a string representation of the audit group
        /// </summary>
        /// <returns>a <c>string</c>.</returns>
		[NonProc]
        public override string ToString()
        {
            StringBuilder buf = new StringBuilder();

            // Produces "CreateUser:name-CreateDate:date-CreateVersion:n-ModifiedUser:..." with
            // each value in its default string form; a null user name appends nothing between its
            // label and the next one.
            buf.Append("CreateUser:");
            buf.Append(_CreateUser);
            buf.Append("-CreateDate:");
            buf.Append(_CreateDate.ToString());
            buf.Append("-CreateVersion:");
            buf.Append(_CreateVersion.ToString());
            buf.Append("-ModifiedUser:");
            buf.Append(_ModifiedUser);
            buf.Append("-ModifiedDate:");
            buf.Append(_ModifiedDate.ToString());
            buf.Append("-ModifiedVersion:");
            buf.Append(_ModifiedVersion.ToString());

            return buf.ToString();
        }
        
		[NonProc]
        public void Update(AuditGroup ag)
        {
            // One Users record serves both user lookups and one DictionaryVersions record serves
            // both version lookups, so each name or number is copied out before the next fetch
            // overwrites the record.
            Users.Record u = new Users.Record();
            DictionaryVersions.Record DV = new DictionaryVersions.Record();
            uint Hour = 0;
            uint Minute = 0;
            uint Second = 0;

            if (_DCTFile == null) throw new InvalidOperationException("The Dictionary File was not specified.");

            u = new Users.Record();
            _DCTFile.Users.FetchById(u, ag.CreateUser);
            _CreateUser = u.Name;

            _DCTFile.Users.FetchById(u, ag.ModifiedUser);
            _ModifiedUser = u.Name;

            DV = new DictionaryVersions.Record();
            _DCTFile.DictionaryVersions.FetchById(DV, ag.CreateVersionNumber);
            _CreateVersion = DV.VersionNumber;

            _DCTFile.DictionaryVersions.FetchById(DV, ag.ModifiedVersionNumber);
            _ModifiedVersion = DV.VersionNumber;

            // A zero date becomes DateTime.MinValue, and in that case the time value is not read
            // at all.
            if (ag.CreateDate == 0)
                _CreateDate = DateTime.MinValue;
            else 
            {
                // The time counts hundredths of a second: 360000 per hour, 6000 per minute and 100
                // per second, and the time modulo 100 goes to the last DateTime argument. For
                // example 4351220 gives hour 12; the remainder 31220 gives minute 5; the remainder
                // 1220 gives second 12; and 4351220 modulo 100 gives 20.
                Hour = (uint)((ClaDecimal)(int)ag.CreateTime / (ClaDecimal)360000);
                Minute = (uint)((ClaDecimal)(ag.CreateTime - (Hour * 100 * 60 * 60)) / (ClaDecimal)6000);
                Second = (uint)((ClaDecimal)(ag.CreateTime - (Hour * 100 * 60 * 60)
                    - (Minute * 6000)) / (ClaDecimal)100);

                _CreateDate = new DateTime(RTLProcs.YEAR(ag.CreateDate), RTLProcs.MONTH(ag.CreateDate),
                    RTLProcs.DAY(ag.CreateDate), (int)Hour, (int)Minute,
                    (int)Second, RTLSupport.Modulus(ag.CreateTime, 100));
            }

            if (ag.ModifiedDate == 0)
                _ModifiedDate = DateTime.MinValue;
            else
            {
                // The modified stamp is decoded the same way, reusing the Hour, Minute and Second
                // locals.
                Hour = (uint)((ClaDecimal)(int)ag.ModifiedTime / (ClaDecimal)360000);
                Minute = (uint)((ClaDecimal)(ag.ModifiedTime - (Hour * 100 * 60 * 60)) / (ClaDecimal)6000);
                Second = (uint)((ClaDecimal)(ag.ModifiedTime - (Hour * 100 * 60 * 60)
                    - (Minute * 6000)) / (ClaDecimal)100);

                _ModifiedDate = new DateTime(RTLProcs.YEAR(ag.ModifiedDate), RTLProcs.MONTH(ag.ModifiedDate),
                    RTLProcs.DAY(ag.ModifiedDate), (int)Hour, (int)Minute,
                    (int)Second, RTLSupport.Modulus(ag.ModifiedTime, 100));
            }
        }
    }
}
