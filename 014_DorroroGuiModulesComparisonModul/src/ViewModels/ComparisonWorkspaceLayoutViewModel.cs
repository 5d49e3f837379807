using System;
using System.Windows;
using Velteza.Common.ViewModels;

namespace Dorroro.Gui.Modules.ComparisonModule.ViewModels
{
    /// <summary>
    /// ViewModel for layouting the comparison workspace. That is
    /// activating or deactivating the splitter (with the <see cref="IsLeftSplitterEnabled"/> and <see cref="IsRightSplitterEnabled"/>)
    /// and maximize one side are updated.
    /// </summary>
    public class ComparisonWorkspaceLayoutViewModel : ViewModelBase
    {
        #region Fields

        /// <summary>
        /// Splitter flags only raise change notification; the view decides what enabling a splitter
        /// means.
        /// </summary>
        private bool isRightSplitterEnabled;
        private bool isLeftSplitterEnabled;
        private GridLength modelSnapshotListWidth;
        private GridLength contentWidth;
        private GridLength deviceListsWidth;

        /// <summary>
        /// Set from the view's actual grid size and read by the width clamps below, so it must be
        /// current before a pixel width is assigned.
        /// </summary>
        private double mainGridWidth;
        private double mainGridHeight;
        #endregion

        #region Public

        /// <summary>
        /// Gets or sets whether the right splitter should be visible...
        /// </summary>
        public bool IsRightSplitterEnabled
        {
            get { return this.isRightSplitterEnabled; }
            set
            {
                this.isRightSplitterEnabled = value;
                this.OnPropertyChanged("IsRightSplitterEnabled");
            }
        }

        /// <summary>
        /// Gets or sets whether the left splitter should be visible...
        /// </summary>
        public bool IsLeftSplitterEnabled
        {
            get { return this.isLeftSplitterEnabled; }
            set
            {
                this.isLeftSplitterEnabled = value;
                this.OnPropertyChanged("IsLeftSplitterEnabled");
            }
        }

        /// <summary>
        /// Gets or sets grid width.
        /// </summary>
        public double MainGridWidth
        {
            get { return this.mainGridWidth; }
            set
            {
                this.mainGridWidth = value;
                this.OnPropertyChanged("MainGridWidth");
            }
        }

        /// <summary>
        /// Gets or sets grid height.
        /// </summary>
        public double MainGridHeight
        {
            get { return this.mainGridHeight; }
            set
            {
                this.mainGridHeight = value;
                this.OnPropertyChanged("MainGridHeight");
            }
        }

        
        /// <summary>
        /// Width of the Model and Snapshot lists...
        /// </summary>
        public GridLength ModelSnapshotListWidth
        {
            get { return this.modelSnapshotListWidth; }
            set
            {
                if (value.GridUnitType == GridUnitType.Pixel)
                {
                    // A pixel width is clamped so that this list plus the device lists plus a 20
                    // pixel margin never exceed the main grid width, and never below zero.
                    // Example: grid 1000, device lists 300, request 800 gives 680.
                    double maxWidth = this.MainGridWidth - this.DeviceListsWidth.Value - 20;
                    this.modelSnapshotListWidth = new GridLength(Math.Max(0, Math.Min(value.Value, maxWidth)), GridUnitType.Pixel);
                }
                else
                {
                    // Star and auto widths are kept as given, since they carry no pixel count to
                    // clamp against.
                    this.modelSnapshotListWidth = value;
                }

                this.OnPropertyChanged("ModelSnapshotListWidth");
            }
        }

        /// <summary>
        /// Width of the Content in the middle.
        /// </summary>
        public GridLength ContentWidth
        {
            get { return this.contentWidth; }
            set
            {
                this.contentWidth = value;
                this.OnPropertyChanged("ContentWidth");
            }
        }

        /// <summary>
        /// Width of the device lists...
        /// </summary>
        public GridLength DeviceListsWidth
        {
            get { return this.deviceListsWidth; }
            set
            {
                if (value.GridUnitType == GridUnitType.Pixel)
                {
                    // Mirrors the clamp on ModelSnapshotListWidth, so the two side columns cannot
                    // together push the middle content below the 20 pixel margin. Example: grid
                    // 900, snapshot list 400, request 600 gives 480.
                    double maxWidth = this.MainGridWidth - this.ModelSnapshotListWidth.Value - 20;
                    // If the other column already fills the grid, maxWidth goes negative and
                    // Math.Max pins this width to zero.
                    this.deviceListsWidth = new GridLength(Math.Max(0, Math.Min(value.Value, maxWidth)), GridUnitType.Pixel);
                }
                else
                {
                    this.deviceListsWidth = value;
                }

                this.OnPropertyChanged("DeviceListsWidth");
            }
        }
        #endregion

    }
}
