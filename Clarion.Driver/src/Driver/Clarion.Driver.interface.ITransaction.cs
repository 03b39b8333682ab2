/*
 * Points to an outer Transaction and a THREAD, with an untyped driver pointer and a files count.
 */
namespace Clarion.Driver
{
    public unsafe interface ITransaction
    {
        Transaction* outer { get; set; }
        THREAD* thread { get; set; }
        void* driver { get; set; }
        uint files { get; set; }
    }
}
