/*
 * Tests the runtime CQueue through PeopleQueue, a hand-written queue built the way generated code
 * builds one. Its Record buffer implements IQRecord with compare, clone, copy and auxiliary-key
 * methods, and a static table maps field names to the numbers Compare takes. The queue works
 * through Buffer: Add fills it and appends it, __GET copies a row into it, __PUT and __DELETE act
 * on the current row, and the keyed forms take field names. Failures are read from
 * ErrData.CurrentErrorCode; the tests expect 30 for a missing row and 75 for an unknown sort
 * field.
 */
using System.Collections;
using Clarion;
using Clarion.RTL;
using Xunit;

namespace DorbeVo.Clarion.Runtime.Classes.Tests
{
    // A QUEUE as generated code declares one: a record buffer implementing IQRecord, with the
    // field-name table CQueue reads for keys given by name.
    public class PeopleQueue : CQueue
    {
        public class Record : IQRecord
        {
            /// <summary>
            /// Maps each field name to its number: "Name" to 0 and "Id" to 1, matching the cases of
            /// __CLA___Compare.
            /// </summary>
            public static Hashtable __CLA____FldExtNamesID;
            public ClaString Name = new ClaString(20);
            public int Id;
            private int auxKey;

            static Record()
            {
                __CLA____FldExtNamesID = new Hashtable();
                __CLA____FldExtNamesID["Name"] = 0;
                __CLA____FldExtNamesID["Id"] = 1;
            }

            /// <summary>
            /// Returns the sign of comparing field nFld of this record with the other; any other
            /// number throws ArgumentOutOfRangeException.
            /// </summary>
            public int __CLA___Compare(IQRecord rec, int nFld)
            {
                Record other = (Record)rec;
                switch (nFld)
                {
                    case 0:
                        // Casting to object calls the virtual ToString, so names are compared as
                        // text with the culture-sensitive String.CompareTo.
                        return ((object)Name).ToString().CompareTo(((object)other.Name).ToString());
                    case 1:
                        return Id.CompareTo(other.Id);
                }
                throw new System.ArgumentOutOfRangeException();
            }

            public IQRecord __CLA___Clone()
            {
                // The clone gets its own Name instance, filled by __CLA___CopyFrom rather than
                // sharing the buffer's field.
                Record r = new Record();
                r.__CLA___CopyFrom(this);
                return r;
            }

            public void __CLA___CopyFrom(IQRecord rec)
            {
                Record from = (Record)rec;
                Name.AssignString(from.Name);
                Id = from.Id;
            }

            public void __CLA___SetAuxKey(int key) { auxKey = key; }
            public int __CLA___GetAuxKey() { return auxKey; }
        }

        public Record Buffer = new Record();

        public PeopleQueue()
        {
            // Points CQueue at Buffer, so every get, put and add moves data through this one
            // object.
            m_rec = Buffer;
        }

        public void Add(string name, int id)
        {
            Buffer.Name.AssignString(name);
            Buffer.Id = id;
            // Calls made with 0 keep the order in which rows were added: Fill gives Carol, Alice
            // and Bob at positions 1, 2 and 3.
            __ADD(0);
        }

        /// <summary>
        /// Positions start at 1; TrimEnd removes the trailing spaces left in the 20-character name.
        /// </summary>
        public string NameAt(int pos)
        {
            __GET(pos);
            return Buffer.Name.ToString().TrimEnd();
        }
    }

    public class QueueTests
    {
        private static PeopleQueue Fill()
        {
            PeopleQueue q = new PeopleQueue();
            q.Add("Carol", 3);
            q.Add("Alice", 1);
            q.Add("Bob", 2);
            return q;
        }

