/*
 * Declares the operations of a Ufo: type, size and address queries, vmem transfer, push and pop,
 * numeric reads and assignment, part selection, comparison, clearing and hashing.
 */
using System;

namespace Clarion.Driver
{
    public unsafe interface IUfo
    {
        sbyte flags { get; set; }
        uint Type();
        void ToMem(ref vmem v);
        void FromMem(ref vmem v);
        void OldFromMem(ref vmem v);
        void Pop();
        void Push();
        void DPop();
        void DPush();
        double Real();
        int Long();
        void Free();
        void Clear(sbyte c);
        sbyte* Address();
        /// <summary>
        /// Overloads resolve by argument type: Assign(5) binds to the int form and Assign(5.0) to
        /// the double form, so pass a double literal when a real assignment is meant.
        /// </summary>
        void Assign(int n);
        void Assign(double n);
        void Assign(ref Ufo u);
        VarUfo* AClone(sbyte copy);
        Ufo* Select(uint t);
        Ufo* Select(uint t, uint u);
        Ufo* Designate(uint t);
        uint Max();
        uint Size();
        uint BaseType();
        int DistinctU(ref Ufo u);
        int Distincts(ref Ufo u);
        int Distincts(int l);
        int Cleared();
        int Null();
        void OEMANSITRANS();
        void ANSIOEMTRANS();
        void Bind();
        void Add(ref Ufo u);
        void Divide(ref Ufo u);
        int Hash();
    }
}
