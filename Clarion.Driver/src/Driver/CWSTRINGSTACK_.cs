/*
 * Managed side of a string stack with a fixed capacity of 32 entries: construction allocates the
 * entry array natively and constructs each entry, and destruct frees that array.
 */
using System.Runtime.InteropServices;

namespace Clarion.Driver
{
  unsafe public class CWSTRINGSTACK_ : STRINGSTACK_
  {
    private const int STRINGSTACKSIZE = 32;
    public CWSTRINGSTACK_() : base(sizeof(CWSTRINGSTACK))
    {
      this._->Entries = (STACKEDSTRING*)mem.alloc(sizeof(STACKEDSTRING) * STRINGSTACKSIZE);
      this._->size = STRINGSTACKSIZE;
      for (int i = 0; i < STRINGSTACKSIZE; i++)
      {
        this._->Entries[i].@const();
      }
    }
    protected override void destruct()
    {
      mem.free(this._->Entries);
      this._->Entries = null;
    }
    public CWSTRINGSTACK* _
    {
      get
      {
        return (CWSTRINGSTACK*)this.an;
      }
    }
  }
}
