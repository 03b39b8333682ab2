using System;
using Clarion.Windows.Forms;

namespace DorbeVo.DataDictionary
{
	/// <summary>
	/// Verifies validity of input.
	/// </summary>
	public class DDValidate
	{
		public DDValidate() {}
		
		/// <summary>
		/// Validates input of data.
		/// </summary>
		public class Field
		{
			/// <summary>
			/// Validates a Picture
			/// </summary>
			/// <param name="newValue">Value to validate</param>
			/// <returns>Return true if valid otherwaise false.</returns>
			public static bool Picture(string newValue)
			{
				// Verify valid picture.
				if (newValue != string.Empty &&
				    PictureEditor.IsValidPicture(newValue) != PictureEditor.PictureType.None)
				    return true;

				return false;
			}

			/// <summary>
			/// Validates choices and values strings.  The number of choices and values should be equal.
			/// If either string is empty the input is considered valid.
			/// </summary>
			/// <param name="choices">Delimited list of choices.</param>
			/// <param name="values">Delimited list of values.</param>
			/// <returns>Return false if both are given and the counts differ or an entry is empty, true otherwise.</returns>
			public static bool IsChoicesAndValuesEqual(string choices, string values)
			{
				// do the counts match.
				if (!string.IsNullOrEmpty(choices) && !string.IsNullOrEmpty(values))
				{
					char functionDelimiter = '|';
					string[] choiceList = choices.Split(functionDelimiter);
					string[] valueList = values.Split(functionDelimiter);
					// "a|b" against "1" fails because the split counts are 2 and 1.
					if (choiceList.Length != valueList.Length)
						return false;
					// need to check for empty strings in the delimited list.
					for(int i = 0; i < choiceList.Length; ++i)
					{
						// "a||b" fails because the middle entry is empty even though the counts
						// match.
						if (string.IsNullOrEmpty(choiceList[i]))
							return false;
						if (string.IsNullOrEmpty(valueList[i]))
							return false;
					}
				}
				return true;
			}
			
			public static bool IsLowAndHigh(decimal low, decimal high)
			{
				// Equal low and high values are accepted.
				return high >= low;
			}
		}
	}
}
