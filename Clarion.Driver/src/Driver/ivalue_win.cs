/*
 * Defines a value node that carries a kind and a type and whose behaviour lives in a managed
 * subclass of IVALUE_. Each IVALUE method finds the IVALUE_ object bound to the struct's own
 * address through __Cla_Class.This and forwards the call to it, so callers only ever hold the
 * native pointer. Implementations evaluate against an EVALUATOR, print through an IPRINTER in
 * several forms, and report type, kind, hold state and whether the value is constant.
 */
using System.Runtime.CompilerServices;
using System;

namespace Clarion.Driver
{
    public unsafe partial struct IVALUE : I_IVALUE
    {
        private node_kind _kind;
        private node_type _type;

        public node_kind kind
        {
            get { return _kind; }
            set { _kind = value; }
        }

        public node_type type
        {
            get { return _type; }
            set { _type = value; }
        }

        public void delete()
        {
            That.delete();
        }

        /// <summary>
        /// Maps this struct's own address back to the managed implementation that every forwarding
        /// method calls.
        /// </summary>
        private IVALUE_ That
        {
            get { return (IVALUE_)__Cla_Class.This((ulong)@_); }
        }

        public void Destroy()
        {
            That.Destroy();
        }

        public void S(ref EVALUATOR e)
        {
            That.S(ref e);
        }

        public int L(ref EVALUATOR e)
        {
            return That.L(ref e);
        }

        public double R(ref EVALUATOR e)
        {
            return That.R(ref e);
        }

        public int B(ref EVALUATOR e)
        {
            return That.B(ref e);
        }

        public Ufo* U(ref EVALUATOR e)
        {
            return That.U(ref e);
        }

        public void print(ref EVALUATOR e, ref IPRINTER p)
        {
            That.print(ref e, ref p);
        }

        public void printSQL(ref EVALUATOR e, ref IPRINTER p)
        {
            That.printSQL(ref e, ref p);
        }

        public void printSQLorder(ref EVALUATOR e, ref IPRINTER p)
        {
            That.printSQLorder(ref e, ref p);
        }

        public void printClarion(ref EVALUATOR e, ref IPRINTER p)
        {
            That.printClarion(ref e, ref p);
        }

        public uint Type()
        {
            return That.Type();
        }

        public uint Kind()
        {
            return That.Kind();
        }

        public void Hold()
        {
            That.Hold();
        }

        public int IsHeld()
        {
            return That.IsHeld();
        }

        public int IsConstant()
        {
            return That.IsConstant();
        }
    }

    public abstract unsafe class IVALUE_ : __Cla_Class
    {
        public abstract void Destroy();
        public abstract void S(ref EVALUATOR e);
        public abstract int L(ref EVALUATOR e);
        public abstract double R(ref EVALUATOR e);
        public abstract int B(ref EVALUATOR e);
        public abstract Ufo* U(ref EVALUATOR e);
        public abstract void print(ref EVALUATOR e, ref IPRINTER p);
        public abstract void printSQL(ref EVALUATOR e, ref IPRINTER p);
        public abstract void printSQLorder(ref EVALUATOR e, ref IPRINTER p);
        public abstract void printClarion(ref EVALUATOR e, ref IPRINTER p);
        public abstract uint Type();
        public abstract uint Kind();
        public abstract void Hold();
        public abstract int IsHeld();
        public abstract int IsConstant();

        public IVALUE* @_ { get { return (IVALUE*)an; } }

        protected IVALUE_()
        {
        }
    }
}
