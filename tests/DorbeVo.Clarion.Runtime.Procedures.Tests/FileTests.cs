/*
 * Exercises the file built-ins and ClaFileDataAdapter against a CustomerFile kept in a fresh
 * temporary directory. xUnit builds a new instance for each test, so each test gets its own
 * directory, which Dispose deletes along with everything in it. Customers() creates and opens the
 * file and adds three records. The tests then read those records back through a key, or fill
 * DataTables and DataSets from them, and close the file themselves. Errors from the built-ins are
 * read with ERRORCODE right after each call.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using Clarion;
using Clarion.Data;
using Clarion.RTL;
using Xunit;

namespace DorbeVo.Clarion.Runtime.Procedures.Tests
{
    // The file built-ins and the ADO.NET adapter on a FILE kept by the managed file driver.
    public class FileTests : IDisposable
    {
        /// <summary>
        /// Passed to OPEN as the access mode for the test file.
        /// </summary>
        const int ReadWriteDenyNone = 0x42;
        readonly string m_dir;

        public FileTests()
        {
            m_dir = Path.Combine(Path.GetTempPath(), "procs-file-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(m_dir);
        }

        public void Dispose()
        {
            Directory.Delete(m_dir, true);
        }

        private CustomerFile Customers()
        {
            CustomerFile f = new CustomerFile(Path.Combine(m_dir, "customer.dat"));
            RTLProcs.CREATE(f);
            Assert.Equal(0, RTLProcs.ERRORCODE());
            RTLProcs.OPEN(f, ReadWriteDenyNone);
            Assert.Equal(0, RTLProcs.ERRORCODE());
            foreach (string name in new[] { "Charlie", "alice", "Bob" })
            {
                // The ID is the name's length, so Charlie, alice and Bob get 7, 5 and 3, and the
                // adapter tests below rely on these numbers.
                f.RECORD.ID = name.Length;
                f.RECORD.Name.AssignString(name);
                RTLProcs.ADD(f);
                Assert.Equal(0, RTLProcs.ERRORCODE());
            }
            return f;
        }

        [Fact]
        public void AddedRecordsComeBackInKeyOrder()
        {
            CustomerFile f = Customers();
            Assert.Equal(3, RTLProcs.RECORDS(f));
            Assert.Equal(Path.Combine(m_dir, "customer.dat"), RTLProcs.NAME(f).ToString().Trim());

            // After SET on the name key, each NEXT loads the following record into f.RECORD until
            // ERRORCODE turns nonzero.
            RTLProcs.SET(f.NameKey);
            List<string> names = new List<string>();
            while (true)
            {
                RTLProcs.NEXT(f);
                if (RTLProcs.ERRORCODE() != 0)
                    break;
                names.Add(f.RECORD.Name.ToString().Trim());
            }
            // The loop must have stopped because the records ran out, not because of some other
            // error.
            Assert.Equal(ErrData.noRecord, RTLProcs.ERRORCODE());
            // An ordinal sort would put Bob before alice, but the expected order puts alice first,
            // so the name key does not order by raw character codes.
            Assert.Equal(new[] { "alice", "Bob", "Charlie" }, names);
            RTLProcs.CLOSE(f);
        }

        [Fact]
        public void AdapterFillsATableFromTheFile()
        {
            CustomerFile f = Customers();
            ClaFileDataAdapter adapter = new ClaFileDataAdapter(f);
            DataTable table = new DataTable("Customer");
            Assert.Equal(3, adapter.Fill(table));

            List<string> rows = new List<string>();
            foreach (DataRow row in table.Rows)
                rows.Add(row["ID"] + ":" + row["Name"].ToString().Trim());
            // The rows are sorted here so the check does not depend on the order in which Fill
            // adds them.
            rows.Sort();
            Assert.Equal(new[] { "3:Bob", "5:alice", "7:Charlie" }, rows);
            RTLProcs.CLOSE(f);
        }

        [Fact]
        public void AdapterFillOfAFileThatIsNotOpenThrows()
        {
            CustomerFile f = Customers();
            ClaFileDataAdapter adapter = new ClaFileDataAdapter(f);
            RTLProcs.CLOSE(f);
            // Closing the file after the adapter was built is enough: Fill must notice the closed
            // file and throw DataException.
            Assert.Throws<DataException>(() => adapter.Fill(new DataTable("Customer")));
        }

        [Fact]
        public void AdapterUpdateWritesAModifiedRowToItsOwnRecord()
        {
            CustomerFile f = Customers();
            ClaFileDataAdapter adapter = new ClaFileDataAdapter(f);
            DataSet ds = new DataSet();
            adapter.Fill(ds);
            foreach (DataRow row in ds.Tables[0].Rows)
                if (row["Name"].ToString().Trim() == "Bob")
                    row["Name"] = "Robert";
            adapter.Update(ds);

            List<string> rows = new List<string>();
            RTLProcs.SET(f.IdKey);
            // Reading by the ID key gives the order 3, 5, 7, so Robert shows up where Bob was.
            for (RTLProcs.NEXT(f); RTLProcs.ERRORCODE() == 0; RTLProcs.NEXT(f))
                rows.Add(f.RECORD.ID + ":" + f.RECORD.Name.ToString().Trim());
            Assert.Equal(new[] { "3:Robert", "5:alice", "7:Charlie" }, rows);
            RTLProcs.CLOSE(f);
        }

        [Fact]
        public void AdapterUpdateOfARecordDeletedElsewhereFailsAndLeavesTheOthers()
        {
            CustomerFile f = Customers();
            ClaFileDataAdapter adapter = new ClaFileDataAdapter(f);
            DataSet ds = new DataSet();
            adapter.Fill(ds);

            // another station deletes Bob
            f.RECORD.ID = 3;
            // GET by IdKey with ID 3 fetches Bob's record, so DELETE removes it while the DataSet
            // still holds its row.
            RTLProcs.GET(f, f.IdKey);
            RTLProcs.DELETE(f);
            Assert.Equal(0, RTLProcs.ERRORCODE());

            foreach (DataRow row in ds.Tables[0].Rows)
                if (row["Name"].ToString().Trim() == "Bob")
                    row["Name"] = "Robert";
            DBConcurrencyException ex = Assert.Throws<DBConcurrencyException>(() => adapter.Update(ds));
            // The runtime's error code travels in the inner exception's Data under the key CODE.
            Assert.Equal(ErrData.recordNotFound, ex.InnerException.Data["CODE"]);

            List<string> rows = new List<string>();
            RTLProcs.SET(f.IdKey);
            for (RTLProcs.NEXT(f); RTLProcs.ERRORCODE() == 0; RTLProcs.NEXT(f))
                rows.Add(f.RECORD.ID + ":" + f.RECORD.Name.ToString().Trim());
            // Bob stays deleted while alice and Charlie are unchanged, so the failed row is not
            // written back.
            Assert.Equal(new[] { "5:alice", "7:Charlie" }, rows);
            RTLProcs.CLOSE(f);
        }

        [Fact]
        public void ClearOfARecordClearsItsGroupsFields()
        {
            CustomerWithAddress rec = new CustomerWithAddress { ID = 1 };
            rec.__CLA_CVar_Address.Zip = 10100;
            // CLEAR reaches into the record's nested group as well, so both the top-level ID and
            // the group's Zip go back to 0.
            RTLProcs.CLEAR(rec);
            Assert.Equal(0, rec.ID);
            Assert.Equal(0, rec.__CLA_CVar_Address.Zip);
        }
    }
}
