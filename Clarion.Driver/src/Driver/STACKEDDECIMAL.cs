/*
 * Gives managed code a value-type view of a native decimal whose fields sit in a fixed layout
 * behind pointers. The property accessors read and write those fields in place, while every
 * arithmetic, comparison, rounding, load and store method forwards unchanged to a STACKEDDECIMAL_
 * object that That finds through __Cla_Class.This on the struct's address. Calls therefore run in
 * order: lay out the struct, call @const to register its companion, then use the forwarding
 * methods; the plain field accessors need no companion.
 */
using System.Runtime.InteropServices;

namespace Clarion.Driver
{
  unsafe public partial struct STACKEDDECIMAL : ISTACKEDDECIMAL
  {
    /// <summary>
    /// Native layout of the decimal: digit buffer pointer, sign, lo and hi digit bounds, dirty flag
    /// and scale. The order and types are fixed, since the struct is used through pointers.
    /// </summary>
    byte* _value;
    sbyte _vsign;
    byte _lo;
    byte _hi;
    byte _dirty;
    sbyte _scale;
    public void info(ref byte digits, ref byte precision)
    {
      this.That.info(ref digits, ref precision);
    }
    public void negate()
    {
      this.That.negate();
    }
    public void canonize()
    {
      this.That.canonize();
    }
    public void __Subtract(ref STACKEDDECIMAL n)
    {
      this.That.__Subtract(ref n);
    }
    public void abs()
    {
      this.That.abs();
    }
    public sbyte scale
    {
      get
      {
        return _scale;
      }
      set
      {
        _scale = value;
      }
    }
    /// <summary>
    /// storeDec and storePDec pass dest, len and prec straight through; the struct itself does no
    /// bounds check of dest against len.
    /// </summary>
    public void storeDec(byte* dest, byte len, byte prec)
    {
      this.That.storeDec(dest, len, prec);
    }
    public void shift(sbyte n)
    {
      this.That.shift(n);
    }
    public void __Assign(int n)
    {
      this.That.__Assign(n);
    }
    public void trunc()
    {
      this.That.trunc();
    }
    public void round(byte prec)
    {
      this.That.round(prec);
    }
    public void round(ref STACKEDDECIMAL o)
    {
      this.That.round(ref o);
    }
    /// <summary>
    /// Builds the managed companion that the forwarding methods find through This on this struct's
    /// address; call it before any other method.
    /// </summary>
    public void @const()
    {
      // The new object is not kept here; the forwarding methods reach it again only by address, so
      // the struct must stay at the address it had when this ran.
      new STACKEDDECIMAL_(_);
    }
    public int distinct(ref STACKEDDECIMAL o)
    {
      return this.That.distinct(ref o);
    }
    public int zero()
    {
      return this.That.zero();
    }
    /// <summary>
    /// Both store overloads return an i64RC status instead of throwing when the value does not fit.
    /// </summary>
    public i64RC store(ref INT64 val)
    {
      return this.That.store(ref val);
    }

    public void __Add(ref STACKEDDECIMAL n)
    {
      this.That.__Add(ref n);
    }
    public uint dump(sbyte* str)
    {
      return this.That.dump(str);
    }
    /// <summary>
    /// sign_and_precision packs sign and precision into a single 16-bit value.
    /// </summary>
    public void load(sbyte* val, byte declen, ushort sign_and_precision)
    {
      this.That.load(val, declen, sign_and_precision);
    }
    public i64RC store(ref UINT64 val)
    {
      return this.That.store(ref val);
    }
    /// <summary>
    /// The __Assign overloads take an int, uint, double, string pointer or another STACKEDDECIMAL
    /// and pass the argument on unchanged; none of them touches the fields in this struct.
    /// </summary>
    public void __Assign(uint n)
    {
      this.That.__Assign(n);
    }
    public void load(ref INT64 val)
    {
      this.That.load(ref val);
    }
    public uint __uint()
    {
      return this.That.__uint();
    }
    public void storePDec(byte* dest, byte len, byte prec)
    {
      this.That.storePDec(dest, len, prec);
    }
    public void reset()
    {
      this.That.reset();
    }
    public void __Assign(ref STACKEDDECIMAL n)
    {
      this.That.__Assign(ref n);
    }
    public void __Assign(double n)
    {
      this.That.__Assign(n);
    }
    public byte lo
    {
      get
      {
        return _lo;
      }
      set
      {
        _lo = value;
      }
    }
    public void @string()
    {
      this.That.@string();
    }
    public void loadDec(byte* val, byte declen, byte prec)
    {
      this.That.loadDec(val, declen, prec);
    }
    public double __double()
    {
      return this.That.__double();
    }
    public void store(sbyte* s, uint l)
    {
      this.That.store(s, l);
    }
    public void loadPDec(byte* val, byte declen, byte prec)
    {
      this.That.loadPDec(val, declen, prec);
    }
    public int __int()
    {
      return this.That.__int();
    }
    private STACKEDDECIMAL_ That
    {
      get
      {
        // The lookup runs on every forwarded call and nothing is cached in the struct, since an
        // extra field would change the native layout that pointer users depend on.
        return (STACKEDDECIMAL_)__Cla_Class.This((ulong)this._);
      }
    }
    public byte dirty
    {
      get
      {
        return _dirty;
      }
      set
      {
        _dirty = value;
      }
    }
    public sbyte vsign
    {
      get
      {
        return _vsign;
      }
      set
      {
        _vsign = value;
      }
    }
    public void load(ref UINT64 val)
    {
      this.That.load(ref val);
    }
    public void __Divide(ref STACKEDDECIMAL n)
    {
      this.That.__Divide(ref n);
    }
    public void __Assign(sbyte* n)
    {
      this.That.__Assign(n);
    }
    public void load(sbyte* s, uint l, sbyte* pic)
    {
      this.That.load(s, l, pic);
    }
    public int sign()
    {
      return this.That.sign();
    }
    public byte hi
    {
      get
      {
        return _hi;
      }
      set
      {
        _hi = value;
      }
    }
    public void __XOR(int n)
    {
      this.That.__XOR(n);
    }
    public void __XOR(uint n)
    {
      this.That.__XOR(n);
    }
    /// <summary>
    /// The setter swaps only the pointer; lo, hi, dirty and scale keep their old values, and no
    /// buffer is copied or released here.
    /// </summary>
    public byte* value
    {
      get
      {
        return _value;
      }
      set
      {
        _value = value;
      }
    }
    public void store(sbyte* str, uint len, sbyte* pic)
    {
      this.That.store(str, len, pic);
    }
    public void __Multiply(ref STACKEDDECIMAL n)
    {
      this.That.__Multiply(ref n);
    }
  }
}
