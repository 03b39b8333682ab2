/*
 * A control that also holds child controls, finds a child by ID, supplies a graphics target, and
 * addresses a child's property by feq, ID and index.
 */
using Clarion;

namespace Clarion.Controls
{
    public interface IClaControlContainer : IClaControl
    {
        ClaControlCollection ClaControls
        {
            get;
        }

        IClaControl FindByID(int nID);
        
        CMetaGraphics GetTargetGraphics();

        object this[int nFeq, int propID, int index]
        {
            get;
            set;
        }
    }

}
