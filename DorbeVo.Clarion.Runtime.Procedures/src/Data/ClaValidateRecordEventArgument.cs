/*
 * Carries a FilterRecordStatus for a record validation event, starting at Ok unless a status is
 * passed.
 */
namespace Clarion.Data
{
	public class ClaValidateRecordEventArgument
	{
		private FilterRecordStatus	 status;

        public FilterRecordStatus Status
		{
			set{ status = value;}
			get{ return this.status;}
		}

		public ClaValidateRecordEventArgument():
			this( FilterRecordStatus.Ok)
		{
		}

		public ClaValidateRecordEventArgument(FilterRecordStatus status)
		{
			Status = status;
		}
	}
}
