/*
 * Orders objects of type T by one public property, found by name through reflection, in the
 * direction given. When both values are strings shaped like dotted IPv4 addresses, they are
 * compared numerically octet by octet. All other values go to Comparer.Default. Descending order
 * is produced by swapping the arguments, not by negating the result.
 */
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
			// sortProperty must name a public property of T, or property is null and Compare
			// cannot read values.
			this.property = typeof(T).GetProperty(sortProperty);
			this.sortDirection = sortDirection;
		}

		public int Compare(T x, T y)
		{
			object xValue = this.property.GetValue(x, null);
			object yValue = this.property.GetValue(y, null);
			// The flag is per call but lives in an instance field, so concurrent Compare calls on
			// one instance share it.
			this.isIPAddress = false;
			if (xValue is string && yValue is string)
			{
				if (this.ipRegex.IsMatch((string)xValue) && this.ipRegex.IsMatch((string)yValue))
				{
					this.isIPAddress = true;
				}
			}
			int result;
			if (this.sortDirection == ListSortDirection.Ascending)
			{
				if (this.isIPAddress)
				{
					result = this.CompareIPAddresses((string)xValue, (string)yValue);
				}
				else
				{
					// Non-address values must be IComparable of matching types, or
					// Comparer.Default throws.
					result = Comparer.Default.Compare(xValue, yValue);
				}
			}
			else
			{
				if (this.isIPAddress)
				{
					result = this.CompareIPAddresses((string)yValue, (string)xValue);
				}
				else
				{
					result = Comparer.Default.Compare(yValue, xValue);
				}
			}
			return result;
		}

		private int CompareIPAddresses(string ip1, string ip2)
		{
			int result;
			if (ip1 == ip2)
			{
				result = 0;
			}
			else
			{
				string[] parts1 = ip1.Split(new char[] { '.' });
				string[] parts2 = ip2.Split(new char[] { '.' });
				if (parts1.Length != parts2.Length)
				{
					result = 0;
				}
				else
				{
					for (int i = 0; i < parts1.Length; i++)
					{
						if (parts1[i] != parts2[i])
						{
							int number1 = Convert.ToInt32(parts1[i]);
							int number2 = Convert.ToInt32(parts2[i]);
							if (number1 != number2)
							{
								return number1.CompareTo(number2);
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
