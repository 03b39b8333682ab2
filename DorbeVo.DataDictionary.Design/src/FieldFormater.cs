using System;
using System.Text;

namespace DorbeVo.DataDictionary.Design
{
    /// <summary>
    /// This class is used to create fields string depending on the
    /// DictionaryItemClipboardFormat.
    /// </summary>
    public sealed class FieldFormater
    {

        /// <summary>
        /// Converts the specified column to a field string. 
        /// </summary>
        /// <param name="format">The format.</param>
        /// <param name="column">The column.</param>
        /// <returns></returns>
        public static string ToString(DictionaryItemClipboardFormat format, IColumn column)
        {
            // Columns pass their own Binary and Reference flags. The IField overload below passes
            // false for both.
            return ToString(format, column.DataType, column.Binary, column.Dimension(0), column.Dimension(1),
                column.Dimension(2), column.Dimension(3), column.Characters, column.Places, column.ScreenPicture,
                column.InitialValue, column.BaseType, column.Reference);
        }

        /// <summary>
        /// Converts the specified field to a field string. 
        /// </summary>
        /// <param name="format">The format.</param>
        /// <param name="field">The field.</param>
        /// <returns></returns>
        public static string ToString(DictionaryItemClipboardFormat format, IField field)
        {
            return ToString(format, field.DataType, false, field.Dimension(0), field.Dimension(1),
                field.Dimension(2), field.Dimension(3), field.Characters, field.Places, field.ScreenPicture,
                field.InitialValue, field.BaseType, false);
        }

        /// <summary>
        /// Converts the specified values to string.
        /// </summary>
        /// <param name="format">The format.</param>
        /// <param name="type">The type.</param>
        /// <param name="binary">if set to <see langword="true"/> [binary].</param>
        /// <param name="dimension1">The dimension1.</param>
        /// <param name="dimension2">The dimension2.</param>
        /// <param name="dimension3">The dimension3.</param>
        /// <param name="dimension4">The dimension4.</param>
        /// <param name="characters">The characters.</param>
        /// <param name="places">The places.</param>
        /// <param name="picture">The picture.</param>
        /// <param name="initialValue">The initial value.</param>
        /// <param name="baseType">Type of the base.</param>
        /// <param name="isReference">if set to <see langword="true"/> [is reference].</param>
        /// <returns></returns>
        public static string ToString(DictionaryItemClipboardFormat format, FieldType type,
            bool binary, ushort dimension1, ushort dimension2, ushort dimension3, ushort dimension4,
            uint characters, ushort places, string picture, string initialValue, string baseType, bool isReference)
        {
            // The WithInitialValue formats are mapped to their plain versions, so later checks
            // compare only against DotNetFileStructure. Every other format drops the initial
            // value.
            if (format == DictionaryItemClipboardFormat.DotNetFileStructureWithInitialValue
                || format == DictionaryItemClipboardFormat.Win32FileStructureWithInitialValue)
            {
                if (format == DictionaryItemClipboardFormat.DotNetFileStructureWithInitialValue)
                {
                    format = DictionaryItemClipboardFormat.DotNetFileStructure;
                }
                else
                {
                    format = DictionaryItemClipboardFormat.Win32FileStructure;
                }
            }
            else
            {
                initialValue = "";
            }
            StringBuilder str = new StringBuilder();
            if (isReference)
            {
                // if it is a reference the field type should
                // point to the this action
                str.Append('&');
            }

            // if we are using dotNet file structure we need
            // to prefix some of the types with "CLA".
            if (format == DictionaryItemClipboardFormat.DotNetFileStructure)
            {
                // Only these four types get the prefix, and only in the .NET format. For example,
                // LONG becomes CLALONG.
                switch (type)
                {
                case FieldType.LONG:
                case FieldType.ULONG:
                case FieldType.DECIMAL:
                case FieldType.STRING:

                    str.Append("CLA");
                    break;
                default: break;
                }
            }

            // TYPE writes only the base type name, not the type keyword.
            if (type != FieldType.TYPE)
            {
                str.Append(type.ToString());
            }

            switch (type)
            {
            case FieldType.LIKE:
                str.Append("(").Append(baseType).Append(")");
                break;
            case FieldType.TYPE:
                // we do not need to tell the string if it is
                // a type
                str.Append(baseType);
                break;
            case FieldType.GROUP:
            case FieldType.QUEUE:
                if (!string.IsNullOrEmpty(baseType))
                {
                    str.Append("(");
                    str.Append(baseType);
                    str.Append(")");
                }
                break;
            // With an initial value, the escaped and padded text is written in quotes. Otherwise
            // the length is written. For example, STRING with 20 characters gives STRING(20), or
            // CLASTRING(20) in the .NET format.
            case FieldType.STRING:
            case FieldType.CSTRING:
            case FieldType.PSTRING:
                str.Append("(");
                if (!string.IsNullOrEmpty(initialValue))
                {
                    str.Append("'").Append(StringToClaString(initialValue, characters)).Append("'");
                }
                else
                {
                    str.Append(characters);
                }
                str.Append(")");
                break;
            case FieldType.MEMO:
                str.Append("(").Append(characters).Append(")");
                break;
            // For example, 7 characters and 2 places give DECIMAL(7,2).
            case FieldType.DECIMAL:
            case FieldType.PDECIMAL:
                str.Append("(").Append(characters).Append(',').Append(places).Append(")");
                break;
            case FieldType.PICTURE:
                str.Append("(").Append(picture).Append(")");
                break;
            // Other types write the initial value unquoted, and only when it is non-empty.
            default:
                if (!string.IsNullOrEmpty(initialValue))
                {
                    str.Append("(").Append(initialValue).Append(")");
                }
                break;
            }


            if (binary)
            {
                str.Append(",Binary");
            }

            // Dimensions are nested, so a zero ends the list. For example, 3,4,0,5 gives
            // ",DIM(3,4)" and 0,4 gives nothing.
            if (dimension1 > 0)
            {
                str.Append(",DIM(");
                str.Append(dimension1);
                if (dimension2 > 0)
                {
                    str.Append(",");
                    str.Append(dimension2);
                    if (dimension3 > 0)
                    {
                        str.Append(",");
                        str.Append(dimension3);
                        if (dimension4 > 0)
                        {
                            str.Append(",");
                            str.Append(dimension4);
                        }
                    }
                }
                str.Append(")");
            }

            return str.ToString();
        }



