using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Reflection;
using System.Text.RegularExpressions;

namespace Dorroro.Utilities
{
	public class PropertyComparer<T> : IComparer<T>
	{
		public PropertyComparer(string sortProperty, ListSortDirection sortDirection)
		{
			this.property = typeof(T).GetProperty(sortProperty);
			this.sortDirection = sortDirection;
		}

		public int Compare(T x, T y)
		{
			// The property must exist on T; an unknown name gives a null PropertyInfo here.
			object value = this.property.GetValue(x, null);
			object value2 = this.property.GetValue(y, null);
			this.isIPAddress = false;
			bool flag = value is string && value2 is string;
			if (flag)
			{
				bool flag2 = this.ipRegex.IsMatch((string)value) && this.ipRegex.IsMatch((string)value2);
				if (flag2)
				{
					this.isIPAddress = true;
				}
			}
			bool flag3 = this.sortDirection == ListSortDirection.Ascending;
			int result;
			if (flag3)
			{
				bool flag4 = this.isIPAddress;
				if (flag4)
				{
					result = this.CompareIPAddresses((string)value, (string)value2);
				}
				else
				{
					// Comparer.Default puts null before any value and needs the values to be
					// IComparable.
					result = Comparer.Default.Compare(value, value2);
				}
			}
			else
			{
				bool flag5 = this.isIPAddress;
				if (flag5)
				{
					// Descending order swaps the operands instead of negating the result.
					result = this.CompareIPAddresses((string)value2, (string)value);
				}
				else
				{
					result = Comparer.Default.Compare(value2, value);
				}
			}
			return result;
		}

		private int CompareIPAddresses(string ip1, string ip2)
		{
			bool flag = ip1 == ip2;
			int result;
			if (flag)
			{
				result = 0;
			}
			else
			{
				string[] array = ip1.Split(new char[] { '.' });
				string[] array2 = ip2.Split(new char[] { '.' });
				// Addresses with different part counts compare as equal.
				bool flag2 = array.Length != array2.Length;
				if (flag2)
				{
					result = 0;
				}
				else
				{
					for (int i = 0; i < array.Length; i++)
					{
						bool flag3 = !(array[i] == array2[i]);
						if (flag3)
						{
							// Each part parses as an int, so parts of up to 999 allowed by the
							// pattern still compare numerically.
							int num = Convert.ToInt32(array[i]);
							int num2 = Convert.ToInt32(array2[i]);
							bool flag4 = num != num2;
							if (flag4)
							{
								return num.CompareTo(num2);
							}
						}
					}
					result = 0;
				}
			}
			return result;
		}

		private readonly PropertyInfo property;

		private readonly ListSortDirection sortDirection;

		private bool isIPAddress = false;

		private readonly Regex ipRegex = new Regex("^[0-9]{1,3}\\.[0-9]{1,3}\\.[0-9]{1,3}\\.[0-9]{1,3}$");
	}
}
