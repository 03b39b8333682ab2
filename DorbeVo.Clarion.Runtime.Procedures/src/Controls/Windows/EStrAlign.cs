/*
 * Same members as the Reports EStrAlign, but a separate type that needs a cast to convert.
 */
namespace Clarion.Controls.Windows
{
    public enum EStrAlign
    {
        AL_NA, AL_LEFT, AL_RIGHT, AL_CENTER, AL_DECIMAL
    }

}
