/*
 * Wraps one port of a connection so its load can be shown, choosing between normal and real-time
 * figures by ViewMode. The constructor works out which device of the connection owns the port and
 * which of that device's interfaces holds it. The transmit figures are read live from the
 * connection's source and destination ports. The queue figures come from the port itself, or from
 * its ASIC utilization for a port group. Clear resets all these figures on the wrapped port.
 */
using System;
using System.Linq;
using Velteza.Services.Localization;
using Sinetplan.Domain.Common;
using Sinetplan.Domain.Converters;

namespace Sinetplan.Domain.Network
{
   public class AnpOverloadedPort : AnpBase
   {
      private IAnpProject group;
      private IAnpPort port;
      private IAnpConnection connection;
      private ViewMode viewMode;
      private IAnpDevice portDevice;
      private IAnpInterface portInterface;
      private bool isPortGroup;

      public AnpOverloadedPort(IAnpProject group, IAnpConnection connection, IAnpPort port, ViewMode viewMode, bool isPortGroup = false)
      {
         Group = group;
         Connection = connection;
         Port = port;
         IsPortGroup = isPortGroup;
         ViewMode = viewMode;

         // Connection is dereferenced right after it is assigned, so a null connection throws
         // here. A port not found among the source device's ports is taken to belong to the
         // destination device without a check.
         PortDevice = Connection.SourceDevice.Ports.Contains(port)
            ? Connection.SourceDevice
            : Connection.DestinationDevice;

         // Uses the same source-or-destination decision as PortDevice. The result is null when no
         // interface of the chosen device holds the port.
         PortInterface = Connection.SourceDevice.Ports.Contains(port)
            ? Connection.SourceDevice.Interfaces.FirstOrDefault(p => p.Ports.Contains(port))
            : Connection.DestinationDevice.Interfaces.FirstOrDefault(p => p.Ports.Contains(port));
      }

      /// <summary>
      /// Computed by the converter on each read; no change notification is raised for it.
      /// </summary>
      public TranslationData PortName => OverloadedPortToPortNameConverter.Convert(this);

      public IAnpProject Group
      {
         get => group;
         set
         {
            group = value;
            OnPropertyChanged(nameof(Group));
         }
      }

      public IAnpConnection Connection
      {
         get => connection;
         set
         {
            connection = value;
            OnPropertyChanged(nameof(Connection));
         }
      }

      public IAnpPort Port
      {
         get => port;
         set
         {
            port = value;
            OnPropertyChanged(nameof(Port));
         }
      }

      public IAnpDevice PortDevice
      {
         get => portDevice;
         set
         {
            portDevice = value;
            OnPropertyChanged(nameof(PortDevice));
         }
      }

      public IAnpInterface PortInterface
      {
         get => portInterface;
         set
         {
            portInterface = value;
            OnPropertyChanged(nameof(PortInterface));
         }
      }

      public ViewMode ViewMode
      {
         get => viewMode;
         set
         {
            viewMode = value;
            OnPropertyChanged(nameof(ViewMode));
         }
      }

      public bool IsPortGroup
      {
         get => isPortGroup;
         set
         {
            isPortGroup = value;
            OnPropertyChanged(nameof(IsPortGroup));
         }
      }

      /// <summary>
      /// Reads the connection's SourcePort, not Port. RealTime swaps in the real-time value, and
      /// every other view mode keeps the normal one.
      /// </summary>
      public double SourceSustainableTxUtilization
      {
         get
         {
            double sourceSustainableTxUtilization = Connection.SourcePort.SustainableTxUtilization;

            if (ViewMode == ViewMode.RealTime)
            {
               sourceSustainableTxUtilization = Connection.SourcePort.RtSustainableTxUtilization;
            }

            return sourceSustainableTxUtilization;
         }
      }

      /// <summary>
      /// Mirrors the source figure for the connection's DestinationPort.
      /// </summary>
      public double DestinationSustainableTxUtilization
      {
         get
         {
            double destinationSustainableTxUtilization = Connection.DestinationPort.SustainableTxUtilization;

            if (ViewMode == ViewMode.RealTime)
            {
               destinationSustainableTxUtilization = Connection.DestinationPort.RtSustainableTxUtilization;
            }

            return destinationSustainableTxUtilization;
         }
      }

      /// <summary>
      /// The level follows the same rule: RealTime reads the real-time level, and any other mode
      /// reads the normal one.
      /// </summary>
      public UtilizationLevel SourceUtilizationLevel
      {
         get
         {
            UtilizationLevel sourceI = Connection.SourcePort.SustainableTxUtilizationLevel;

            if (ViewMode == ViewMode.RealTime)
            {
               sourceI = Connection.SourcePort.RtSustainableTxUtilizationLevel;
            }

            return sourceI;
         }
      }

      public UtilizationLevel DestinationUtilizationLevel
      {
         get
         {
            UtilizationLevel destinationUtilizationLevel = Connection.DestinationPort.SustainableTxUtilizationLevel;

            if (ViewMode == ViewMode.RealTime)
            {
               destinationUtilizationLevel = Connection.DestinationPort.RtSustainableTxUtilizationLevel;
            }

            return destinationUtilizationLevel;
         }
      }

      /// <summary>
      /// Example: with IsPortGroup true and ViewMode RealTime, this reads
      /// Port.AsicUtilization.RtQueueMemoryUtilization. With IsPortGroup false in any other mode,
      /// it reads Port.QueueMemoryUtilization.
      /// </summary>
      public double QueueMemoryUtilization
      {
         get
         {
            double queueMemoryUtilization =
               IsPortGroup ? Port.AsicUtilization.QueueMemoryUtilization : Port.QueueMemoryUtilization;

            if (ViewMode == ViewMode.RealTime)
            {
               queueMemoryUtilization = IsPortGroup
                  ? Port.AsicUtilization.RtQueueMemoryUtilization
                  : Port.RtQueueMemoryUtilization;
            }

            return queueMemoryUtilization;
         }
      }

      public UtilizationLevel QueueUtilizationLevel
      {
         get
         {
            UtilizationLevel queueUtilizationLevel =
               IsPortGroup ? Port.AsicUtilization.QueueUtilizationLevel : Port.QueueUtilizationLevel;

            if (ViewMode == ViewMode.RealTime)
            {
               queueUtilizationLevel = IsPortGroup
                  ? Port.AsicUtilization.RtQueueUtilizationLevel
                  : Port.RtQueueUtilizationLevel;
            }

            return queueUtilizationLevel;
         }
      }

      /// <summary>
      /// Resets the wrapped port's normal and real-time utilization to 0 and its levels to Low, and
      /// clears the ASIC part only if it exists. The getters above read these values live, but no
      /// property-changed event is raised here.
      /// </summary>
      public void Clear()
      {
         Port.QueueMemoryUtilization = 0;
         Port.RtQueueMemoryUtilization = 0;
         Port.SustainableTxUtilization = 0;
         Port.RtSustainableTxUtilization = 0;
         Port.QueueUtilizationLevel = UtilizationLevel.Low;
         Port.RtQueueUtilizationLevel = UtilizationLevel.Low;
         Port.SustainableTxUtilizationLevel = UtilizationLevel.Low;
         Port.RtSustainableTxUtilizationLevel = UtilizationLevel.Low;
         Port.AsicUtilization?.Clear();
      }
   }
}
