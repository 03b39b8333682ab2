/*
 * Native-memory view of a string stack. The struct holds one STRINGSTACK, and its properties read
 * and write that embedded stack's fields. Each operation is forwarded to the CWSTRINGSTACK_ object
 * registered for the address given by _. @new builds that managed object and hands back only the
 * native pointer, and callers then work through that pointer.
 */
using System.Runtime.InteropServices;

namespace Clarion.Driver
{
  unsafe public struct CWSTRINGSTACK : ICWSTRINGSTACK
  {
    public uint depth()
    {
      return this.That.depth();
    }
    public STACKEDSTRING* Entries
    {
      get
      {
        return _STRINGSTACK.Entries;
      }
      set
      {
        _STRINGSTACK.Entries = value;
      }
    }
    public int creator
    {
      get
      {
        return _STRINGSTACK.creator;
      }
      set
      {
        _STRINGSTACK.creator = value;
      }
    }
    public STACKEDSTRING* pick(uint idx)
    {
      return this.That.pick(idx);
    }
    public STACKEDSTRING* push()
    {
      return this.That.push();
    }
    public STACKEDSTRING* tos()
    {
      return this.That.tos();
    }
    public void move(ref STRINGSTACK to, uint n)
    {
      this.That.move(ref to, n);
    }
    /// <summary>
    /// Returns the native block of a new CWSTRINGSTACK_, whose constructor has already allocated
    /// and constructed its 32 entries.
    /// </summary>
    public static CWSTRINGSTACK* @new()
    {
      return new CWSTRINGSTACK_().@_;
    }
    public STACKEDSTRING* pop()
    {
      return this.That.pop();
    }
    public int Unrealize(int k)
    {
      return this.That.Unrealize(k);
    }
    public void drop()
    {
      this.That.drop();
    }
    public void delete()
    {
      this.That.delete();
    }

    public void rotate(uint idx)
    {
      this.That.rotate(idx);
    }

    public uint size
    {
      get
      {
        return _STRINGSTACK.size;
      }
      set
      {
        _STRINGSTACK.size = value;
      }
    }
    public uint sp
    {
      get
      {
        return _STRINGSTACK.sp;
      }
      set
      {
        _STRINGSTACK.sp = value;
      }
    }
    public CWSTRINGSTACK* _
    {
      get
      {
        return (CWSTRINGSTACK*)this._STRINGSTACK._;
      }
    }
    STRINGSTACK _STRINGSTACK;
    /// <summary>
    /// Looks up the behaviour object registered under the address returned by _.
    /// </summary>
    CWSTRINGSTACK_ That
    {
      get
      {
        return (CWSTRINGSTACK_)__Cla_Class.This((ulong)this._);
      }
    }
  }
}
