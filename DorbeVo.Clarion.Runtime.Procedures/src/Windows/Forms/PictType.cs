/*
 * Element kinds of a picture format, plus the picture's keyin or pattern type.
 */
namespace Clarion.Windows.Forms
{
	public enum PictElemType
	{
		EL_LETTER   , EL_DIGIT , EL_DIGITBLANKZERO , EL_DISPLAYCHAR , EL_ANYCHAR  ,
		EL_UPPERCHAR , EL_LOWERCHAR  
		
	}

	public enum PictType
	{
		PIC_KEYIN , PIC_PATTERN
	}

}
