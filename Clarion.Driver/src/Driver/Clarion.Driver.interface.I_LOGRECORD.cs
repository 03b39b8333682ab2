/*
 * Links a Transaction and a ClaFCBBLK to int mode, logout, rollback, commit, lock and unlock
 * fields and a ushort priority.
 */
namespace Clarion.Driver
{
    public unsafe interface I_LOGRECORD
    {
        Transaction* trn { get; set; }
        ClaFCBBLK* fcb { get; set; }
        int acc_mode { get; set; }
        int logout { get; set; }
        int rollback { get; set; }
        int commit { get; set; }
        /// <summary>
        /// The trailing underscore is needed because lock is a C# keyword.
        /// </summary>
        int lock_ { get; set; }
        int unlock { get; set; }
        ushort logoutPriority { get; set; }
    }
}
