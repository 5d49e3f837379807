// Small stand-in replacement of the GraphSharp library, written for this project.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace GraphSharp.Controls
{
    /// <summary>
    /// Draws one edge of a graph layout as a line between the centres of its two vertex controls.
    /// The layout tells it where the ends are each time it arranges the vertices.
    /// </summary>
    public class EdgeControl : Control
    {
        public static readonly DependencyProperty SourceProperty = DependencyProperty.Register(
            "Source", typeof(VertexControl), typeof(EdgeControl), new UIPropertyMetadata(null));

        public static readonly DependencyProperty TargetProperty = DependencyProperty.Register(
            "Target", typeof(VertexControl), typeof(EdgeControl), new UIPropertyMetadata(null));

        public static readonly DependencyProperty EdgeProperty = DependencyProperty.Register(
            "Edge", typeof(object), typeof(EdgeControl), new UIPropertyMetadata(null));

        private Point sourcePoint;
        private Point targetPoint;

        static EdgeControl()
        {
            ForegroundProperty.OverrideMetadata(typeof(EdgeControl),
                new FrameworkPropertyMetadata(Brushes.Black, FrameworkPropertyMetadataOptions.AffectsRender));
        }

        public VertexControl Source
        {
            get { return (VertexControl)GetValue(SourceProperty); }
            set { SetValue(SourceProperty, value); }
        }

        public VertexControl Target
        {
            get { return (VertexControl)GetValue(TargetProperty); }
            set { SetValue(TargetProperty, value); }
        }

        public object Edge
        {
            get { return GetValue(EdgeProperty); }
            set { SetValue(EdgeProperty, value); }
        }

        /// <summary>
        /// Moves the ends of the line (in the layout's coordinates) and redraws it.
        /// </summary>
        internal void SetEnds(Point source, Point target)
        {
            sourcePoint = source;
            targetPoint = target;
            InvalidateVisual();
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            base.OnRender(drawingContext);
            var thickness = BorderThickness.Left > 0 ? BorderThickness.Left : 1.0;
            drawingContext.DrawLine(new Pen(Foreground, thickness), sourcePoint, targetPoint);
        }
    }
}
