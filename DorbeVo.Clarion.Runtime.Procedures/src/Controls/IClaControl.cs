/*
 * Contract for a control: its AT position, bound USE reference, numeric ID, and owning container,
 * which is itself a control, so controls form a tree. It also gives read and write access to any
 * property by numeric ID, with an optional index.
 */
using Clarion;
using Clarion.RefWraps;

namespace Clarion.Controls
{
    public interface IClaControl
    {
        ClaAT AT
        {
            get;
            set;
        }

        IClaReference USE
        {
            get;
            set;
        }

        int ControlID
        {
            get;
            set;
        }

        IClaControlContainer Parent
        {
            get;
            set;
        }

        object this[int propID]
        {
            get;
            set;
        }

        object this[int propID, int index]
        {
            get;
            set;
        }

    }

}
