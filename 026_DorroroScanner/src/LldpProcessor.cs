using PcapDotNet.Packets;
using PcapDotNet.Packets.Ethernet;
using PcapDotNet.Packets.Lldp;
using Dorroro.Scanner.DataStructures;
using Dorroro.Scanner.Infrastructure;
using Dorroro.Scanner.Utilities.Extensions;
using Velteza.Scanner.Domain.Interfaces;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Dorroro.Scanner
{
    /// <summary>
    ///     LLDP processor provides methods for sending Dorroro LLDP packages and processing LLDP responses.
    /// </summary>
    public class LldpProcessor : ProcessorBase, IDisposable
    {
        //
        // fields ...
        //

        private readonly LldpTable lldpTable;
        private IScannerDevice dorroroPc;
        private readonly object remotePointLock;
        private readonly ScannerTimer lldpTimer;


        //
        // LldpProcessor methods ...
        //

        /// <summary>
        ///     Initializes an instance of the <see cref="LldpProcessor" /> class.
        /// </summary>
        /// <param name="dataManager">The <see cref="ScannerDataManager" /> object used by this instance.</param>
        /// <param name="settings">The <see cref="ScannerSettings" /> object used by this instance.</param>
        /// <param name="scannerUtilities">The <see cref="IScannerUtilities" /> object used by this instance.</param>
        public LldpProcessor(ScannerDataManager dataManager, ScannerSettings settings, IScannerUtilities scannerUtilities)
            : base(dataManager, settings, scannerUtilities)
        {
            this.remotePointLock = new object();

            this.lldpTable = new LldpTable();
            // Fires every 5000 ms, and exceptions from the handler go to HandleException.
            this.lldpTimer = new ScannerTimer(5000, LldpTimer_Elapsed, this.Utilities.HandleException);
        }

        /// <summary>
        ///     Start sending Dorroro LLDP packets
        /// </summary>
        public void StartLldp()
        {
            // Falls back to a newly created device so dorroroPc is never null after this call.
            // ProcessLldpResponse ignores frames until this has run.
            this.dorroroPc = this.DataManager.Topology.ScannerPc ?? this.DataManager.DomainFactory.CreateDevice();

            this.lldpTimer.Start();
            // Sends the first announcement straight away instead of waiting 5000 ms for the timer.
            SendLldp();
        }

        /// <summary>
        ///     Stop sending LLDP packets.
        /// </summary>
        public void StopLldp()
        {
            this.lldpTimer.Stop();
        }

        /// <summary>
        ///     Process LLDP reponse packets.
        /// </summary>
        /// <param name="packet">LLDP packet.</param>
        public void ProcessLldpResponse(Packet packet)
        {
            LldpDatagram datagram = packet.LldpDatagram();

            if (datagram != null && this.dorroroPc != null)
            {
                // Only the first port records neighbours. ScannerPorts must hold at least one
                // port, because First throws on an empty sequence.
                IScannerPort pcPort = this.dorroroPc.ScannerPorts.First();
                IScannerRemotePoint remotePoint = this.DataManager.DomainFactory.CreateRemotePoint();

                if (datagram.ChassisIdSubtype != null)
                {
                    remotePoint.RemChassisIdSubtype = (int)datagram.ChassisIdSubtype.ChassisIdSubtype;

                    // chassis ID subtype 4: MAC address
                    if (remotePoint.RemChassisIdSubtype == 4)
                    {
                        remotePoint.RemoteMAC = datagram.ChassisIdSubtype.ChassisId;
                    }
                    else
                    {
                        remotePoint.RemoteNameOfStation = datagram.ChassisIdSubtype.ChassisId;
                    }
                }

                if (datagram.PortIdSubtype != null)
                {
                    remotePoint.RemotePortID = datagram.PortIdSubtype.PortId;
                }

                pcPort.UpdateRemoteData();

                CheckRemotePoints(packet, remotePoint);
            }
        }

        /// <summary>
        ///     Clears the <see cref="LldpTable" /> object and sets the <see cref="IScannerPort" /> object remote data to null
        /// </summary>
        public void Refresh()
        {
            this.lldpTable.Clear();
            
            if (this.dorroroPc != null)
            {
                foreach (IScannerPort scannerPort in this.dorroroPc.ScannerPorts)
                {
                    scannerPort.ClearRemotePoints();
                }

                // Runs after the ports are cleared, so the PC port's remote data shows that no
                // neighbours remain.
                SetDorroroPcRemote();
            }
        }

        /// <summary>
        ///     Checks if the <see cref="IScannerRemotePoint"/> object to is to be added to or removed from the topology remote points.
        /// </summary>
        /// <param name="packet">The LLDP <see cref="Packet"/> object.</param>
        /// <param name="remotePoint">The <see cref="IScannerRemotePoint"/> object</param>
        private void CheckRemotePoints(Packet packet, IScannerRemotePoint remotePoint)
        {
            LldpDatagram datagram = packet.LldpDatagram();
            IScannerPort pcPort = this.dorroroPc.ScannerPorts.First();

            // A neighbour already in the table only has its timer restarted, and the newly built
            // remote point is dropped, so the port holds one point per neighbour.
            if (this.lldpTable.TryGetEntryByRemotePoint(remotePoint, out LldpTableEntry tableEntry))
            {
                tableEntry.ResetTimer();
            }
            else
            {
                // Shares this lock with LldpEntry_TimerElapsed so adding and expiring remote
                // points on the port do not interleave.
                lock (this.remotePointLock)
                {
                    // Used when the frame carries no time-to-live TLV; otherwise the announced
                    // value sets how long the neighbour is kept without a new announcement.
                    int ttl = 20;
                    if (datagram.TimeToLive != null)
                    {
                        ttl = datagram.TimeToLive.TimeToLive;
                    }

                    pcPort.AddRemotePoint(remotePoint);
                    SetDorroroPcRemote();

                    LldpTableEntry lldpEntry = new LldpTableEntry(remotePoint, ttl, this.Utilities.HandleException);
                    lldpEntry.TimerElapsed += LldpEntry_TimerElapsed;

                    this.lldpTable.Add(lldpEntry);
                }
            }
        }

        /// <summary>
        ///     Handles the <see cref="LldpTableEntry.TimerElapsed"/> event.
        /// </summary>
        /// <param name="sender">The sender of the event.</param>
        /// <param name="e">The event args.</param>
        private void LldpEntry_TimerElapsed(object sender, EventArgs e)
        {
            if (sender is LldpTableEntry entry)
            {
                // Unsubscribed first so this entry's expiry is handled once; a later announcement
                // from the same neighbour creates a fresh entry.
                entry.TimerElapsed -= LldpEntry_TimerElapsed;

                lock (this.remotePointLock)
                {
                    IScannerPort scannerPort = this.dorroroPc.ScannerPorts.First();
                    // Matches by reference against the point stored in the entry. The port's list
                    // is copied before filtering, so the removal below does not change a
                    // collection that is being enumerated.
                    List<IScannerRemotePoint> entriesToRemove =
                        scannerPort.ScannerRemotePoints.ToList()
                                   .Where(p => p == entry.RemotePoint)
                                   .ToList();

                    if (entriesToRemove.Any())
                    {
                        scannerPort.RemoveRemotePoint(entriesToRemove.First());
                    }

                    SetDorroroPcRemote();
                }

                // Once removed from the table, the next announcement from this neighbour counts as
                // new and is added to the port again.
                this.lldpTable.Remove(entry);
            }
        }

        /// <summary>
        ///     Updates the remote data of the PC port.
        /// </summary>
        private void SetDorroroPcRemote()
        {
            this.dorroroPc.ScannerPorts.First().UpdateRemoteData();
        }


        //
        // private methods ...
        //

        /// <summary>
        ///     Lldp timer elapsed event.
        /// </summary>
        private void LldpTimer_Elapsed()
        {
            SendLldp();
            // Started again after each send, so announcements keep repeating until StopLldp stops
            // the timer.
            this.lldpTimer.Start();
        }

        /// <summary>
        ///     Send LLDP packets to ethernet port.
        /// </summary>
        private void SendLldp()
        {
            Packet packet=BuildLldpPacket();

            this.Utilities.Communication.HighBuffer.Enqueue(packet);
        }

        /// <summary>
        ///     Build LLDP Packets
        /// </summary>
        /// <returns>LLDP Packets.</returns>
        private Packet BuildLldpPacket()
        {
            // This is the standard LLDP multicast address, which bridges do not forward, so only
            // the directly attached neighbour receives the frame.
            EthernetLayer ethernetLayer = LayerBuilder.BuildEthernetLayer(DataManager.MacAddress, "01:80:c2:00:00:0e");
            LldpLayer lldpLayer = LayerBuilder.BuildLldpLayer(this.dorroroPc.NameOfStation, this.DataManager.MacAddress, this.DataManager.IpAddress);

            PacketBuilder builder = new PacketBuilder(ethernetLayer, lldpLayer);
            return builder.Build(DateTime.Now);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                this.lldpTimer?.Dispose();
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
