namespace Dorroro.Core.UnifiedExportManager
{
    using System;
    using System.Collections.Generic;
    using Dorroro.Common.Interfaces;
    using Velteza.Scanner.Domain.Interfaces;

    /// <summary>
    /// Implementation of IProfiEnergyDeviceNameComparer
    /// </summary>
    public class SimpleProfiEnergyDeviceNameComparer : IProfiEnergyDeviceNameComparer, IComparer<string>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="SimpleProfiEnergyDeviceNameComparer"/> class.
        /// </summary>
        public SimpleProfiEnergyDeviceNameComparer()
        {
        }

        /// <summary>
        /// Compares two strings
        /// </summary>
        /// <param name="x">first string to compare</param>
        /// <param name="y">second string to compare</param>
        /// <returns>returns an integer which is less than, equal to or greater than zero, depending on the sort order of the strings</returns>
        public int Compare(string x, string y)
        {
            // Ordinal-style culture comparison by string.CompareTo; a null x throws, while a null
            // y sorts before any non-null x.
            return x.CompareTo(y);
        }
    }
}