        /// <summary>
        /// Strings to cla string.
        /// </summary>
        /// <param name="inStr">The in STR.</param>
        /// <param name="length">The length.</param>
        /// <returns></returns>
        public static string StringToClaString(string inStr, uint length)
        {
            // Escapes the text of a quoted literal. A single quote is doubled, and a '{' or '<'
            // directly followed by a digit is written twice. For example, it's becomes it''s and
            // a{2 becomes a{{2.
            StringBuilder outStr = new StringBuilder();
            char prevChar = '\0';
            char curChar;

            foreach (char ch in inStr)
            {
                curChar = ch;

                // prevChar holds '{' or '<' only for the one character that follows it.
                if (prevChar != '\0' && char.IsNumber(curChar))
                {
                    outStr.Append(prevChar);
                }
                outStr.Append(curChar);

                prevChar = '\0';
                if (curChar == '{' || curChar == '<')
                {
                    prevChar = curChar;
                }
                else if (curChar == '\'')
                {
                    outStr.Append(curChar);
                }
            }

            // Padding is based on the unescaped length, and text at or over the length is never
            // padded. For example, "abc" with length 6 gets three spaces, while with length 10 it
            // gets " {7}".
            if (inStr.Length < length)
            {
                if (inStr.Length > length - 5)
                {
                    outStr.Append(' ', (int)((long)length - inStr.Length));
                }
                else
                {
                    outStr.Append(" {");
                    outStr.Append(length - inStr.Length);
                    outStr.Append("}");
                }
            }
            return outStr.ToString();
        }

    }
}
