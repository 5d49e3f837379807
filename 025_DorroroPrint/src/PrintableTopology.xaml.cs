using System;
using System.Windows.Threading;

namespace Dorroro.Print
{
    /// <summary>
    /// The snapshot topology as the print manager renders it off screen. Once its layout has stayed
    /// unchanged for a short time, it raises <see cref="PrintableWpf.DelayedRender"/> with itself as
    /// the sender.
    /// </summary>
    public partial class PrintableTopology
    {
        private static readonly TimeSpan LayoutSettleTime = TimeSpan.FromMilliseconds(300);

        private readonly DispatcherTimer renderTimer;

        public PrintableTopology()
        {
            InitializeComponent();

            renderTimer = new DispatcherTimer { Interval = LayoutSettleTime };
            renderTimer.Tick += RenderTimer_Tick;
            // Every layout pass restarts the wait, so the render is reported after the last one.
            LayoutUpdated += (sender, e) =>
            {
                renderTimer.Stop();
                renderTimer.Start();
            };
        }

        private void RenderTimer_Tick(object sender, EventArgs e)
        {
            renderTimer.Stop();
            OnDelayedRender(this);
        }
    }
}
