using System;
using System.Collections;
using System.ComponentModel;

namespace Dorroro.Gui.Common.Sorters
{
    /// <summary>
    ///     Vollständig auswechselbarer Sortieralgorithmus des DataGrids.
    /// </summary>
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
            var ipFirst = GetPropertyValue(x);
            var ipSecond = GetPropertyValue(y);
            var firstVal = ParseIP(ipFirst);
            var secondVal = ParseIP(ipSecond);

            var retval = 0;
            if (direction == ListSortDirection.Ascending)
            {
                retval = firstVal.CompareTo(secondVal);
            }
            else
            {
                retval = secondVal.CompareTo(firstVal);
            }

            return retval;
        }

        /// <summary>
        ///     Liest den aktuellen Property-Wert des Geräts aus.
        /// </summary>
        /// <param name="deviceObj">Gerät</param>
        /// <returns></returns>
        private string GetPropertyValue(object deviceObj)
        {
            // Each segment names a property on the object the previous segment returned, e.g.
            // "Network.Ip" reads item.Network and then its Ip property.
            var propNames = propertyPath.Split('.');

            object tmpObj = deviceObj;
            object retVal = null;
            foreach (string propName in propNames)
            {
                var t = tmpObj.GetType();
                var pr = t.GetProperty(propName);
                retVal = pr.GetValue(tmpObj, null);
                tmpObj = retVal;
            }

            if (retVal != null)
            {
                return retVal.ToString();
            }

            return string.Empty;
        }

        private long ParseIP(string ip)
        {
            long retval = 0;
            if (!string.IsNullOrEmpty(ip))
            {
                var ipParts = ip.Split('.');
                var pow = 3;
                int val;
                foreach (var ipPart in ipParts)
                {
                    if (int.TryParse(ipPart, out val))
                    {
                        var byteVal = val * (long) Math.Pow(256, pow);
                        retval += byteVal;
                        pow--;
                    }
                }
            }

            return retval;
        }
    }
}
