/*
 * Takes a drop count and a width, with the width defaulting to -1 through ClaDefaultValue.
 */
namespace Clarion.Controls.Windows
{
    public class CDropCount
    {

        public CDropCount(int count, [ClaDefaultValue(-1)]int width)
        {

        }
    }

}
