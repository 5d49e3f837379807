/*
 * Sends a record write to a device on a background thread and watches for its response with a
 * timer. Start runs Worker_DoWork, which hands the callback to the device along with either the
 * parameter object or the explicit address and data, and then starts the timer. A subclass
 * callback sets WriteFinished when the response arrives. When the timer elapses, it discards the
 * callback, reports an InputTimeout failure if no response came, and marks the writer finished in
 * either case.
 */
namespace Dorroro.Core.CommunicationManager
{
    using System;
    using System.ComponentModel;
    using System.Timers;
    using Dorroro.Common.CommunicationManager;
    using Dorroro.Common.Events;
    using Dorroro.Domain;

    using Velteza.Scanner.Domain;

    using Timer = System.Timers.Timer;

    public class DeviceRecordWriter : DeviceRecordHandler
    {
        public byte[] RecordData { get; set; }

        public BackgroundWorker Worker { get; set; }

        public Timer Timer { get; set; }

        protected DeviceRecordWriter()
        {
            // The timer is created with a 2000 ms interval; subclasses may change Interval before
            // Start.
            this.WaitForFack = true;
            Worker = new BackgroundWorker();
            Worker.DoWork += this.Worker_DoWork;
            Timer = new Timer(2000);
            Timer.Elapsed += this.Timer_Elapsed;
        }

        protected FrameCallback Callback { get; set; }

        public override event EventHandler<CommunicationFailureEventArgs> CommunicationFailure;

        public override event EventHandler<CommunicationFinishedEventArgs> CommunicationFinished;

        private void Timer_Elapsed(object sender, ElapsedEventArgs e)
        {
            // The handler is detached and the timer is stopped and disposed, so this runs only
            // once even though the timer would otherwise keep firing.
            this.Timer.Elapsed -= this.Timer_Elapsed;
            this.Timer.Stop();
            this.Timer.Dispose();
            // The timer also elapses after a successful response. In that case the callback is
            // dropped and no failure is raised, because WriteFinished is already true.
            this.Device.DiscardCallback(this.Callback);
            if (!this.WriteFinished)
            {
                this.NotifyCommunicationFailure(FailureType.InputTimeout);
            }
            this.IsFinished = true;
        }

        private void Worker_DoWork(object sender, DoWorkEventArgs e)
        {
            // This check runs before the try block, so a missing callback leaves the timer
            // unstarted.
            if (this.Callback == null)
            {
                throw new InvalidOperationException("Callback method not specified");
            }
            try
            {
                // A parameter object takes precedence over the individual address fields, and the
                // callback is copied onto it before sending.
                if (this.Parameters != null)
                {
                    this.Parameters.FrameCallback = this.Callback;
                    this.Device.WriteRecord(Parameters);
                }
                else
                {
                    this.Device.WriteRecord(this.Api, this.Slot, this.Subslot, this.Index, this.TracePath, this.Callback, this.RecordData, this.KeepConnection, this.WaitForFack, this.ArUuid);
                }
            }
            finally
            {
                // The timer starts only after the write has been handed to the device, so the
                // timeout counts from sending; it starts also when the write throws, so that
                // failure is reported.
                this.Timer.Start();
            }
        }

        public bool WriteFinished { get; protected set; }

        public bool WriteSuccessfuly { get; protected set; }

        public override void Start()
        {
            IsStarted = true;
            this.WriteRecord(this.Api, this.Slot, this.Subslot, this.Index);
        }

        private void WriteRecord(
            int api,
            int slot,
            int subslot,
            int index)
        {
            this.Slot = slot;
            this.Subslot = subslot;
            this.Index = index;
            this.Api = api;
            // RunWorkerAsync returns at once; the write itself happens on the worker thread.
            this.Worker.RunWorkerAsync();
        }

        internal virtual void NotifyCommunicationFailure(FailureType type)
        {
            var args = new CommunicationFailureEventArgs
                           {
                               TypeOfFailure = type, 
                               Device = this.Device, 
                               OperationType = Operation.ReadRecordData,
                               Ticket = this.Ticket
                           };
            this.OnCommunicationFailure(args);
        }

        internal virtual void NotifyCommunicationFinished(ScannerResponse scannerResponse)
        {
            var args = new CommunicationFinishedEventArgs
                           {
                               OperationType = Operation.ReadRecordData,
                               Response = scannerResponse, 
                               Ticket = this.Ticket
                           };
            this.OnCommunicationFinished(args);
        }

        protected virtual void OnCommunicationFailure(CommunicationFailureEventArgs e)
        {
            // Copying the delegate to a local means a subscriber that unsubscribes between the
            // null check and the call cannot cause a null invocation.
            EventHandler<CommunicationFailureEventArgs> handler = this.CommunicationFailure;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        protected virtual void OnCommunicationFinished(CommunicationFinishedEventArgs e)
        {
            EventHandler<CommunicationFinishedEventArgs> handler = this.CommunicationFinished;
            if (handler != null)
            {
                handler(this, e);
            }
        }
    }
}
