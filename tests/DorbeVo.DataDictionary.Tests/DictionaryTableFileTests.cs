/*
 * Exercises a dictionary table and DataDictionaryFile.Open on the Clarion runtime. Each test gets
 * a fresh temporary folder that is deleted on dispose. Rows are added through the table's record
 * buffer with RTLProcs calls. The tests check that a SET/NEXT key walk, a GET by key, and a lookup
 * of a missing key each return the expected rows or error code.
 */
using System;
using System.IO;
using Clarion;
using Xunit;

namespace DorbeVo.DataDictionary.Tests
{
    // A dictionary table (the FILE declarations of the dictionary file) on the runtime's managed driver.
    public class DictionaryTableFileTests : IDisposable
    {
        readonly string dir = Path.Combine(Path.GetTempPath(), "dct-" + Guid.NewGuid().ToString("N"));

        public DictionaryTableFileTests()
        {
            Directory.CreateDirectory(dir);
        }

        public void Dispose()
        {
            Directory.Delete(dir, true);
        }

        static void Add(Keys keys, string id, string table, int order, string name)
        {
            // Clearing the shared record buffer first keeps values from the previous row out of
            // fields this row doesn't set.
            Keys.Record r = keys.__CLA_CVar_Record;
            RTLProcs.CLEAR(r);
            r.IdKey = new ClaString(id);
            r.IdTable = new ClaString(table);
            r.Order = order;
            r.Name = new ClaString(name);
            r.Audit.CreateDate = new ClaDate(80000);
            RTLProcs.ADD(keys);
            Assert.Equal(0, RTLProcs.ERRORCODE());
        }

        [Fact]
        public void RowsAreKeptAndFoundByTheirKeys()
        {
            Keys keys = new Keys();
            keys[PROP.NAME] = Path.Combine(dir, "keys.dat");
            RTLProcs.CREATE(keys);
            RTLProcs.OPEN(keys, 0x22);
            Assert.Equal(0, RTLProcs.ERRORCODE());
            Add(keys, "K2", "T1", 2, "ByDate");
            Add(keys, "K1", "T1", 1, "ById");
            Add(keys, "K3", "T0", 1, "Other");

            // Priming the buffer with table T1 and Order 0 starts the ByOrder walk before T1's
            // first row. NEXT then returns the rows in Order sequence (ById, then ByDate), not in
            // the order they were added.
            keys.__CLA_CVar_Record.IdTable = new ClaString("T1");
            keys.__CLA_CVar_Record.Order = 0;
            RTLProcs.SET(keys.ByOrder, keys.ByOrder);
            RTLProcs.NEXT(keys);
            Assert.Equal("ById", keys.__CLA_CVar_Record.Name.ToString().TrimEnd());
            RTLProcs.NEXT(keys);
            Assert.Equal("ByDate", keys.__CLA_CVar_Record.Name.ToString().TrimEnd());

            RTLProcs.CLEAR(keys.__CLA_CVar_Record);
            keys.__CLA_CVar_Record.IdKey = new ClaString("K3");
            RTLProcs.GET(keys, keys.ById);
            Assert.Equal(0, RTLProcs.ERRORCODE());
            Assert.Equal("T0", keys.__CLA_CVar_Record.IdTable.ToString().TrimEnd());
            Assert.Equal(80000, (int)keys.__CLA_CVar_Record.Audit.CreateDate);

            keys.__CLA_CVar_Record.IdKey = new ClaString("K9");
            RTLProcs.GET(keys, keys.ById);
            // Error code 35 is what the runtime reports when no row matches the key value.
            Assert.Equal(35, RTLProcs.ERRORCODE());
            RTLProcs.CLOSE(keys);
        }

        [Fact]
        public void MissingDictionaryIsRefused()
        {
            string name = Path.Combine(dir, "none.dct");
            // A missing dictionary file is reported with its full path in FileName.
            FileNotFoundException e = Assert.Throws<FileNotFoundException>(() => new DataDictionaryFile().Open(name, false, false));
            Assert.Equal(name, e.FileName);
            // Open with no file name is refused before any file access.
            Assert.Throws<ArgumentNullException>(() => new DataDictionaryFile().Open());
        }
    }
}
