/*
 * Holds, for each port, the remote points found on it, keyed by remote point index, and creates
 * new points through the data manager's domain factory.
 */
using System.Linq;
using Dorroro.Scanner.Infrastructure;
using Velteza.Scanner.Domain.Interfaces;

namespace Dorroro.Scanner.DataStructures
{
  public class RemotePointsTable : DataTable<RemotePointsTableEntry>
  {
    private ScannerDataManager dataManager;

    public RemotePointsTable(ScannerDataManager dataManager)
    {
      this.dataManager = dataManager;
    }

    public bool TryGetValue(IScannerPort port, out RemotePointsTableEntry remotePointsTableEntry)
    {
      lock (CollectionLock)
      {
        remotePointsTableEntry = Entries.FirstOrDefault(p => p.Port == port);
      }
      return remotePointsTableEntry != null;
    }

    public void AddOrClearRemotePoints(IScannerPort port)
    {
      if (TryGetValue(port, out var entry))
      {
        // Clearing keeps the same entry and dictionary, so references to them held elsewhere stay
        // valid.
        entry.RemotePoints.Clear();
      }
      else
      {
        entry = new RemotePointsTableEntry(port);
        Add(entry);
      }
    }

    public IScannerRemotePoint GetOrCreateRemotePoint(IScannerPort port, int remotePointIndex)
    {
      // Only a port that already has an entry gets its point stored. For any other port, this
      // first point is returned without being kept, so AddOrClearRemotePoints must run for the
      // port first.
      var remotePoint = dataManager.DomainFactory.CreateRemotePoint();
      if (TryGetValue(port, out var entry))
      {
        if (!entry.RemotePoints.TryGetValue(remotePointIndex, out remotePoint))
        {
          remotePoint = dataManager.DomainFactory.CreateRemotePoint();
          entry.RemotePoints[remotePointIndex] = remotePoint;
        }
      }
      
      return remotePoint;
    }

  }
}
