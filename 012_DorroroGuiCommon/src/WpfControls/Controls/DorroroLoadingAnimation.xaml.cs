/*
 * Cycles five colour brushes through five bindable background properties to make a stepping
 * loading animation. The constructor fills a fixed five-brush palette and creates a timer. When
 * the control becomes visible, the tick handler is subscribed and the timer started; when it
 * becomes hidden or is unloaded, the timer stops and the handler is removed. Each tick gives every
 * property the palette entry offset by the shared phase counter, then advances the phase, so the
 * colours rotate one slot per tick.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;

namespace Dorroro.Gui.Common.WpfControls.Controls
{
    [System.Obsolete("Use the one in Velteza.UI.Common.Controls")]
    public partial class DorroroLoadingAnimation : UserControl
    {
        /// <summary>
        /// Each property defaults to a white brush until the loaded handler or a tick assigns a
        /// palette entry; CircleBackground is never assigned here, so only its default or an
        /// outside setter decides it.
        /// </summary>
        public static readonly DependencyProperty CircleBackgroundProperty = DependencyProperty.Register("CircleBackground",
            typeof(SolidColorBrush), typeof(DorroroLoadingAnimation),
            new FrameworkPropertyMetadata(new SolidColorBrush(Color.FromRgb(255, 255, 255))));
        public static readonly DependencyProperty FirstBackgroundProperty = DependencyProperty.Register("FirstBackground",
            typeof(SolidColorBrush), typeof(DorroroLoadingAnimation),
            new FrameworkPropertyMetadata(new SolidColorBrush(Color.FromRgb(255, 255, 255))));
        public static readonly DependencyProperty SecondBackgroundProperty = DependencyProperty.Register("SecondBackground",
           typeof(SolidColorBrush), typeof(DorroroLoadingAnimation),
            new FrameworkPropertyMetadata(new SolidColorBrush(Color.FromRgb(255, 255, 255))));
        public static readonly DependencyProperty ThirdBackgroundProperty = DependencyProperty.Register("ThirdBackground",
           typeof(SolidColorBrush), typeof(DorroroLoadingAnimation),
           new FrameworkPropertyMetadata(new SolidColorBrush(Color.FromRgb(255, 255, 255))));
        public static readonly DependencyProperty FourthBackgroundProperty = DependencyProperty.Register("FourthBackground",
           typeof(SolidColorBrush), typeof(DorroroLoadingAnimation),
           new FrameworkPropertyMetadata(new SolidColorBrush(Color.FromRgb(255, 255, 255))));
        public static readonly DependencyProperty FifthBackgroundProperty = DependencyProperty.Register("FifthBackground",
           typeof(SolidColorBrush), typeof(DorroroLoadingAnimation),
           new FrameworkPropertyMetadata(new SolidColorBrush(Color.FromRgb(255, 255, 255))));


        private readonly DispatcherTimer animationTimer;
        /// <summary>
        /// Holds exactly five entries, and the modulo 5 in the tick and lookup code assumes this
        /// count, so changing the palette size needs both changed together.
        /// </summary>
        private List<SolidColorBrush> brushes;
        /// <summary>
        /// Rotation offset in the range 0 to 4. It is kept across stop and start, so the animation
        /// resumes from where it paused rather than restarting.
        /// </summary>
        private int phase;


        public DorroroLoadingAnimation()
        {
            InitializeComponent();

            brushes = new List<SolidColorBrush>();
            brushes.Add(new SolidColorBrush(Color.FromRgb(229, 241, 246)));
            brushes.Add(new SolidColorBrush(Color.FromRgb(64, 165, 192)));
            brushes.Add(new SolidColorBrush(Color.FromRgb(104, 177, 202)));
            brushes.Add(new SolidColorBrush(Color.FromRgb(151, 199, 217)));
            brushes.Add(new SolidColorBrush(Color.FromRgb(196, 222, 233)));

            // ContextIdle priority means ticks run only after higher-priority dispatcher work, so
            // the animation can lag or skip while the UI thread is busy.
            animationTimer = new DispatcherTimer(DispatcherPriority.ContextIdle, this.Dispatcher);
            animationTimer.Interval = new System.TimeSpan(0, 0, 0, 0, 140); // 140ms

        }

        public SolidColorBrush CircleBackground
        {
            get { return (SolidColorBrush) GetValue(CircleBackgroundProperty); }
            set { SetValue(CircleBackgroundProperty, value); }
        }

        public SolidColorBrush FirstBackground
        {
            get { return (SolidColorBrush)GetValue(FirstBackgroundProperty); }
            set { SetValue(FirstBackgroundProperty, value); }
        }
        public SolidColorBrush SecondBackground
        {
            get { return (SolidColorBrush)GetValue(SecondBackgroundProperty); }
            set { SetValue(SecondBackgroundProperty, value); }
        }
        public SolidColorBrush ThirdBackground
        {
            get { return (SolidColorBrush)GetValue(ThirdBackgroundProperty); }
            set { SetValue(ThirdBackgroundProperty, value); }
        }
        public SolidColorBrush FourthBackground
        {
            get { return (SolidColorBrush)GetValue(FourthBackgroundProperty); }
            set { SetValue(FourthBackgroundProperty, value); }
        }
        public SolidColorBrush FifthBackground
        {
            get { return (SolidColorBrush)GetValue(FifthBackgroundProperty); }
            set { SetValue(FifthBackgroundProperty, value); }
        }
        private void Start()
        {
            // Each call adds one subscription and Stop removes one, so the handler is attached
            // only while the timer runs.
            animationTimer.Tick += HandleAnimationTick;
            animationTimer.Start();
        }

        private void Stop()
        {
            animationTimer.Stop();
            animationTimer.Tick -= HandleAnimationTick;
        }

        private void HandleAnimationTick(object sender, System.EventArgs e)
        {
            FirstBackground = GetBrush(0);
            SecondBackground = GetBrush(1);
            ThirdBackground = GetBrush(2);
            FourthBackground = GetBrush(3);
            FifthBackground = GetBrush(4);
            // The phase advances after the assignments, so the first tick at phase 0 repeats the
            // order set on load, and the visible shift begins at the second tick.
            phase = (phase + 1) % 5;
        }

        private SolidColorBrush GetBrush(int backgroundIndex)
        {
            // For example, phase 3 and index 4 give (3 + 4) % 5 = 2, so the fifth background takes
            // brushes[2]. The same index moves to the next palette slot each tick, wrapping from 4
            // to 0.
            int a = (phase + backgroundIndex) %5;
            return brushes[a];
        }

        private void HandleLoaded(object sender, RoutedEventArgs e)
        {
            // Sets the phase-0 order directly so the circles show colours before any tick; phase
            // itself is not reset here.
            FirstBackground = brushes[0];
            SecondBackground = brushes[1];
            ThirdBackground = brushes[2];
            FourthBackground = brushes[3];
            FifthBackground = brushes[4];
        }

        private void HandleUnloaded(object sender, RoutedEventArgs e)
        {
            Stop();
        }

        private void HandleVisibleChanged(object sender,
            DependencyPropertyChangedEventArgs e)
        {
            // NewValue carries the new visibility as a boolean. Hiding the control stops the
            // timer, so no ticks run while it is not shown.
            if ((bool)e.NewValue)
            {
                Start();
            }
            else
            {
                Stop();
            }
        }

    }
}