        [Fact]
        public void AddGetPutDelete()
        {
            PeopleQueue q = Fill();
            Assert.Equal(3, q.__RECORDS());
            // Position 2 holds Alice, and the get also loads her Id, 1, into Buffer.
            Assert.Equal("Alice", q.NameAt(2));
            Assert.Equal(1, q.Buffer.Id);

            q.Buffer.Id = 10;
            // __PUT writes the buffer back to the current row, position 2; the buffer is cleared
            // and read again to show the stored value.
            q.__PUT();
            q.Buffer.Id = 0;
            q.__GET(2);
            Assert.Equal(10, q.Buffer.Id);

            // __DELETE removes the current row, so Bob moves up from position 3 to 2.
            q.__DELETE();
            Assert.Equal(2, q.__RECORDS());
            Assert.Equal("Bob", q.NameAt(2));

            // A get past the end sets error 30, and a delete after it also fails with 30 without
            // removing a row.
            q.__GET(5);
            Assert.Equal(30, ErrData.CurrentErrorCode);
            q.__DELETE();
            Assert.Equal(30, ErrData.CurrentErrorCode);
            Assert.Equal(2, q.__RECORDS());
        }

        [Fact]
        public void SortByNamedKeys()
        {
            PeopleQueue q = Fill();
            q.__SORT("Name");
            Assert.Equal(new[] { "Alice", "Bob", "Carol" }, new[] { q.NameAt(1), q.NameAt(2), q.NameAt(3) });
            // A leading "-" sorts by Id in descending order: 3, 2, 1 gives Carol, Bob, Alice.
            q.__SORT("-Id");
            Assert.Equal(new[] { "Carol", "Bob", "Alice" }, new[] { q.NameAt(1), q.NameAt(2), q.NameAt(3) });

            q.__SORT("Nobody");
            // A name missing from the field table is rejected with error 75.
            Assert.Equal(75, ErrData.CurrentErrorCode);
        }

        [Fact]
        public void KeyedPutThatMovesTheRowThenPointerAndDelete()
        {
            PeopleQueue q = Fill();
            q.__SORT("Name");
            q.__GET(1);
            q.Buffer.Name.AssignString("Zoe");
            // After the sort Alice is row 1; renaming her Zoe and putting by Name moves the row to
            // position 3 and the pointer follows it, so the delete removes Zoe.
            q.__PUT("Name");
            Assert.Equal(3, q.__POINTER());
            q.__DELETE();
            Assert.Equal(new[] { "Bob", "Carol" }, new[] { q.NameAt(1), q.NameAt(2) });
        }

        [Fact]
        public void ListClearedByABoundControlLeavesNoRowForKeysOrPut()
        {
            PeopleQueue q = Fill();
            q.Buffer.Name.AssignString("Bob");
            q.__GET("Name");
            Assert.Equal(0, ErrData.CurrentErrorCode);

            ((IList)q).Clear();
            q.__PUT();
            Assert.Equal(30, ErrData.CurrentErrorCode);
            q.Buffer.Name.AssignString("Bob");
            q.__GET("Name");
            Assert.Equal(30, ErrData.CurrentErrorCode);
        }

        [Fact]
        public void KeyedAddGetAndPut()
        {
            PeopleQueue q = Fill();
            q.__SORT("Name");
            q.Buffer.Name.AssignString("Anna");
            q.Buffer.Id = 4;
            // A keyed add inserts in sort order, giving Alice, Anna, Bob and Carol.
            q.__ADD("Name");
            Assert.Equal("Anna", q.NameAt(2));

            q.Buffer.Name.AssignString("Bob");
            q.__GET("Name");
            Assert.Equal(0, ErrData.CurrentErrorCode);
            // The keyed get finds Bob and loads his Id, 2, into Buffer.
            Assert.Equal(2, q.Buffer.Id);

            // Changing the key field through a keyed PUT keeps the entry, now in its new place.
            q.Buffer.Name.AssignString("Dave");
            q.__PUT("Name");
            // The count is still 4 and Dave is last; a keyed get for "Bob" now fails with 30.
            Assert.Equal(4, q.__RECORDS());
            Assert.Equal("Dave", q.NameAt(4));
            q.Buffer.Name.AssignString("Bob");
            q.__GET("Name");
            Assert.Equal(30, ErrData.CurrentErrorCode);
        }
    }
}
