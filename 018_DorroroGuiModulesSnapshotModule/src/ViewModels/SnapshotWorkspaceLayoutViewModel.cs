/*
 * Holds the bindable sizes of the snapshot workspace grid: splitter flags, column widths, row
 * heights and the overall grid size. Pixel widths for the file list and the device list are
 * clamped so that, together with the other column, they leave a 20-pixel margin of MainGridWidth.
 * A pixel device-list height is clamped to 10 pixels below MainGridHeight. Star and Auto lengths
 * are stored unchanged. MainGridWidth and MainGridHeight should be set before pixel sizes, because
 * a zero grid size clamps every pixel value to 0.
 */
using Velteza.Common.ViewModels;
using System;
using System.Windows;

namespace Dorroro.Gui.Modules.SnapshotModule.ViewModels
{
    public class SnapshotWorkspaceLayoutViewModel : ViewModelBase
    {
        #region Fields
        private bool isRightSplitterEnabled;
        private bool isLeftSplitterEnabled;
        private GridLength fileListWidth;
        private GridLength contentWidth;
        private GridLength deviceListWidth;
        private bool isBottomSplitterEnabled;
        private GridLength contentHeight;
        private GridLength deviceListHeight;
        /// <summary>
        /// This is the total width that the two side-column limits are computed from. Changing it
        /// does not clamp the widths already stored.
        /// </summary>
        private double mainGridWidth;
        private double mainGridHeight;
        #endregion

        #region public properties
        public bool IsRightSplitterEnabled
        {
            get { return this.isRightSplitterEnabled; }
            set
            {
                this.isRightSplitterEnabled = value;
                OnPropertyChanged("IsRightSplitterEnabled");
            }
        }

        public bool IsBottomSplitterEnabled
        {
            get { return this.isBottomSplitterEnabled; }
            set
            {
                this.isBottomSplitterEnabled = value;
                OnPropertyChanged("IsBottomSplitterEnabled");
            }
        }

        public bool IsLeftSplitterEnabled
        {
            get { return this.isLeftSplitterEnabled; }
            set
            {
                this.isLeftSplitterEnabled = value;
                OnPropertyChanged("IsLeftSplitterEnabled");
            }
        }

        public double MainGridWidth
        {
            get { return this.mainGridWidth; }
            set
            {
                this.mainGridWidth = value;
                OnPropertyChanged("MainGridWidth");
            }
        }

        public double MainGridHeight
        {
            get { return this.mainGridHeight; }
            set
            {
                this.mainGridHeight = value;
                OnPropertyChanged("MainGridHeight");
            }
        }

        public GridLength FileListWidth
        {
            get { return this.fileListWidth; }
            set
            {
                if (value.GridUnitType == GridUnitType.Pixel)
                {
                    // For example, with MainGridWidth 800 and DeviceListWidth 300, the maximum is
                    // 480. A request of 600 is stored as 480, and a negative request is stored as
                    // 0. DeviceListWidth.Value is used whatever its unit is, so a star length adds
                    // its star factor here.
                    double maxWidth = this.MainGridWidth - this.DeviceListWidth.Value - 20;

                    this.fileListWidth = new GridLength(Math.Max(0, Math.Min(value.Value, maxWidth)), GridUnitType.Pixel);
                }
                else
                {
                    this.fileListWidth = value;
                }

                OnPropertyChanged("FileListWidth");
            }
        }

        public GridLength ContentWidth
        {
            get { return this.contentWidth; }
            set
            {
                this.contentWidth = value;
                OnPropertyChanged("ContentWidth");
            }
        }

        public GridLength DeviceListWidth
        {
            get { return this.deviceListWidth; }
            set
            {
                if (value.GridUnitType == GridUnitType.Pixel)
                {
                    // This mirrors FileListWidth. With MainGridWidth 800 and FileListWidth 200,
                    // the maximum is 580.
                    double maxWidth = this.MainGridWidth - this.FileListWidth.Value - 20;

                    this.deviceListWidth = new GridLength(Math.Max(0, Math.Min(value.Value, maxWidth)), GridUnitType.Pixel);
                }
                else
                {
                    this.deviceListWidth = value;
                }

                OnPropertyChanged("DeviceListWidth");
            }
        }

        #region Horizontal positioning
        public GridLength ContentHeight
        {
            get { return this.contentHeight; }
            set
            {
                this.contentHeight = value;
                OnPropertyChanged("ContentHeight");
            }
        }

        public GridLength DeviceListHeight
        {
            get { return this.deviceListHeight; }
            set
            {
                if (value.GridUnitType == GridUnitType.Pixel)
                {
                    // For example, with MainGridHeight 500, any pixel height above 490 is stored
                    // as 490.
                    double maxHeight = this.MainGridHeight - 10;

                    this.deviceListHeight = new GridLength(Math.Max(0, Math.Min(value.Value, maxHeight)), GridUnitType.Pixel);
                }
                else
                {
                    this.deviceListHeight = value;
                }

                OnPropertyChanged("DeviceListHeight");
            }
        }
        #endregion
        #endregion
    }
}
