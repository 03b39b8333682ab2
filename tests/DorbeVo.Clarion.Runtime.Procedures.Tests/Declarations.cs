/*
 * Declares two queue types in the shape generated code gives them, for the runtime tests to fill
 * and bind. Each queue owns one Record as its Buffer and hands it to the base class through m_rec
 * in its constructor. Values are written into that buffer and then added with __ADD. Each nested
 * Record is a CGroup that gets its bindable properties from CDataBindingSupport and implements the
 * IQRecord members for comparing, cloning, copying and the aux key. OrderQueue's record can
 * compare by field number; FileListQueue's record cannot.
 */
using System;
using System.Collections;
using System.ComponentModel;
using Clarion;
using Clarion.RTL;

namespace DorbeVo.Clarion.Runtime.Procedures.Tests
{
    // A QUEUE as generated code declares one: its record is a GROUP with the field-name tables
    // the runtime reads, binding properties from CDataBindingSupport, and the IQRecord members.
    public class OrderQueue : CQueue
    {
        public class Record : CGroup, IClaClass, IQRecord
        {
            /// <summary>
            /// Names are listed in the same order as the field numbers __CLA___Compare takes: 0 is
            /// Customer, 1 is Qty and 2 is Shipped.
            /// </summary>
            public static string[] __CLA____FldNames = new string[] { "Customer", "Qty", "Shipped" };
            public static Hashtable __CLA____FldExtNames = new Hashtable();
            public ClaString Customer = new ClaString(20);
            public int Qty;
            public bool Shipped;
            private int auxKey;

            public override PropertyDescriptorCollection __CLA___GetTypeProperties(Type tp)
            {
                return CDataBindingSupport.GenPropertyList(tp);
            }

            /// <summary>
            /// Returns negative, zero or positive as this record sorts before, with or after rec on
            /// field nFld, and rec must be an OrderQueue.Record or the cast throws. Customer
            /// compares as text with string.CompareTo, so by the current culture. Shipped orders
            /// false before true, and Qty 3 against 10 gives a negative result.
            /// </summary>
            public int __CLA___Compare(IQRecord rec, int nFld)
            {
                Record other = (Record)rec;
                switch (nFld)
                {
                    case 0: return ((object)Customer).ToString().CompareTo(((object)other.Customer).ToString());
                    case 1: return Qty.CompareTo(other.Qty);
                    case 2: return Shipped.CompareTo(other.Shipped);
                }
                throw new ArgumentOutOfRangeException("nFld");
            }

            public IQRecord __CLA___Clone()
            {
                Record r = new Record();
                // Only the three data fields are copied, so the clone's aux key stays at 0 because
                // CopyFrom leaves it alone.
                r.__CLA___CopyFrom(this);
                return r;
            }

            public void __CLA___CopyFrom(IQRecord rec)
            {
                Record from = (Record)rec;
                Customer.AssignString(from.Customer);
                Qty = from.Qty;
                Shipped = from.Shipped;
            }

            public void __CLA___SetAuxKey(int key) { auxKey = key; }
            public int __CLA___GetAuxKey() { return auxKey; }
        }

        public Record Buffer = new Record();

        public OrderQueue()
        {
            m_rec = Buffer;
        }

        public void Add(string customer, int qty, bool shipped)
        {
            // The fields are set before __ADD(0) so that it sees this call's values; a later Add
            // writes over the same Buffer.
            Buffer.Customer.AssignString(customer);
            Buffer.Qty = qty;
            Buffer.Shipped = shipped;
            __ADD(0);
        }
    }

    // A QUEUE laid out as DIRECTORY fills it: name, short name, date, time, size and attributes.
    public class FileListQueue : CQueue
    {
        public class Record : CGroup, IClaClass, IQRecord
        {
            public static string[] __CLA____FldNames = new string[] { "Name", "ShortName", "Date", "Time", "Size", "Attrib" };
            public static Hashtable __CLA____FldExtNames = new Hashtable();
            public ClaString Name = new ClaString(255);
            public ClaString ShortName = new ClaString(13);
            public int Date;
            public int Time;
            public int Size;
            public byte Attrib;
            private int auxKey;

            public override PropertyDescriptorCollection __CLA___GetTypeProperties(Type tp)
            {
                return CDataBindingSupport.GenPropertyList(tp);
            }

            public int __CLA___Compare(IQRecord rec, int nFld)
            {
                // This queue's records cannot be compared by field, so any call throws.
                throw new NotSupportedException();
            }

            public IQRecord __CLA___Clone()
            {
                Record r = new Record();
                r.__CLA___CopyFrom(this);
                return r;
            }

            public void __CLA___CopyFrom(IQRecord rec)
            {
                Record from = (Record)rec;
                // Name and ShortName get new ClaString objects before the text is copied, so this
                // record never shares a string object with from, and a reference taken earlier to
                // the old ones no longer follows the record.
                Name = new ClaString(255);
                Name.AssignString(from.Name);
                ShortName = new ClaString(13);
                ShortName.AssignString(from.ShortName);
                Date = from.Date;
                Time = from.Time;
                Size = from.Size;
                Attrib = from.Attrib;
            }

            public void __CLA___SetAuxKey(int key) { auxKey = key; }
            public int __CLA___GetAuxKey() { return auxKey; }
        }

        public Record Buffer = new Record();

        public FileListQueue()
        {
            m_rec = Buffer;
        }
    }
}
