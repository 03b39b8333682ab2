/*
 * Declares a decimal stack entry: a byte pointer named value plus five single-byte fields.
 */
namespace Clarion.Driver
{
    public unsafe interface ISTACKEDDECIMAL
    {
        byte* value { get; set; }
        sbyte vsign { get; set; }
        byte lo { get; set; }
        byte hi { get; set; }
        byte dirty { get; set; }
        sbyte scale { get; set; }
    }
}
