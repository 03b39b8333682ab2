/*
 * Exercises the managed file layer against real files in a fresh temporary directory for each
 * test. The tests cover creating, opening, reading by key and by position, updating, blobs and
 * memos, several tables in one file, transactions and joined views. They also cover the record
 * buffer's conversions, a driver call routed through a replaced native entry point, and setup with
 * an empty driver name. Results are checked through Cla.ERRORCODE() after each call.
 * CreateCustomers seeds the customer file most tests start from, and ReadAll walks a file until
 * the end-of-file error.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Clarion;
using Clarion.Driver;
using Clarion.RTL;
using ClarionCompilerFile;
using Xunit;

// Mono on this machine can crash when test classes load assemblies on several threads at once.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace DorbeVo.Clarion.FileIO.Tests
{
    /// <summary>
    /// xUnit creates a new instance for each test, so each test gets its own directory, which
    /// Dispose deletes with all its contents.
    /// </summary>
    public class FileTests : IDisposable
    {
        const int ReadWriteDenyWrite = 0x22;
        readonly string m_dir;

        public FileTests()
        {
            // The GUID in the name keeps the directories of separate runs apart.
            m_dir = Path.Combine(Path.GetTempPath(), "fileio-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(m_dir);
        }

        public void Dispose()
        {
            Directory.Delete(m_dir, true);
        }

        CustomerFile NewCustomers()
        {
            return new CustomerFile(Path.Combine(m_dir, "customer.dat"));
        }

        static void AddCustomer(CustomerFile f, int id, string name)
        {
            // The values go into the file's record buffer before Add. A failed Add fails the test
            // at once.
            f.RECORD.ID = id;
            f.RECORD.Name.AssignString(name);
            f.Add();
            Assert.Equal(0, Cla.ERRORCODE());
        }

        CustomerFile CreateCustomers()
        {
            CustomerFile f = NewCustomers();
            f.Create();
            Assert.Equal(0, Cla.ERRORCODE());
            f.Open(ReadWriteDenyWrite);
            Assert.Equal(0, Cla.ERRORCODE());
            // The records are added as 3, 1, 2, an order that matches neither key. Set() without a
            // key later reads 3, 1, 2, and record pointer 1 is Charlie.
            AddCustomer(f, 3, "Charlie");
            AddCustomer(f, 1, "alice");
            AddCustomer(f, 2, "Bob");
            return f;
        }

        /// <summary>
        /// bNext picks Next or Previous. The loop stops at the first error code, and the assert
        /// then requires that code to be noRecord, so any other error ends the test.
        /// </summary>
        static List<string> ReadAll(CustomerFile f, bool bNext)
        {
            List<string> l = new List<string>();
            while (true)
            {
                if (bNext) f.Next(); else f.Previous();
                if (Cla.ERRORCODE() != 0)
                    break;
                l.Add(f.RECORD.ID + ":" + f.RECORD.Name.ToString().Trim());
            }
            Assert.Equal(ErrData.noRecord, Cla.ERRORCODE());
            return l;
        }

        [Fact]
        public void RecordsComeBackInKeyOrderAndByPosition()
        {
            CustomerFile f = CreateCustomers();

            // The name key puts alice before Bob, although 'a' sorts after 'B' by byte value.
            f.SetKey(f.NameKey);
            Assert.Equal(new[] { "1:alice", "2:Bob", "3:Charlie" }, ReadAll(f, true));

            List<string> names = new List<string>();
            // Enumerating the file yields the records in the same name order.
            foreach (CustomerRecord r in f)
                names.Add(r.Name.ToString().Trim());
            Assert.Equal(new[] { "alice", "Bob", "Charlie" }, names);

            f.SetKey(f.IdKey);
            // Previous after SetKey starts at the highest ID and reads downward.
            Assert.Equal(new[] { "3:Charlie", "2:Bob", "1:alice" }, ReadAll(f, false));

            f.RECORD.Name.AssignString("B");
            // Set with the key as its own start value positions at the first name not below the
            // buffer's "B", so alice is skipped.
            f.Set(f.NameKey, f.NameKey);
            Assert.Equal(new[] { "2:Bob", "3:Charlie" }, ReadAll(f, true));

            // Without a key the records come back in the order they were added.
            f.Set();
            Assert.Equal(new[] { "3:Charlie", "1:alice", "2:Bob" }, ReadAll(f, true));

            // Get by record number: record 2 is the second one added, ID 1.
            f.Get(2);
            Assert.Equal(0, Cla.ERRORCODE());
            Assert.Equal(1, f.RECORD.ID);
            // Position saves alice's place in the ID key, to be used again after the buffer has
            // moved to another record.
            ClaString pos = f.Position(f.IdKey);

            f.Get(3);
            Assert.Equal(2, f.RECORD.ID);
            // Reget reads the record at the saved position back into the buffer.
            f.Reget(f.IdKey, pos);
            Assert.Equal("alice", f.RECORD.Name.ToString().Trim());

            // Reset positions at the saved entry, and the Next that follows returns alice first.
            f.Reset(f.IdKey, pos);
            Assert.Equal(new[] { "1:alice", "2:Bob", "3:Charlie" }, ReadAll(f, true));

            f.RECORD.ID = 3;
            f.Get(f.IdKey);
            Assert.Equal("Charlie", f.RECORD.Name.ToString().Trim());
            // Charlie was added first, so its record pointer is 1.
            Assert.Equal(1, f.Pointer());
            f.Close();
        }

        [Fact]
        public void PutAndDeleteReachTheFile()
        {
            CustomerFile f = CreateCustomers();
            f.RECORD.ID = 2;
            // Put needs a record that was just read, so Get by key fetches Bob first and the
            // changed name is then written over it.
            f.Get(f.IdKey);
            f.RECORD.Name.AssignString("Robert");
            f.Put();
            Assert.Equal(0, Cla.ERRORCODE());

            f.RECORD.ID = 1;
            f.Get(f.IdKey);
            f.Delete();
            Assert.Equal(0, Cla.ERRORCODE());
            Assert.Equal(2, f.Records());
            f.Close();

            // A second file object, opened afresh, shows that both changes reached the file.
            CustomerFile g = NewCustomers();
            g.Open(ReadWriteDenyWrite);
            Assert.Equal(2, g.Records());
            g.RECORD.ID = 2;
            g.Get(g.IdKey);
            Assert.Equal("Robert", g.RECORD.Name.ToString().Trim());
            g.RECORD.ID = 1;
            g.Get(g.IdKey);
            Assert.Equal(ErrData.recordNotFound, Cla.ERRORCODE());

            g.Close();
            // Put after Close fails with notOpen rather than noRecord, even though a record was
            // read earlier.
            g.Put();
            Assert.Equal(ErrData.notOpen, Cla.ERRORCODE());
        }

        [Fact]
        public void PutWithoutAReadRecordIsRefused()
        {
            // The file is freshly created, so there is no Get or Next before Put and Delete.
            CustomerFile f = NewCustomers();
            f.Create();
            f.Open(ReadWriteDenyWrite);
            f.RECORD.ID = 9;
            f.Put();
            Assert.Equal(ErrData.noRecord, Cla.ERRORCODE());
            f.Delete();
            Assert.Equal(ErrData.noRecord, Cla.ERRORCODE());
            f.Close();
        }

        [Fact]
        public void BlobRoundTrip()
        {
            byte[] photo = new byte[300];
            // The values wrap to bytes: i = 37 gives 259, stored as 3.
            for (int i = 0; i < photo.Length; i++)
                photo[i] = (byte)(i * 7);

            CustomerFile f = CreateCustomers();
            // Clear empties the record buffer, which still holds what the last Add left in it.
            f.Clear();
            f.RECORD.ID = 4;
            f.RECORD.Name.AssignString("Dora");
            // The 300 bytes replace the blob's contents from offset 0.
            f.Photo.ReplaceSlice(0, photo.Length, photo);
            f.Add();
            Assert.Equal(0, Cla.ERRORCODE());
            f.Close();

            CustomerFile g = NewCustomers();
            g.Open(ReadWriteDenyWrite);
            g.RECORD.ID = 4;
            g.Get(g.IdKey);
            Assert.Equal(photo.Length, g.BlobSize(1));
            // Reading the blob through PROP.Handle returns its contents as a ClaString.
            ClaString back = (ClaString)g.Photo.GetProp(PROP.Handle, 0);
            Assert.Equal(photo, back.GetBytes());

            g.RECORD.ID = 1;
            g.Get(g.IdKey);
            // alice was added without a blob, so after her Get the blob size is 0, not the 300 of
            // the previous record.
            Assert.Equal(0, g.BlobSize(1));
            g.Close();
        }

        [Fact]
        public void MemoTextTravelsWithItsRecord()
        {
            OrderFile o = new OrderFile(Path.Combine(m_dir, "orders.dat"));
            o.Create();
            o.Open(ReadWriteDenyWrite);
            o.RECORD.ID = 1;
            o.Notes.AssignString("deliver after noon");
            o.Add();
            o.RECORD.ID = 2;
            o.Notes.AssignString("no notes");
            o.Add();
            o.RECORD.ID = 1;
            // Getting record 1 after record 2 was added must bring back record 1's own notes.
            o.Get(o.IdKey);
            Assert.Equal(0, Cla.ERRORCODE());
            Assert.Equal("deliver after noon", o.Notes.ToString().TrimEnd());
            o.Close();
        }

        [Fact]
        public void EmptyAndRemove()
        {
            CustomerFile f = CreateCustomers();
            // Empty removes every record while the file stays open.
            f.Empty();
            Assert.Equal(0, Cla.ERRORCODE());
            Assert.Equal(0, f.Records());
            // An open file cannot be removed. After Close it can be, and opening it afterwards
            // reports fileNotFound.
            f.Remove();
            Assert.Equal(ErrData.accessDenied, Cla.ERRORCODE());
            f.Close();
            f.Remove();
            Assert.Equal(0, Cla.ERRORCODE());
            f.Open(ReadWriteDenyWrite);
            Assert.Equal(ErrData.fileNotFound, Cla.ERRORCODE());
        }

        [Fact]
        public void TwoTablesKeptInOneFile()
        {
            string shop = Path.Combine(m_dir, "shop.tps");
            // A name ending in \!Customers selects a table inside shop.tps. The Orders table below
            // lives in the same file on disk.
            CustomerFile f = new CustomerFile(shop + "\\!Customers");
            f.Create();
            f.Open(ReadWriteDenyWrite);
            AddCustomer(f, 1, "alice");
            AddCustomer(f, 2, "Bob");
            OrderFile o = new OrderFile(shop + "\\!Orders");
            // The Orders table does not exist until its Create, even though the file holding it
            // already does.
            o.Open(ReadWriteDenyWrite);
            Assert.Equal(ErrData.fileNotFound, Cla.ERRORCODE());
            o.Create();
            Assert.Equal(0, Cla.ERRORCODE());
            o.Open(ReadWriteDenyWrite);
            o.RECORD.ID = 7;
            o.RECORD.CustID = 2;
            o.Notes.AssignString("rush");
            o.Add();
            Assert.Equal(0, Cla.ERRORCODE());
            f.RECORD.ID = 1;
            f.Get(f.IdKey);
            f.Delete();
            f.Close();
            o.Close();
            // Only shop.tps is in the directory, so the tables did not create separate files.
            Assert.Equal(new[] { shop }, Directory.GetFiles(m_dir));

            // The lower-case !customers opens the same table, so table names match without regard
            // to case.
            CustomerFile g = new CustomerFile(shop + "\\!customers");
            g.Open(ReadWriteDenyWrite);
            Assert.Equal(0, Cla.ERRORCODE());
            g.SetKey(g.IdKey);
            // alice was deleted before Close, so only Bob remains.
            Assert.Equal(new[] { "2:Bob" }, ReadAll(g, true));
            // Remove on an open table is refused. After Close it removes only that table, since
            // the Orders table still reads back below.
            g.Remove();
            Assert.Equal(ErrData.accessDenied, Cla.ERRORCODE());
            g.Close();
            g.Remove();
            Assert.Equal(0, Cla.ERRORCODE());
            g.Open(ReadWriteDenyWrite);
            Assert.Equal(ErrData.fileNotFound, Cla.ERRORCODE());

            o.Open(ReadWriteDenyWrite);
            o.RECORD.ID = 7;
            o.Get(o.IdKey);
            Assert.Equal("rush", o.Notes.ToString().TrimEnd());
            o.Close();
            // Remove on the bare file name deletes the whole file holding the tables.
            new CustomerFile(shop).Remove();
            Assert.Equal(0, Cla.ERRORCODE());
            Assert.False(File.Exists(shop));
        }

        [Fact]
        public void DuplicateKeyAndMissingFileErrors()
        {
            CustomerFile f = CreateCustomers();
            f.RECORD.ID = 2;
            f.RECORD.Name.AssignString("Other");
            // ID 2 is already taken, so Add fails with duplicateKey and the count stays at 3.
            f.Add();
            Assert.Equal(ErrData.duplicateKey, Cla.ERRORCODE());
            Assert.Equal(3, f.Records());

            AddCustomer(f, 5, "Bob");   // NameKey allows duplicates
            // The buffer still holds ID 5 from the last Add. Duplicate reports 0 for that unique
            // value, and 1 once the ID is set to the existing 2.
            Assert.Equal(0, f.Duplicate(f.IdKey));
            f.RECORD.ID = 2;
            Assert.Equal(1, f.Duplicate(f.IdKey));
            f.Close();

            CustomerFile g = new CustomerFile(Path.Combine(m_dir, "nothere.dat"));
            g.Open(ReadWriteDenyWrite);
            Assert.Equal(ErrData.fileNotFound, Cla.ERRORCODE());
            // After a failed Open the file's status is 0, and closing it reports notOpen.
            Assert.Equal(0, g.Status());
            g.Close();
            Assert.Equal(ErrData.notOpen, Cla.ERRORCODE());
        }

        [Fact]
        public void TransactionRolledBack()
        {
            CustomerFile f = CreateCustomers();
            // LOGOUT starts a transaction that includes f. Changes after it belong to the
            // transaction until ROLLBACK or COMMIT.
            Cla.LOGOUT(1, f);
            Assert.Equal(0, Cla.ERRORCODE());
            AddCustomer(f, 7, "Gus");
            f.RECORD.ID = 1;
            f.Get(f.IdKey);
            f.Delete();
            // Adding Gus and deleting alice leave the count at 3 + 1 - 1 = 3.
            Assert.Equal(3, f.Records());
            Cla.ROLLBACK();
            Assert.Equal(0, Cla.ERRORCODE());
            // The count is still 3 after ROLLBACK, but alice is back, so both changes were undone.
            Assert.Equal(3, f.Records());
            f.RECORD.ID = 1;
            f.Get(f.IdKey);
            Assert.Equal("alice", f.RECORD.Name.ToString().Trim());

            Cla.ROLLBACK();
            // A ROLLBACK with no transaction open reports noLogout.
            Assert.Equal(ErrData.noLogout, Cla.ERRORCODE());

            Cla.LOGOUT(1, f);
            AddCustomer(f, 8, "Hal");
            Cla.COMMIT();
            f.Close();
            CustomerFile g = NewCustomers();
            g.Open(ReadWriteDenyWrite);
            // The committed Hal shows up when the file is opened afresh: 3 + 1 = 4 records.
            Assert.Equal(4, g.Records());
            g.Close();
        }

        [Fact]
        public void ViewJoinsTwoFiles()
        {
            CustomerFile c = CreateCustomers();
            OrderFile o = new OrderFile(Path.Combine(m_dir, "orders.dat"));
            o.Create();
            o.Open(ReadWriteDenyWrite);
            // Each row holds an order ID, a customer ID and a third value that is not read.
            // Customer 3 gets orders 10 and 12, customer 1 gets 11, and customer 2 gets none.
            int[][] orders = { new[] { 10, 3, 0 }, new[] { 11, 1, 0 }, new[] { 12, 3, 0 } };
            string[] items = { "pen", "ink", "pad" };
            for (int i = 0; i < orders.Length; i++)
            {
                o.RECORD.ID = orders[i][0];
                o.RECORD.CustID = orders[i][1];
                o.RECORD.Item.AssignString(items[i]);
                o.Add();
                Assert.Equal(0, Cla.ERRORCODE());
            }

            // VIEW(Customer),ORDER('+CUS:NAME')
            //   JOIN(ORD:CustKey, CUS:ID)
            //   END
            // END
            KeyDecl custKey = (KeyDecl)OrderFile.Decl.Keys[1];
            // RegisterKey copies Runtime into decl.Files, which the CView constructor receives, so
            // Runtime is set before the view is built.
            custKey.Runtime = o.CustKey;
            ViewDecl decl = new ViewDecl { Primary = c, Order = "+CUS:NAME" };
            // Field 1, CUS:ID in the comment above, is matched with the key's component.
            decl.Joins.Add(new JoinDecl { Key = custKey, Fields = new[] { 1 } });
            CViewInfo info = new CViewInfo(decl);
            CView v = new CView(info.Info, decl.Files, info.Joins);

            v.Open();
            Assert.Equal(0, Cla.ERRORCODE());
            v.Set();
            List<string> rows = new List<string>();
            while (true)
            {
                v.Next();
                if (Cla.ERRORCODE() != 0)
                    break;
                rows.Add(c.RECORD.Name.ToString().Trim() + "/" + o.RECORD.Item.ToString().Trim());
            }
            Assert.Equal(ErrData.noRecord, Cla.ERRORCODE());
            // Rows come in ORDER('+CUS:NAME') order, which here puts Bob and Charlie before alice.
            // Bob has no orders but still appears once with an empty item. Charlie's orders come
            // as pen then pad.
            Assert.Equal(new[] { "Bob/", "Charlie/pen", "Charlie/pad", "alice/ink" }, rows);
            // Records counts the joined rows, 4, not the 3 customers.
            Assert.Equal(4, v.Records());
            v.Close();
            o.Close();
            c.Close();
        }

        [Fact]
        public void KeyComponentsFindTheirFieldsAroundADateTime()
        {
            StockFile f = new StockFile(Path.Combine(m_dir, "stock.dat"));
            f.Create();
            f.Open(ReadWriteDenyWrite);
            string[] codes = { "BBB", "AAA", "CCC" };
            int[] years = { 2020, 2021, 2019 };
            int[] qtys = { 9, 5, 1 };
            for (int i = 0; i < codes.Length; i++)
            {
                f.RECORD.ID = i + 1;
                f.RECORD.Code.AssignString(codes[i]);
                f.RECORD.Stamp = new DateTime(years[i], 1, 1, 10, 30, 0);
                f.RECORD.Qty = qtys[i];
                f.Add();
                Assert.Equal(0, Cla.ERRORCODE());
            }
            f.SetKey(f.CodeKey);
            List<int> ids = new List<int>();
            for (f.Next(); Cla.ERRORCODE() == 0; f.Next())
                ids.Add(f.RECORD.ID);
            // The codes AAA, BBB, CCC belong to IDs 2, 1, 3.
            Assert.Equal(new[] { 2, 1, 3 }, ids);
            // After the last Next the buffer still holds CCC, the last record read, and its
            // DATE_TIME comes back whole.
            Assert.Equal(new DateTime(2019, 1, 1, 10, 30, 0), f.RECORD.Stamp);

            // a descending component after the DATE_TIME
            f.SetKey(f.QtyKey);
            ids.Clear();
            for (f.Next(); Cla.ERRORCODE() == 0; f.Next())
                ids.Add(f.RECORD.ID);
            // The quantities 9, 5, 1 in descending order give IDs 1, 2, 3.
            Assert.Equal(new[] { 1, 2, 3 }, ids);
            f.Close();
        }

        [Fact]
        public void GroupStoresAndRetrievesThroughItsBuffer()
        {
            CustomerRecord r = new CustomerRecord();
            r.ID = 0x01020304;
            r.Name.AssignString("Zed");
            ClaString s = RTLGroupSupport.CastClarion_CGroupToClarion_ClaString(r);
            byte[] b = s.GetBytes();
            // 4 bytes of ID and 20 of name make the 24-byte group text.
            Assert.Equal(24, b.Length);
            // The LONG is stored low byte first, followed by the name padded with spaces.
            Assert.Equal(new byte[] { 4, 3, 2, 1, (byte)'Z', (byte)'e', (byte)'d', (byte)' ' }, new List<byte>(b).GetRange(0, 8).ToArray());

            CustomerRecord back = new CustomerRecord();
            RTLGroupSupport.CastClarion_ClaStringToClarion_CGroup(back, s);
            Assert.Equal(r.ID, back.ID);
            Assert.Equal("Zed", back.Name.ToString().Trim());

            // A shorter text fills the rest of the group with spaces.
            RTLGroupSupport.CastClarion_ClaStringToClarion_CGroup(back, new ClaString("ABCDxy"));
            // A, B, C, D fill the ID low byte first, giving 0x44434241. The name gets xy followed
            // by 18 spaces.
            Assert.Equal(0x44434241, back.ID);
            Assert.Equal("xy" + new string(' ', 18), back.Name.ToString());

            OrderRecord other = new OrderRecord();
            // Copying from a CustomerRecord into an OrderRecord brings the ID across.
            other.__CLA_CopyFrom(r);
            Assert.Equal(r.ID, other.ID);
        }

        [Fact]
        public unsafe void Bfloat8JustBelowAPowerOfTwoReadsBackTheSame()
        {
            double d = 0;
            // fixed pins the array while the buffer uses its pointer, and the value is read back
            // before the block ends.
            fixed (sbyte* p = new sbyte[8])
            {
                CGroupBuffer buf = new CGroupBuffer(p, 8);
                buf.SetClarion_BFloat8(1.9999999999, 0);
                buf.GetClarion_BFloat8(ref d, 0);
            }
            // A value just below 2 must come back unchanged rather than rounded to 2.
            Assert.Equal(1.9999999999, d);
        }

        [Fact]
        public void CurrencyTextInTildesCountsItsCharacters()
        {
            // With $ the field is 13 characters wide. The three characters of ~EUR~ add two more,
            // making 15, whether the text comes before or after the digits.
            Assert.Equal(13, CGroupBuffer.FieldSize("@N$9`2"));
            Assert.Equal(15, CGroupBuffer.FieldSize("@N~EUR~9`2"));
            Assert.Equal(15, CGroupBuffer.FieldSize("@N9`2~EUR~"));
        }

        [Fact]
        public unsafe void ZeroBytesReadAsNoDateAndNoTime()
        {
            // The starting values are nonzero, so the asserts show that reading the zeroed bytes
            // overwrites them with 0.
            ClaDate d = new ClaDate(80000);
            ClaTime t = new ClaTime(360001);
            fixed (sbyte* p = new sbyte[8])
            {
                CGroupBuffer buf = new CGroupBuffer(p, 8);
                buf.GetClarion_ClaDate(ref d, 0);
                // The time is read from offset 4, after the 4 bytes of the date.
                buf.GetClarion_ClaTime(ref t, 4);
            }
            Assert.Equal(0, (int)d);
            Assert.Equal(0, (int)t);
        }

        /// <summary>
        /// A CFile with no record to move, which is enough to call SetupFile on.
        /// </summary>
        class BareFile : CFile
        {
            public override void __CLA_Store(CGroupBuffer oRecord) { }
            public override void __CLA_Retrieve(CGroupBuffer oRecord) { }
            public override CGroup __CLA_GetRecord() { return null; }
        }

        //   Price FILE,DRIVER('TOPSPEED'),PRE(PRI)
        //   RECORD     RECORD
        //   Amount       DECIMAL(7,2)
        //   Rate         PDECIMAL(5,1)
        //              END
        //            END
        class PriceFile : CFile
        {
            /// <summary>
            /// File info built once by the static constructor and shared by every PriceFile.
            /// </summary>
            static byte[] Info;

            static PriceFile()
            {
                FileDecl decl = new FileDecl { Label = "Price", Pre = "PRI" };
                // DECIMAL(7,2) takes (7 + 1) / 2 = 4 bytes and PDECIMAL(5,1) takes (5 + 1) / 2 =
                // 3, one nibble per digit plus the sign nibble. The last argument is the field
                // number.
                decl.Record.Fields.Add(new FieldDecl(FieldType.DECIMAL, "Amount", 4, 1) { Precision = 2 });
                decl.Record.Fields.Add(new FieldDecl(FieldType.PDECIMAL, "Rate", 3, 2) { Precision = 1 });
                Info = new CFileInfo(decl).m_arrFileInfo;
            }

            public PriceFile(string name) : base(Info, new ClaString(name), null, null) { }
            /// <summary>
            /// Store and retrieve do nothing, because only the description held in Info is read,
            /// through ToXML.
            /// </summary>
            public override void __CLA_Store(CGroupBuffer oRecord) { }
            public override void __CLA_Retrieve(CGroupBuffer oRecord) { }
            public override CGroup __CLA_GetRecord() { return null; }
        }

        [Fact]
        public void DecimalFieldsExportTheirPlaces()
        {
            string xml = new PriceFile(Path.Combine(m_dir, "price.dat")).ToXML();
            List<string> places = new List<string>();
            // Each Field element's type and places attributes are collected in declaration order.
            foreach (System.Xml.Linq.XElement e in System.Xml.Linq.XElement.Parse(xml).Elements("Field"))
                places.Add((string)e.Attribute("type") + ":" + (string)e.Attribute("places"));
            Assert.Equal(new[] { "DECIMAL:2", "PDECIMAL:1" }, places);
        }

        /// <summary>
        /// Set by NativeEntry. These fields are static because the method put in place of the
        /// native entry point is static.
        /// </summary>
        static eClaOp s_nOp;
        static int s_n1;

        // Stands in for the native driver's entry point: it notes the operation and its number.
        static unsafe int NativeEntry(ClaData* p, Delegate pf)
        {
            s_nOp = p->nOp;
            s_n1 = p->n1;
            return 0;
        }

        [Fact]
        public unsafe void FreeStateTellsTheNativeDriverWhichState()
        {
            var bf = System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static;
            var entry = typeof(CLegacy).GetField("ClaRtlCall", bf);
            object saved = entry.GetValue(null);
            // bf without Static leaves only NonPublic, which finds the nested delegate type.
            entry.SetValue(null, Delegate.CreateDelegate(typeof(CLegacy).GetNestedType("ClaRtlCallFunc", bf & ~System.Reflection.BindingFlags.Static),
                typeof(FileTests).GetMethod("NativeEntry", bf)));
            try
            {
                // GetUninitializedObject creates the driver object without running any
                // constructor.
                CLegacy drv = (CLegacy)System.Runtime.Serialization.FormatterServices.GetUninitializedObject(typeof(CLegacy));
                CustomerFile f = NewCustomers();
                drv.RestoreState(f, 7, false);
                Assert.Equal(eClaOp.RESTORESTATE, s_nOp);
                // The state number 7 reaches the entry point as n1, together with the operation
                // code of each call.
                Assert.Equal(7, s_n1);
                drv.FreeState(f, 7);
                Assert.Equal(eClaOp.FREESTATE, s_nOp);
                Assert.Equal(7, s_n1);
            }
            finally
            {
                // The real entry point is restored even when an assert fails, because the field is
                // static and shared with the other tests.
                entry.SetValue(null, saved);
            }
        }

        [Fact]
        public unsafe void FileSetUpWithAnEmptyDriverName()
        {
            ClaFile w = new ClaFile();
            w.rec_len = 4;
            // A single NUL byte makes an empty C string for the driver name.
            sbyte* driver = stackalloc sbyte[1];
            driver[0] = 0;
            BareFile f = new BareFile();
            f.SetupFile(&w, driver);
            // The empty name comes through as an empty DrvName.
            Assert.Equal("", new string(f.DrvName));
        }
    }
}
