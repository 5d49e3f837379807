using System;
using System.Collections.Generic;
using System.Linq;
using Velteza.Scanner.Domain.Interfaces;

namespace Dorroro.Scanner.Utilities.Extensions
{
    public static class PortListExtensions
    {
        /// <summary>
        /// True when a port of the list reaches one of the remote MAC addresses of the given port.
        /// </summary>
        public static bool ContainsPortWithRemoteMac(this IEnumerable<IScannerPort> ports, IScannerPort port)
        {
            var remoteMacs = port.ScannerRemotePoints.Select(r => r.RemoteMAC).Where(m => !string.IsNullOrEmpty(m)).ToList();
            return ports.Any(p => p.ScannerRemotePoints.Any(r => remoteMacs.Any(m => string.Equals(m, r.RemoteMAC, StringComparison.InvariantCultureIgnoreCase))));
        }
    }
}
