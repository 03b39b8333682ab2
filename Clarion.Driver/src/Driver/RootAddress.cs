namespace Clarion.Driver
{
    // The structs that head a chain of embedded structs: each lives in the native block its
    // behaviour object registered, so its own address is the key that finds that object, and the
    // structs that embed it reach the same address through it.
    public unsafe partial struct BufferedString { public BufferedString* _ { get { fixed (BufferedString* p = &this) return p; } } }
    public unsafe partial struct ICOMPILER { public ICOMPILER* _ { get { fixed (ICOMPILER* p = &this) return p; } } }
    public unsafe partial struct ICONTEXT { public ICONTEXT* _ { get { fixed (ICONTEXT* p = &this) return p; } } }
    public unsafe partial struct view_context { public view_context* _ { get { fixed (view_context* p = &this) return p; } } }
    public unsafe partial struct IPRINTER { public IPRINTER* _ { get { fixed (IPRINTER* p = &this) return p; } } }
    public unsafe partial struct ICONTEXTENTRY { public ICONTEXTENTRY* _ { get { fixed (ICONTEXTENTRY* p = &this) return p; } } }
    public unsafe partial struct EVALUATOR { public EVALUATOR* _ { get { fixed (EVALUATOR* p = &this) return p; } } }
    public unsafe partial struct IVALUE { public IVALUE* _ { get { fixed (IVALUE* p = &this) return p; } } }
    public unsafe partial struct CThreadGateKeeper { public CThreadGateKeeper* _ { get { fixed (CThreadGateKeeper* p = &this) return p; } } }
    public unsafe partial struct THREAD { public THREAD* _ { get { fixed (THREAD* p = &this) return p; } } }
    public unsafe partial struct STACKEDDECIMAL { public STACKEDDECIMAL* _ { get { fixed (STACKEDDECIMAL* p = &this) return p; } } }
    public unsafe partial struct STRINGSTACK { public STRINGSTACK* _ { get { fixed (STRINGSTACK* p = &this) return p; } } }
    public unsafe partial struct StringNess { public StringNess* _ { get { fixed (StringNess* p = &this) return p; } } }
    public unsafe partial struct Ufo { public Ufo* _ { get { fixed (Ufo* p = &this) return p; } } }
    public unsafe partial struct VARIANT { public VARIANT* _ { get { fixed (VARIANT* p = &this) return p; } } }
    public unsafe partial struct ViewParser { public ViewParser* _ { get { fixed (ViewParser* p = &this) return p; } } }
    public unsafe partial struct DECIMALSTACK { public DECIMALSTACK* _ { get { fixed (DECIMALSTACK* p = &this) return p; } } }
    public unsafe partial struct ErrorBlock { public ErrorBlock* _ { get { fixed (ErrorBlock* p = &this) return p; } } }
    public unsafe partial struct field_list { public field_list* _ { get { fixed (field_list* p = &this) return p; } } }
}
