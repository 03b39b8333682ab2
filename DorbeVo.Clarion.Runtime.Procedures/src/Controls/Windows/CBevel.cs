/*
 * Describes a bevel by outer, inner and style values, each defaulting to -1 through
 * ClaDefaultValue.
 */
namespace Clarion.Controls.Windows
{
    public class CBevel
    {

        public CBevel([ClaDefaultValue(-1)]int outer, [ClaDefaultValue(-1)]int inner, [ClaDefaultValue(-1)]int style)
        {
            
        }
    }

}
