namespace Clarion.Driver
{
    /// <summary>
    /// Fault kinds; zero means no fault.
    /// </summary>
    public enum FaultCode
    {
        fault_ok = 0,
        fault_user = 1,       // user called Fault function with a custom error code
        fault_null = 2,       // reference thru null pointer
        fault_overflow = 3,       // stack overflow
        fault_underflow = 4,       // stack underflow
        fault_index = 5,       // index out of range
        fault_syntax = 6,       // syntax error during evaluate
        /// <summary>
        /// No comment on the meaning; callers test for fault_ok and treat any other value as a
        /// fault.
        /// </summary>
        fault_badname = 7,
        fault_nomemory = 8,
        fault_nothread = 9,       // no thread when expected
        fault_inconsistency = 10       // internal test failed

    }
}
