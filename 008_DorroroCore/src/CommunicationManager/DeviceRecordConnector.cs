using Dorroro.Common.CommunicationManager;
using Dorroro.Common.Events;
using Dorroro.Domain;
using Velteza.Scanner.Domain;
using System;
using System.ComponentModel;
using System.Timers;

namespace Dorroro.Core.CommunicationManager
{
    /// <summary>
    /// Sends a connect request on a background worker and reports either the answer or a timeout.
    /// Derived classes must set Callback and may change Timer.Interval.
    /// </summary>
    public class DeviceRecordConnector : DeviceRecordHandler
    {
        /// <summary>
        /// Record data in bytes
        /// </summary>
        public byte[] RecordData { get; set; }
        /// <summary>
        /// Background Worker that process the interrogation request
        /// </summary>
        public BackgroundWorker Worker { get; set; }
        public Timer Timer { get; set; }


        protected DeviceRecordConnector()
        {
            Worker = new BackgroundWorker();
            Worker.DoWork += Worker_DoWork;
            // The default timeout is 2000 ms. It counts from the moment SendConnect returns,
            // because the timer starts only then.
            Timer = new Timer(2000);
            Timer.Elapsed += Timer_Elapsed;
        }
        protected FrameCallback Callback { get; set; }
        public override event EventHandler<CommunicationFailureEventArgs> CommunicationFailure;
        public override event EventHandler<CommunicationFinishedEventArgs> CommunicationFinished;

        private void Timer_Elapsed(object sender, ElapsedEventArgs e)
        {
            // The handler is removed and the timer disposed, so an instance times out at most once
            // and is not meant to be started again.
            Timer.Elapsed -= Timer_Elapsed;
            Timer.Stop();
            Timer.Dispose();
            // The timer always ends the request: the callback is discarded whether or not an
            // answer came, and a timeout is reported only if ConnectFinished is still false.
            Device.DiscardCallback(Callback);
            if (!ConnectFinished)
                NotifyCommunicationFailure(FailureType.ReadRecordNoResponse);
            IsFinished = true;
        }

        private void Worker_DoWork(object sender, DoWorkEventArgs e)
        {
            // A missing callback is caught by BackgroundWorker, and since the timer never starts,
            // no failure event follows. If the send throws, the timer still starts and reports the failure.
            if (Callback == null)
                throw new InvalidOperationException("Callback method not specified");

            try
            {
                Device.SendConnect(TracePath, Callback, ArUuid);
            }
            finally
            {
                Timer.Start();
            }
        }
        /// <summary>
        /// Enables to know if the connect request has been answered.
        /// </summary>
        public bool ConnectFinished { get; protected set; }

        /// <summary>
        /// Start asynchronous request
        /// </summary>
        public override void Start()
        {
            IsStarted = true;
            // RunWorkerAsync throws InvalidOperationException while the worker is still busy.
            Worker.RunWorkerAsync();
        }

        internal virtual void NotifyCommunicationFailure(FailureType type)
        {
            var args = new CommunicationFailureEventArgs();
            args.TypeOfFailure = type;
            args.Device = Device;
            args.OperationType = Operation.ConnectDevice;
            args.Ticket = Ticket;
            OnCommunicationFailure(args);
        }

        internal virtual void NotifyCommunicationFinished(ScannerResponse scannerResponse)
        {
            var args = new CommunicationFinishedEventArgs();
            args.OperationType = Operation.ConnectDevice;
            args.Response = scannerResponse;
            args.Ticket = Ticket;
            OnCommunicationFinished(args);
        }

        /// <summary>
        /// Raise <see cref="CommunicationFailure"/> event
        /// </summary>
        protected virtual void OnCommunicationFailure(CommunicationFailureEventArgs e)
        {
            // Copying the delegate first means a handler removed on another thread between the
            // check and the call cannot cause a NullReferenceException.
            var eh = CommunicationFailure;
            if (eh != null)
            {
                eh(this, e);
            }
        }

        /// <summary>
        /// Raise <see cref="CommunicationFinished"/> event
        /// </summary>
        protected virtual void OnCommunicationFinished(CommunicationFinishedEventArgs e)
        {
            var eh = CommunicationFinished;
            if (eh != null)
            {
                eh(this, e);
            }
        }
    }
}
