/*
 * Describes a range by its lower and upper integer bounds, both given to the constructor.
 */
namespace Clarion.Controls.Windows
{
    public class CRange
    {

        public CRange(int lower, int upper)
        {
            
        }
    }

}
