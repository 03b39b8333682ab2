/*
 * Declares a callback type that receives an unsafe pointer to a ClaData value.
 */
namespace Clarion
{
    public unsafe delegate void ClaCB(ClaData* p);
}
