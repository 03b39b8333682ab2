namespace Clarion.Driver
{
    /// <summary>
    /// One key component; the driver fills in the field number.
    /// </summary>
    public struct ClaKEYCOMP
    {
        public int fld_num;             // filled in by driver
    };
}
