/*
 * Defines the vocabulary and callback contract for delivering report-definition parse results.
 * Enums and two small structs describe units, bands, controls, field types, joins, relations and
 * geometry. IParseListener receives a callback named for each kind of element. Reports, bands,
 * joins, files, records and groups have Parsing/Parsed pairs, other elements only a Parsed call,
 * and OnParseFinished is the last method declared. Optional settings travel as Nullable values, so
 * an absent setting stays distinct from zero.
 */
using System;
using System.Collections.Generic;

namespace ReportConvert.TxrParser
{
    /// <summary>
    /// None is value 0, so it is what a default or uninitialised MeasureUnits holds.
    /// </summary>
    public enum MeasureUnits
    {
        None,
        Thous,
        MM,
        Points,
    }

    public enum ReportBand
    {
        Form,
        ReportHeader,
        ReportFooter,
        GroupHeader,
        GroupFooter,
        PageHeader,
        PageFooter,
        Detail,
    }

    public enum ReportControl
    {
        Group,
        String,
        Text,
        CheckBox,
        Line,
        VLine,
        Box,
        Ellipse,
        Image,
        List,
        Option,
        Radio,
    }

    /// <summary>
    /// None is 0 and thus the default; OnControlParsed and OnTotalFieldParsed take this type
    /// directly rather than as Nullable, so None is their only way to say no aggregate.
    /// </summary>
    public enum AggregateFunction
    {
        None,
        Sum,
        Count,
        Min,
        Max,
        Average,
    }

    /// <summary>
    /// Has no None member; OnControlParsed takes it as Nullable&lt;Alignment&gt;, so null is the
    /// only way to leave alignment unset there.
    /// </summary>
    public enum Alignment
    {
        Left,
        Right,
        Center,
        Decimal,
    }

    /// <summary>
    /// OnJoinParsing takes Nullable&lt;JoinKind&gt;, so null and None are two distinct values a
    /// listener may receive and must tell apart.
    /// </summary>
    public enum JoinKind
    {
        None,
        Normal,
        Left,
        Right,
    }

    /// <summary>
    /// Members take values from 0 upward in declaration order, so Blob is the default; inserting a
    /// member shifts the numeric value of every later one.
    /// </summary>
    public enum FieldType
    {
        Blob,
        Memo,
        Bfloat4,
        Bfloat8,
        Byte,
        Cstring,
        Date,
        Decimal,
        Long,
        Pdecimal,
        Pstring,
        Real,
        Short,
        Sreal,
        String,
        Time,
        Ulong,
        Ushort,
        Group,
    }

    public enum RelationKind
    {
        OneToMany,
        ManyToOne,
    }

    /// <summary>
    /// Position and size as four independent Nullable&lt;int&gt; values; default(AT) has all four
    /// null, and any subset may be set.
    /// </summary>
    public struct AT
    {
        public Nullable<int> left;
        public Nullable<int> top;
        public Nullable<int> width;
        public Nullable<int> height;
    }

    /// <summary>
    /// Same shape as AT, but right and bottom replace width and height; each side may be null on
    /// its own.
    /// </summary>
    public struct Margins
    {
        public Nullable<int> left;
        public Nullable<int> top;
        public Nullable<int> right;
        public Nullable<int> bottom;
    }

    /// <summary>
    /// Extends IDisposable, so every implementer must provide Dispose and can be held in a using
    /// block by its owner.
    /// </summary>
    public interface IParseListener : IDisposable
    {
        #region Library

        void OnLibraryHeaderParsed (Nullable<int> version, string endUser, string devPassword, Nullable<int> option,
                                    string description);

        #endregion

        #region Report

        /// <summary>
        /// AT and Margins hold bare integers; the units argument here is the only MeasureUnits
        /// parameter in the whole interface.
        /// </summary>
        void OnReportParsing (string label, AT at, FontInfo fontInfo, Margins margins, Nullable<int> lineSpacing,
                              Nullable<int> color, bool landscape, string description, MeasureUnits units, Paper paper);

        void OnReportParsed ();

        #endregion

        #region Bands

