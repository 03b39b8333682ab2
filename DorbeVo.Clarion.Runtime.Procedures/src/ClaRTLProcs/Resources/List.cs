/*
 * Declares an empty class that holds only a parameterless constructor.
 */
using System.Collections.Generic;

namespace ClaRTLProcs.Resources
{
    public class List
    {
        public List()
        {
        }
    }
}
