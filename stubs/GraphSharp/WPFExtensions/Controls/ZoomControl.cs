// Small stand-in replacement of the WPFExtensions library, written for this project.
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace WPFExtensions.Controls
{
    /// <summary>
    /// How a <see cref="ZoomControl"/> sizes its content.
    /// </summary>
    public enum ZoomControlModes
    {
        /// <summary>The content fits into the control.</summary>
        Fill,

        /// <summary>The content is shown at its own size.</summary>
        Original,

        /// <summary>The user zooms with the wheel and pans by dragging.</summary>
        Custom
    }

    /// <summary>
    /// Shows its content scaled and moved: fitted in (<see cref="ZoomControlModes.Fill"/>), at its own
    /// size (<see cref="ZoomControlModes.Original"/>), or as the user zooms with the mouse wheel and
    /// pans with the left button (<see cref="ZoomControlModes.Custom"/>).
    /// </summary>
    public class ZoomControl : ContentControl
    {
        public static readonly DependencyProperty ModeProperty = DependencyProperty.Register(
            "Mode", typeof(ZoomControlModes), typeof(ZoomControl),
            new FrameworkPropertyMetadata(ZoomControlModes.Custom, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault | FrameworkPropertyMetadataOptions.AffectsArrange));

        public static readonly DependencyProperty ZoomProperty = DependencyProperty.Register(
            "Zoom", typeof(double), typeof(ZoomControl),
            new FrameworkPropertyMetadata(1.0, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnZoomChanged, CoerceZoom));

        private const double MinZoom = 0.01;
        private const double MaxZoom = 100.0;

        private readonly ScaleTransform scale = new ScaleTransform();
        private readonly TranslateTransform translate = new TranslateTransform();
        private Point? panStart;
        private Vector panStartOffset;

        public ZoomControl()
        {
            ClipToBounds = true;
            Background = Brushes.Transparent;
        }

        public ZoomControlModes Mode
        {
            get { return (ZoomControlModes)GetValue(ModeProperty); }
            set { SetValue(ModeProperty, value); }
        }

        public double Zoom
        {
            get { return (double)GetValue(ZoomProperty); }
            set { SetValue(ZoomProperty, value); }
        }

        protected override void OnContentChanged(object oldContent, object newContent)
        {
            base.OnContentChanged(oldContent, newContent);
            if (oldContent is UIElement oldElement)
            {
                oldElement.RenderTransform = Transform.Identity;
            }
            if (newContent is UIElement newElement)
            {
                newElement.RenderTransformOrigin = new Point(0, 0);
                newElement.RenderTransform = new TransformGroup { Children = { scale, translate } };
            }
        }

        /// <summary>
        /// The content may be as large as it likes; the control takes what it is given.
        /// </summary>
        protected override Size MeasureOverride(Size constraint)
        {
            var desired = base.MeasureOverride(new Size(double.PositiveInfinity, double.PositiveInfinity));
            return new Size(
                double.IsInfinity(constraint.Width) ? desired.Width : constraint.Width,
                double.IsInfinity(constraint.Height) ? desired.Height : constraint.Height);
        }

        protected override Size ArrangeOverride(Size arrangeBounds)
        {
            var content = ContentSize();
            base.ArrangeOverride(new Size(Math.Max(content.Width, arrangeBounds.Width), Math.Max(content.Height, arrangeBounds.Height)));
            ApplyMode(arrangeBounds, content);
            return arrangeBounds;
        }

        protected override void OnMouseWheel(MouseWheelEventArgs e)
        {
            base.OnMouseWheel(e);
            var mouse = e.GetPosition(this);
            // The point under the mouse stays put while the zoom changes.
            var contentPoint = new Point((mouse.X - translate.X) / Zoom, (mouse.Y - translate.Y) / Zoom);
            Mode = ZoomControlModes.Custom;
            Zoom *= Math.Pow(1.2, e.Delta / 120.0);
            translate.X = mouse.X - contentPoint.X * Zoom;
            translate.Y = mouse.Y - contentPoint.Y * Zoom;
            e.Handled = true;
        }

        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonDown(e);
            if (e.Handled)
            {
                return;
            }
            panStart = e.GetPosition(this);
            panStartOffset = new Vector(translate.X, translate.Y);
            CaptureMouse();
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            if (panStart.HasValue && e.LeftButton == MouseButtonState.Pressed)
            {
                var moved = e.GetPosition(this) - panStart.Value;
                Mode = ZoomControlModes.Custom;
                translate.X = panStartOffset.X + moved.X;
                translate.Y = panStartOffset.Y + moved.Y;
            }
        }

        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonUp(e);
            if (panStart.HasValue)
            {
                panStart = null;
                ReleaseMouseCapture();
            }
        }

        private Size ContentSize()
        {
            return Content is UIElement element ? element.DesiredSize : new Size();
        }

        /// <summary>
        /// Fill scales the content to fit and centres it; Original shows it unscaled, centred when it
        /// is smaller than the control; Custom leaves zoom and offset as the user set them.
        /// </summary>
        private void ApplyMode(Size bounds, Size content)
        {
            if (Mode == ZoomControlModes.Custom || content.Width <= 0 || content.Height <= 0)
            {
                return;
            }
            var zoom = Mode == ZoomControlModes.Fill
                ? Math.Min(bounds.Width / content.Width, bounds.Height / content.Height)
                : 1.0;
            if (double.IsInfinity(zoom) || double.IsNaN(zoom) || zoom <= 0)
            {
                return;
            }
            Zoom = zoom;
            translate.X = Math.Max(0, (bounds.Width - content.Width * Zoom) / 2);
            translate.Y = Math.Max(0, (bounds.Height - content.Height * Zoom) / 2);
        }

        private static void OnZoomChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var control = (ZoomControl)d;
            control.scale.ScaleX = (double)e.NewValue;
            control.scale.ScaleY = (double)e.NewValue;
        }

        private static object CoerceZoom(DependencyObject d, object value)
        {
            return Math.Max(MinZoom, Math.Min(MaxZoom, (double)value));
        }
    }
}