        void OnBandParsing (
            string label,
            ReportBand bandType,
            string groupVar,
            AT at,
            FontInfo fontInfo,
            bool alone,
            Nullable<int> lineSpacing,
            Nullable<int> backColor,
            string ifExpr
            );

        void OnBandParsed ();

        #endregion

        #region Controls

        void OnControlGroupParsed ();

        /// <summary>
        /// One method serves every ReportControl kind, so arguments that do not apply to a given
        /// kind still arrive; the bool flags cannot express absence the way the Nullable parameters
        /// do.
        /// </summary>
        void OnControlParsed (
            ReportControl controlType,
            string picture,
            string id,
            string text,
            string use,
            AT at,
            FontInfo fontInfo,
            Nullable<int> lineSpacing,
            Nullable<int> color,
            Nullable<int> backgroundColor,
            AggregateFunction agrFunc,
            bool transparent,
            Nullable<Alignment> alignment,
            Nullable<int> indent,
            bool boxed,
            Nullable<int> rtf,
            bool skip,
            bool resize,
            bool pageNo,
            Nullable<int> lineWidth,
            bool round
            );

        #endregion

        #region Views

        void OnViewParsed (string label, string primaryFilename, string filter, string range, string order, string key, bool opt);

        /// <summary>
        /// linkFields is an array, unlike the List&lt;string&gt; taken by the index and key
        /// callbacks.
        /// </summary>
        void OnJoinParsing (string fileName, string joinExpression, string keyName, string [] linkFields, Nullable<JoinKind> joinKind, bool child);

        void OnJoinParsed ();

        #endregion

        #region Files

        void OnFileParsing (string fileLabel, string pre, bool create, bool hide, bool reclaim, bool encrypt, bool oem,
                            bool bindable, bool thread, string owner, string driver, string driverString, string driverDll,
                            string driverText, string name, string description);

        void OnMemoParsed (string label, Nullable<int> size, string prompt, string header, bool binary, string type);

        /// <summary>
        /// Has exactly the same parameter list as OnKeyParsed, so the two differ only in which
        /// callback is invoked.
        /// </summary>
        void OnIndexParsed (string label, string name, bool dup, bool hide, bool nocase, bool opt, bool primary, List <string> fields);

        void OnKeyParsed (string label, string name, bool dup, bool hide, bool nocase, bool opt, bool primary, List<string> fields);

        void OnRecordParsing ();

        void OnRecordParsed ();

        void OnGroupParsing (string label, string prompt, string header, string over);

        void OnGroupParsed ();

        void OnFieldParsed (
            string label,
            FieldType fieldType,
            Nullable<int> size,
            Nullable<int> places,
            string name,
            string picture,
            string reportPicture,
            bool binary,
            bool hide,
            string pre,
            string link,
            string over,
            string prompt,
            string header,
            Nullable<int> dim,
            string description
            );

        void OnFileParsed ();

        #endregion

        #region Fields

        void OnTotalFieldParsed (string label, string picture, string use, AggregateFunction agrFunc, bool pageNo, string description, bool page, string tally, string reset);

        void OnFormulaFieldParsed (string label, string picture, string valueExpr, string ifExpr, string thenExpr, string elseExpr,
                                   string description);

        void OnRuntimeFieldParsed (string label, string picture, string promptMessage, string validationFormula, string errorMessage,
                                   string defValue, bool required, string description);

        #endregion

        #region Relations

        /// <summary>
        /// Carries one field map per side of the relation: fileFieldMap next to fileLabel and
        /// fileKey, relFileFieldMap next to relFileLabel and relFileKey.
        /// </summary>
        void OnRelationParsed (string label, RelationKind relType, string fileLabel, string fileKey, IList<RelationFieldMap> fileFieldMap,
                               string relFileLabel, string relFileKey, IList<RelationFieldMap> relFileFieldMap);

        #endregion

        #region Misc

        void OnPathParsed (string filename, string path);

        void OnExternalParsed (string label, int argNum, string dll, string description);

        #endregion

        #region Source

        void OnSourceParsed (string name);

        #endregion

        /// <summary>
        /// Takes no arguments; unlike the other callbacks it carries no element data.
        /// </summary>
        void OnParseFinished ();
    }
}
