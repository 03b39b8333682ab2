/*
 * Extends IStringNess with a picture string and a type. ToMem and FromMem repeat the IStringNess
 * signatures, so a single public method satisfies both interfaces.
 */
namespace Clarion.Driver
{
    public unsafe interface IPictureNess : IStringNess
    {
        sbyte* picture { get; set; }
        sbyte type { get; set; }

        void ToMem(ref VarUfo u, ref vmem v);

        void FromMem(ref VarUfo u, ref vmem v);

        void OldFromMem(ref VarUfo u, ref vmem v);

        void Free();

        sbyte* GetPicture();
    };
}
