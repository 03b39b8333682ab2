/*
 * Handler signature receiving the sender and a ClaValidateRecordEventArgument object.
 */
namespace Clarion.Data
{
	public delegate void ClaValidateRecordEventHandler(object sender, ClaValidateRecordEventArgument args);

}
