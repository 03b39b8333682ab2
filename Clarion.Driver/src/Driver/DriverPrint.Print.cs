namespace Clarion.Driver
{
    public partial class PrintEngine_
    {
        /// <summary>Prints the node in the dialect the engine is set to.</summary>
        public override unsafe void Print(ref EVALUATOR e, IVALUE* v)
        {
            if (v == null)
                return;
            IPRINTER* p = (IPRINTER*)_;
            switch (_->print_node)
            {
                case print_type.printClarion: v->printClarion(ref e, ref *p); return;
                case print_type.printSQL: v->printSQL(ref e, ref *p); return;
                case print_type.printSQLorder: v->printSQLorder(ref e, ref *p); return;
                default: v->print(ref e, ref *p); return;
            }
        }
    }

    public unsafe partial class ArrayUfo_
    {
        /// <summary>Every element takes the value of u.</summary>
        public override void Assign(ref Ufo u)
        {
            ((Ufo*)_->child)->Assign(ref u);
            replicate();
        }
    }

    public unsafe partial struct ERRDATA
    {
        // The text of the last formatted error.
        public sbyte* ErrSpace { get { fixed (sbyte* p = _ErrSpace) return p; } }
    }

    public partial class ERRDATA_
    {
        /// <summary>Keeps the current error state under a new one that starts clear.</summary>
        public unsafe void push()
        {
            ErrorBlockStack* saved = ErrorBlockStack.@new();
            saved->__OpAssign(ref *(ErrorBlockStack*)@_);
            @_->prev = saved;
            @_->ErrCode = 0;
            @_->OSError = 0;
            @_->cerrno = 0;
            @_->FileError = null;
        }

        /// <summary>Brings back the state the last push kept.</summary>
        public unsafe void pop()
        {
            ErrorBlockStack* saved = @_->prev;
            if (saved == null)
                return;
            ((ErrorBlockStack*)@_)->__OpAssign(ref *saved);
            saved->delete();
        }
    }
}
