/*
 * Groups pointers to string and decimal stacks, an evaluator and error data, plus an untyped
 * Transact pointer.
 */
namespace Clarion.Driver
{
    public unsafe interface ITHREAD
    {
        STRINGSTACK* StringStack { get; set; }
        DECIMALSTACK* DecimalStack { get; set; }
        EVALUATOR* Evaluator { get; set; }
        ERRDATA* ErrData { get; set; }
        void* Transact { get; set; }
    }
}
