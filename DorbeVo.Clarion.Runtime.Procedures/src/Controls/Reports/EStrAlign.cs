/*
 * Report string alignment modes; AL_NA, value zero, is the default.
 */
using System.Xml.Serialization;

namespace Clarion.Controls.Reports
{
    public enum EStrAlign
    {
        AL_NA     , AL_LEFT   , AL_RIGHT  , AL_CENTER , AL_DECIMAL
    }

}
