/*
 * Represents one scan-table entry built from a broadcast address and a subnet mask, with
 * StartingAddress derived from the broadcast through Decrement. The two lighter constructors only
 * store addresses, while the four-argument one also starts a timer with an interval of 1000. When
 * that timer elapses, the handler stops it and then invokes Callback unless the entry has been
 * marked Removed. Dispose releases the timer.
 */
using System;
using System.Net;
using Dorroro.Scanner.Infrastructure;
using Velteza.Scanner.Domain;
using Velteza.Common.Extensions;
using Velteza.Scanner.Domain.Utils;

namespace Dorroro.Scanner.DataStructures
{
    public class DscTableEntry : DataTableEntry, IDisposable
    {
        /// <summary>
        /// Only the four-argument constructor creates this timer; the other two leave it null, and
        /// Dispose allows for that with a null-conditional call.
        /// </summary>
        private readonly ScannerTimer dscTimer;
        private IPAddress ipAddress;
        private IPAddress startingAddress;
        private IPAddress broadcast;
        private IPAddress subnetMask;

        /// <summary>
        /// IPAddress.Parse throws on a malformed or null string before the entry exists. Broadcast
        /// is assigned before StartingAddress because StartingAddress is derived from it.
        /// </summary>
        public DscTableEntry(string ipAddress, string broadcast, string subnetMask)
        {
            this.IpAddress = IPAddress.Parse(ipAddress);
            this.Broadcast = IPAddress.Parse(broadcast);
            this.StartingAddress = this.Broadcast.Decrement();
            this.SubnetMask = IPAddress.Parse(subnetMask);
            this.MacAddress = string.Empty;
        }

        public DscTableEntry(IPAddress broadcast, IPAddress subnetMask)
        {
            this.IpAddress = IPAddress.Parse("0.0.0.0");
            this.Broadcast = broadcast;
            this.StartingAddress = broadcast.Decrement();
            this.SubnetMask = subnetMask;
            this.MacAddress = string.Empty;
        }

        /// <summary>
        /// Callback is assigned before the timer starts, so it is already set when the first elapse
        /// reads it.
        /// </summary>
        public DscTableEntry(IPAddress broadcast, IPAddress subnetMask, TaskCallback callback, Action<Exception> logException)
        {
            this.IpAddress = IPAddress.Parse("0.0.0.0");
            this.Broadcast = broadcast;
            this.StartingAddress = broadcast.Decrement();
            this.SubnetMask = subnetMask;
            this.MacAddress = string.Empty;

            this.Callback = callback;
            this.dscTimer = new ScannerTimer(1000, this.DscTimer_Elapsed, logException);
            this.dscTimer.Start();
        }

        public IPAddress IpAddress
        {
            get => this.ipAddress == null ? IPAddress.Parse("0.0.0.0") : this.ipAddress;
            set => this.ipAddress = value;
        }

        public IPAddress StartingAddress
        {
            get => this.startingAddress == null ? IPAddress.Parse("0.0.0.0") : this.startingAddress;
            set => this.startingAddress = value;
        }

        public IPAddress Broadcast
        {
            get => this.broadcast == null ? IPAddress.Parse("0.0.0.0") : this.broadcast;
            set => this.broadcast = value;
        }

        public IPAddress SubnetMask
        {
            get => this.subnetMask == null ? IPAddress.Parse("0.0.0.0") : this.subnetMask;
            set => this.subnetMask = value;
        }

        public TaskCallback Callback { get; set; }

        public string MacAddress { get; set; }

        public void StopTimer()
        {
            this.dscTimer.Stop();
        }

        private void DscTimer_Elapsed()
        {
            // The timer is stopped before the callback, so the handler runs once per start rather
            // than at every interval.
            this.StopTimer();
            // A removed entry skips the callback, but its timer has still been stopped.
            if (!this.Removed)
            {
                this.Callback?.Invoke();
            }
        }

        private void Dispose(bool disposing)
        {
            if (disposing)
            {
                this.dscTimer?.Dispose();
            }
        }

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
