using System;
using System.Collections;
using System.Collections.Generic;

namespace DorbeVo.DataDictionary
{
	/// <summary>
	/// Keep track of which declared tabs are using a specific window name
	/// </summary>
	public class FormTabCollection : CollectionBase
	{
		#region Public Methods
		/// <summary>
		/// Convert the collection into a string array
		/// </summary>
		public string[] ToArray()
		{
			string[] data = new string[this.List.Count];
			this.List.CopyTo(data, 0);
			return data;
		}
		
		public string this[int index]
		{
			get { return (string)List[index]; }
			set { List[index] = value;}
		}

		public bool Contain(string item)
		{
			return dict.ContainsKey(item);
		}

		/// <summary>
		/// Names are reference counted: a second Add only bumps the count and does not add another
		/// list entry.
		/// </summary>
		public void Add(string item)
		{
			// save the count of how many times the form is added.
			// bump the count for existing items.
			if (dict.ContainsKey(item))
				dict[item]++;
			else
			{
				dict.Add(item, 1);
				this.List.Add(item);
			}
		}

		public void Remove(string item)
		{
			if (dict.ContainsKey(item))
			{
				// reduce the call of how many times the form is referenced.
				dict[item]--;
				// The name leaves the list only when its last reference is removed.
				if (dict[item] == 0)
				{
					dict.Remove(item);
					List.Remove(item);
				}
			}
		}

		public int HowManyUsing(string item)
		{
			if (dict.ContainsKey(item))
			{
				return dict[item];
			}
			return 0;
		}

		public void RemoveAt(int index)
		{
			// Out-of-range indexes are ignored rather than throwing.
			if (List.Count >= index+1)
			{
				string item = this[index];
				if (dict.ContainsKey(item))
				{
					// reduce the call of how many times the form is referenced.
					dict[item]--;
					if (dict[item] == 0)
					{
						dict.Remove(item);
						List.Remove(item);
					}
				}
			}
		}
		#endregion
		#region Implementation
		/// <summary>
		/// Holds the reference count for each name in List; the two must stay in step.
		/// </summary>
		private Dictionary<string,int> dict = new Dictionary<string,int>();
		#endregion
	}
}
