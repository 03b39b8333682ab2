using System.Runtime.InteropServices;
using Clarion;

namespace Clarion.Driver
{
    // Families: DriverPrint
    public unsafe struct PrintEngine :IPrintEngine, I_IPRINTER
    {
        private IPRINTER IPRINTER;
        private void *_p_c;
        private int _expand_symbols;
        private print_type _print_node;

        public BufferedString *ptr { get => this.IPRINTER.ptr; set { this.IPRINTER.ptr = value; } }
        public void * p_c { get => _p_c; set { _p_c = value; } }
        public int expand_symbols { get => _expand_symbols; set { _expand_symbols = value; } }
        public print_type print_node { get => _print_node; set { _print_node = value; } }

        // Explicit constructor.
        public static PrintEngine* @new()
            => new PrintEngine_()._;

        public void OutText(sbyte* s) => That.OutText(s);
        public void OutText(sbyte c) => That.OutText(c);
        public void OutText() => That.OutText();
        public void OutQuoted(sbyte* s) => That.OutQuoted(s);
        public void Print(ref EVALUATOR e, IVALUE* v) => That.Print(ref e, v);

        // Destructor.
        public void delete() => That.delete();

        // Return the pointer for the struct's current instance.
        public PrintEngine* _ => (PrintEngine*)this.IPRINTER._;

        // Return the PrintEngine_ object managing the current instance.
        private PrintEngine_ That => (PrintEngine_)__Cla_Class.This((ulong)_);

        /// <summary>Be able to Expand name and hint on object access nodes.</summary>
        public void Expand(int n) => That.Expand(n);

        /// <summary>Return non-zero if in expand mode.</summary>
        public int Expanding() => That.Expanding();

        /// <summary>Stop printing...null string will report in client.</summary>
        public void Abort() => That.Abort();

        /// <summary>Return the current context for client in progress.</summary>
        public void* Context() => That.Context();

        // Printer routine
        public sbyte* Engine(ref EVALUATOR e, node *n) => That.Engine(ref e, n);
    }

    public partial class PrintEngine_ :IPRINTER_
    {
        private const int PRINTBUFFERSIZE= 32000;

        // Return 'PrintEngine*' for this object.
        public unsafe new PrintEngine* _ => (PrintEngine*)this.an;

        public unsafe PrintEngine_()
        {
            @const(sizeof(PrintEngine));
            // While ptr is null, every OutText call discards its input, which is how Abort stops
            // output mid-print.
            _->ptr= null;       /* Not using the buffer string currently */
            _->p_c= null;       /* Context default is null */
            _->print_node= print_type.none;
            _->expand_symbols= 0;   /* Default printing mode */
        }

        // Output raw text.
        public override unsafe void OutText(sbyte *s)
        {
            if (_->ptr != null) {
                _->ptr->__Add(s);
            }
        }

        // Add a char to the buffer string.
        public override unsafe void OutText(sbyte c)
        {
            if (_->ptr != null) {
                _->ptr->__Add(c);
            }
        }

        // Output a clarion string after popping temp.
        public override unsafe void OutText()
        {
            // With no buffer the temp string is still popped, so the runtime string stack stays
            // balanced.
            if (_->ptr == null) {  // not using buffer string
                Cla.STACKpop();
                return;
            }

            StrDesc desc;

            Cla.PopTemp(&desc);
            _->ptr->__Add(ref desc);
            Cla.freestr(&desc);
        }

        // Output text, doubling single quotes.
        public override unsafe void OutQuoted(sbyte *s)
        {
            if (_->ptr != null) {
                while (*s != 0) {
                    _->ptr->__Add(*s);

                    // A single quote is written twice, so 'it''s' reads back as one string
                    // constant.
                    if (*s == '\'') {
                        _->ptr->__Add(*s);
                    }

                    s++;
                }
            }
        }

        // Be able to Expand name and hint on object access nodes.
        public override unsafe void Expand(int n)
        {
            _->expand_symbols= n;
        }

        // Return non-zero if in expand mode.
        public override unsafe int Expanding()
        {
            return _->expand_symbols;
        }

        // Stop printing...null string will report in client.
        public override unsafe void Abort()
        {
            // Abort empties the text written so far, and Engine then frees the buffer and returns
            // null.
            if (_->ptr != null) {
                *_->ptr->__sbyte= 0;
            }
            _->ptr= null;
        }

        // Return the current context for client in progress.
        public override unsafe void* Context()
        {
            return _->p_c;
        }

        /// <summary>Return a clarion string from an expression graph.</summary>
        public unsafe sbyte *Engine(ref EVALUATOR e, node *root)
        {
            // A null graph prints as null, with no buffer allocated.
            if (root == null) {
                return null;
            }

            // Map printing to a movable buffered string print...

            sbyte *s= (sbyte *) mem.alloc(PRINTBUFFERSIZE);
            *s= 0;

            // The buffered string starts with the 32000-byte block and may move it as it grows, so
            // the result comes from ptr, not s.
            _->ptr= BufferedString.@new(PRINTBUFFERSIZE, s);

            // Print the root node of the expression graph, and recurse down...

            Print(ref e,(IVALUE *) root);

            // ptr is still set only when no Abort happened during Print; ownership of the buffer
            // passes to the caller.
            if (_->ptr != null) {
                _->ptr->clip();
                return _->ptr->__sbyte;
            }

            // Printing was aborted.
            if (*s != 0) { // return the input
                return s;
            }

            mem.free(s);    // return a null string
            return null;
        }
    }
}
