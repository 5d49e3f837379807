using System;
using PcapDotNet.Packets;
using Dorroro.Scanner.Infrastructure;
using Velteza.Scanner.Domain;

namespace Dorroro.Scanner.DataStructures
{
    /// <summary>
    /// An on-demand DCP identify of one device; TimerElapsed is raised when no reply came within
    /// the identify time limit.
    /// </summary>
    public class DcpIdentRequestTableEntry : DataTableEntry, IDisposable
    {
        private readonly ScannerTimer timer;

        public DcpIdentRequestTableEntry(Packet request, DcpIdentCallback callback, Action<Exception> logException)
        {
            Request = request;
            Callback = callback;
            timer = new ScannerTimer(ScannerSettings.DcpIdentTimeLimit, () => TimerElapsed?.Invoke(this, EventArgs.Empty), logException);
            timer.Start();
        }

        public event EventHandler TimerElapsed;

        public Packet Request { get; private set; }

        public DcpIdentCallback Callback { get; private set; }

        public void StopTimer()
        {
            timer.Stop();
        }

        public void Dispose()
        {
            timer.Dispose();
        }
    }
}
