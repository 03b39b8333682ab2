/*
 * Checks that Clarion field declarations parse into dictionary fields and survive being written
 * back as text. DDField.GetFields either takes one block of CRLF-separated text or an array of
 * lines with a starting line number. A GROUP line opens a DDContainerField that collects the
 * following lines until its END. ToDetailedString produces text that GetFields can read again,
 * which lets several tests parse, write and parse once more.
 */
using System;
using System.Collections.Generic;
using DorbeVo.DataDictionary.Design;
using DorbeVo.DataDictionary.Schema;
using Xunit;

namespace DorbeVo.DataDictionary.Tests
{
    // Clarion declaration text read into dictionary fields and written back.
    public class ClarionTextTests
    {
        /// <summary>
        /// Labels start in the first column. The lines between GROUP and END belong to Address, so
        /// the block gives four top-level fields and not five.
        /// </summary>
        const string Declarations =
            "Name      STRING(20)\r\n" +
            "Age       LONG\r\n" +
            "Address   GROUP\r\n" +
            "Street      STRING(30)\r\n" +
            "          END\r\n" +
            "Price     DECIMAL(9,2)\r\n";

        [Fact]
        public void DeclarationsBecomeFields()
        {
            List<DataDictionaryItem> fields = DDField.GetFields(Declarations);

            Assert.Equal(new[] { "Name", "Age", "Address", "Price" }, fields.ConvertAll(f => ((DDField)f).Label).ToArray());
            DDField name = (DDField)fields[0];
            Assert.Equal(FieldType.STRING, name.DataType);
            Assert.Equal(20u, name.Characters);
            DDField price = (DDField)fields[3];
            Assert.Equal(FieldType.DECIMAL, price.DataType);
            // In DECIMAL(9,2) the first number becomes Characters and the second becomes Places.
            Assert.Equal(9u, price.Characters);
            Assert.Equal((ushort)2, price.Places);
            // Street appears only inside the container, which is why the label list above has no
            // Street.
            DDContainerField address = Assert.IsType<DDContainerField>(fields[2]);
            Assert.Equal("Street", ((DDField)address.Fields[0]).Label);
        }

        [Fact]
        public void FieldWrittenAsTextReadsBackTheSame()
        {
            DDField price = (DDField)DDField.GetFields("Price DECIMAL(9,2)")[0];

            string text = price.ToDetailedString(0, DictionaryItemClipboardFormat.Text, false);
            DDField again = (DDField)DDField.GetFields(text)[0];

            Assert.Equal("Price", again.Label);
            Assert.Equal(FieldType.DECIMAL, again.DataType);
            Assert.Equal(9u, again.Characters);
            Assert.Equal((ushort)2, again.Places);
        }

        [Fact]
        public void FieldWithADescriptionInParenthesesReadsBackWithItsId()
        {
            DDField price = (DDField)DDField.GetFields("Price DECIMAL(9,2)")[0];
            price.Description = "price (net)";
            // With the last argument true, the written text carries the field's Id, and the parser
            // reads it back. The description's own parentheses must not be taken for the (9,2)
            // size.
            string text = price.ToDetailedString(0, DictionaryItemClipboardFormat.Text, true);
            DDField again = (DDField)DDField.GetFields(text)[0];
            Assert.Equal(price.Id, again.Id);
            Assert.Equal((ushort)2, again.Places);
        }

        [Fact]
        public void CopiedGroupKeepsTheSourcesPrefixAndCountsItsNewFields()
        {
            // The third argument is the number of the first line, used in error reports (see the
            // 10 → 11 case below).
            FieldList list = DDField.GetFields(null, new[] { "Address GROUP,PRE(ADR)", "Street STRING(30)", "END" }, 0);
            DDContainerField address = (DDContainerField)list.Fields[0];
            DDContainerField copy = (DDContainerField)address.Copy(list, true);
            Assert.Equal("ADR", address.Prefix);
            // Copying into the list that already holds the ADR group gives the copy a distinct
            // prefix, ADR2, and its data-type prefix follows it.
            Assert.Equal("ADR2", copy.Prefix);
            Assert.Equal("ADR2", copy.DataTypePrefix);

            FieldList other = DDField.GetFields(null, new[] { "Code STRING(8)" }, 0);
            copy = (DDContainerField)address.Copy(other, true);
            other.AddField(copy);
            copy.AddField((DDField)DDField.GetFields("Zip STRING(5)")[0].Copy(copy, true));
            // The list's size counts the new field added to the copy after the copy joined the
            // list: Code 8 + Street 30 + Zip 5 = 43.
            Assert.Equal(43ul, other.Size);
        }

        [Fact]
        public void NestedGroupWrittenAsTextStaysAGroup()
        {
            DDField origin = (DDField)DDField.GetFields("Origin GROUP\r\nGeo GROUP\r\nLat DECIMAL(9,6)\r\nEND\r\nEND\r\n")[0];

            string text = origin.ToDetailedString(0, DictionaryItemClipboardFormat.Text, false);
            // Writing the outer group must also write the inner GROUP and both ENDs, or Geo would
            // come back flattened.
            DDContainerField again = Assert.IsType<DDContainerField>(Assert.Single(DDField.GetFields(text)));
            DDContainerField geo = Assert.IsType<DDContainerField>(Assert.Single(again.Fields));

            Assert.Equal("Lat", ((DDField)geo.Fields[0]).Label);
        }

        [Fact]
        public void BadDeclarationsAreRefusedWithTheirLine()
        {
            ParsingException open = Assert.Throws<ParsingException>(() =>
                DDField.GetFields(null, new[] { "Name STRING(20)", "Age LONG(" }, 10));
            // The failing line is the second one (index 1), so with a first line of 10 it is
            // reported as 11.
            Assert.Equal(11, open.Line);

            // An END with no open GROUP is refused as well.
            Assert.Throws<ParsingException>(() => DDField.GetFields(null, new[] { "Name STRING(20)", "END" }, 0));
        }
    }
}
