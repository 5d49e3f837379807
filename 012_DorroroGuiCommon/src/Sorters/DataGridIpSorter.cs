using System;
using System.Collections;
using System.ComponentModel;

namespace Dorroro.Gui.Common.Sorters
{
    public class DataGridIpSorter : IComparer
    {
        private readonly ListSortDirection direction;

        private readonly string propertyPath;

        public DataGridIpSorter(ListSortDirection direction, string propertyPath)
        {
            this.propertyPath = propertyPath;
            this.direction = direction;
        }

        public int Compare(object x, object y)
        {
            var firstIpAddress = GetPropertyValue(x);
            var secondIpAddress = GetPropertyValue(y);

            long firstIpValue = ParseIP(firstIpAddress);
            long secondIpValue = ParseIP(secondIpAddress);

            int result = direction == ListSortDirection.Ascending ? firstIpValue.CompareTo(secondIpValue) : secondIpValue.CompareTo(firstIpValue);

            return result;
        }

        private string GetPropertyValue(object deviceObj)
        {
            // Each path segment is read from the value the previous one returned, so
            // "Device.IpAddress" reads Device and then IpAddress on it. A null final value becomes
            // an empty string.
            var properties = propertyPath.Split('.');
            object obj = deviceObj;
            object propValue = null;


            foreach (var propName in properties)
            {
                propValue = obj.GetType().GetProperty(propName)
                    .GetValue(obj, null);
                obj = propValue;
            }

            if (propValue != null)
            {
                return propValue.ToString();
            }
            else
            {
                return string.Empty;
            }
        }

        private long ParseIP(string ip)
        {
            long num = 0;
            if (!string.IsNullOrEmpty(ip))
            {
                string[] parts = ip.Split('.');
                int i = 3;
                int dummy = 0;

                foreach (string currentPart in parts)
                {
                    if (int.TryParse(currentPart, out dummy))
                    {
                        long step = dummy * (long)Math.Pow(256, i);
                        num += step;
                        i--;
                    }

                }
            }

            return num;
        }
    }
}
