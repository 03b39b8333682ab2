using System;
using System.Collections.Generic;

namespace DorbeVo.DataDictionary
{
	/// <summary>
	/// An enum value as an object for lists and property grids: one holder per value, shown by
	/// the value's name.
	/// </summary>
	public class EnumHolder<T> where T : struct
	{
		private static Dictionary<T, EnumHolder<T>> holders = new Dictionary<T, EnumHolder<T>>();
		private T value;

		private EnumHolder(T value)
		{
			this.value = value;
		}

		public static EnumHolder<T> GetEnumHolder(T value)
		{
			lock (holders)
			{
				EnumHolder<T> holder;
				if (!holders.TryGetValue(value, out holder))
				{
					holder = new EnumHolder<T>(value);
					holders.Add(value, holder);
				}
				return holder;
			}
		}

		public T Value
		{
			get { return value; }
		}

		public override string ToString()
		{
			return value.ToString();
		}
	}
}
