/*
 * Contract for a disposable modal dialog whose Item property exposes a DataDictionaryItem.
 */
using System;
using System.Windows.Forms;

namespace DorbeVo.DataDictionary
{
	public interface IFileSchemaSelectionDialog : IDisposable
	{
		DialogResult ShowDialog();
		DataDictionaryItem Item { get; }
	}
}
