/*
 * Pairs a port with a dictionary of its remote points keyed by index, created empty;
 * RemotePointsTable clears and fills that dictionary in place.
 */
using System.Collections.Generic;
using Velteza.Scanner.Domain.Interfaces;

namespace Dorroro.Scanner.DataStructures
{
  public class RemotePointsTableEntry : DataTableEntry
  {
    public RemotePointsTableEntry(IScannerPort port)
    {
      Port = port;
      RemotePoints = new Dictionary<int, IScannerRemotePoint>();
    }

    public IScannerPort Port { get; private set; }
    public Dictionary<int, IScannerRemotePoint> RemotePoints { get; private set; }
  }
}
