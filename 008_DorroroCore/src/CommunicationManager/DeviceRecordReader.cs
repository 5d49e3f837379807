using Dorroro.Common.CommunicationManager;
using Dorroro.Common.Events;
using Dorroro.Domain;
using System;
using System.ComponentModel;
using System.Linq;
using System.Timers;
using Velteza.Scanner.Domain;
using Velteza.Scanner.Domain.Interfaces;

namespace Dorroro.Core.CommunicationManager
{
    /// <summary>
    /// Runs one record read on a background worker, with a timer as the timeout; the timer fires
    /// once and reports a timeout only if no response has arrived by then.
    /// </summary>
    public class DeviceRecordReader : DeviceRecordHandler
    {
        protected DeviceRecordReader()
        {
            // Inicializuj. 
            Worker = new BackgroundWorker();     // Create.
            Worker.DoWork += Worker_DoWork;
            // Default timeout is 2000 ms; derived readers overwrite Timer.Interval in their
            // constructors before Start.
            Timer = new Timer(2000);
            Timer.Elapsed += Timer_Elapsed;
        }

        public BackgroundWorker Worker { get; set; }
        public Timer Timer { get; set; }

        protected internal FrameCallback Callback { get; set; }

        public override event EventHandler<CommunicationFailureEventArgs> CommunicationFailure;

        public override event EventHandler<CommunicationFinishedEventArgs> CommunicationFinished;

        /// <summary>
        /// Runs on a thread-pool thread. It unhooks, stops and disposes the timer, so this instance
        /// cannot be started again after a timeout.
        /// </summary>
        void Timer_Elapsed(object sender, ElapsedEventArgs e)
        {
            // Stop timer
            Timer.Elapsed -= Timer_Elapsed;
            Timer.Stop();
            Timer.Dispose();
            // The callback is discarded before the finished check, so a response arriving later is
            // not reported as success after a timeout was raised.
            Device.DiscardCallback(Callback);
            // ReadFinished is set by the response callback on another thread, so a response racing
            // the timer may still yield both events.
            if (ReadFinished == false)
            {
                NotifyCommunicationFailure(FailureType.ReadRecordNoResponse);
            }
            // IsFinished is set even after a successful read, marking the operation closed for the
            // owner.
            IsFinished = true;
        }

        // This method will run on a thread other than the UI thread. 
        private void Worker_DoWork(object sender, DoWorkEventArgs e)
        {
            // Run a time consuming operation here, 
            // typically getting results from service 
            if (Callback == null)
            {
                // Thrown on the worker thread, this surfaces only through the worker's completion
                // result, not to the caller of Start.
                throw new InvalidOperationException("Callback method not specified");
            }
            // The supervisor path passes Length, KeepConnection and ArUuid; the implicit path uses
            // none of them.
            if (UseSupervisorAr)
            {
                // A parameters object takes precedence over the separate fields; it must implement
                // IScannerRecordParameters or the cast throws.
                if (Parameters != null)
                {
                    ((IScannerRecordParameters)Parameters).FrameCallback = Callback;
                    Device.ReadRecord(Parameters);
                }
                else
                {
                    Device.ReadRecord(Api, Slot, Subslot, Index, Length, TracePath, Callback, KeepConnection, ForceRefresh, ArUuid);
                }

            }
            else
            {
                if (Parameters != null)
                {
                    ((IScannerRecordParameters)Parameters).FrameCallback = Callback;
                    Device.ReadImplicitRecord(Parameters);
                }
                else
                {
                    Device.ReadImplicitRecord(Api, Slot, Subslot, Index, TracePath, Callback, ForceRefresh);
                }
            }
        }


        /// <summary>
        ///  Gets a value indicating whether the reading has finished.
        /// </summary>
        public bool ReadFinished { get; protected set; }

        /// <summary>
        ///  Gets a value indicating whether the record is read via the supervisor AR.
        /// </summary>
        public bool UseSupervisorAr { get; protected set; }

        /// <summary>
        ///  Gets a value indicating whether the reading was successful.
        /// </summary>
        public bool ReadSuccessfuly { get; protected set; }

        /// <summary>
        /// Starts this instance.
        /// </summary>
        public override void Start()
        {
            // The timer starts before the worker, so the timeout also covers the time the worker
            // waits to be scheduled.
            IsStarted = true;
            Timer.Start();
            ReadRecord(Api, Slot, Subslot, Index);
        }

        /// <summary>
        /// Reassigns the same values it is given from Start; RunWorkerAsync throws if the worker is
        /// still busy, so Start must not be called twice concurrently.
        /// </summary>
        private void ReadRecord(int api, int slot, int subslot, int index)
        {
            Slot = slot;
            Subslot = subslot;
            Index = index;
            Api = api;
            Worker.RunWorkerAsync();

        }

        /// <summary>
        /// notifies the service.
        /// </summary>
        internal virtual void NotifyCommunicationFailure(FailureType type)
        {
            var args = new CommunicationFailureEventArgs
                           {
                               TypeOfFailure = type,
                               Device = Device,
                               OperationType = Operation.ReadRecord,
                               Ticket = Ticket
                           };
            OnCommunicationFailure(args);
        }

        /// <summary>
        /// notifies the services.
        /// </summary>
        /// <param name="scannerResponse">Fwd_Scanner response frame.</param>
        internal virtual void NotifyCommunicationFinished(ScannerResponse scannerResponse)
        {
            var args = new CommunicationFinishedEventArgs
            {
                OperationType = Operation.ReadRecord,
                Response = scannerResponse,
                Ticket = Ticket
            };
            OnCommunicationFinished(args);

        }

        /// <summary>
        /// Raises the <see cref="E:CommunicationFailure" /> event.
        /// </summary>
        /// <param name="e">The <see cref="CommunicationFailureEventArgs"/> instance containing the event data.</param>
        protected virtual void OnCommunicationFailure(CommunicationFailureEventArgs e)
        {
            // Copying the delegate first avoids a null call if the last handler unsubscribes
            // between the check and the invoke.
            EventHandler<CommunicationFailureEventArgs> handler = CommunicationFailure;
            if (handler != null) handler(this, e);
        }

        /// <summary>
        /// Raises the <see cref="E:CommunicationFinished" /> event.
        /// </summary>
        /// <param name="e">The <see cref="CommunicationFinishedEventArgs"/> instance containing the event data.</param>
        protected virtual void OnCommunicationFinished(CommunicationFinishedEventArgs e)
        {
            var handler = CommunicationFinished;
            if (handler != null) handler(this, e);
        }
    }
}
