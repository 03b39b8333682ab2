namespace DorbeVo.DataDictionary.Editor
{
	/// <summary>
	/// Options of the dictionary editor that a new dictionary starts with.
	/// </summary>
	public class DCTEditorOptionsService
	{
		static readonly DCTEditorOptionsService instance = new DCTEditorOptionsService();

		public static DCTEditorOptionsService Instance
		{
			get { return instance; }
		}

		/// <summary>The name of the first version of a new dictionary.</summary>
		public string InitialVersion
		{
			get { return "Initial version"; }
		}
	}
}
