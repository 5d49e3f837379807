/*
 * Holds the sizes and splitter states that the configuration workspace layout binds to, and raises
 * a change notification on every set, even when the value has not changed. The file list and
 * device list widths limit each other. In pixel mode, each one is clamped so that both lists plus
 * a 20-pixel margin fit within MainGridWidth, using the other list's current value. A width that
 * is already set is not clamped again when MainGridWidth or the other width changes later.
 */
using Velteza.Common.ViewModels;
using System;
using System.Windows;

namespace Dorroro.Gui.Modules.ConfigurationModule.ViewModels
{
    public class ConfigurationWorkspaceLayoutViewModel : ViewModelBase
    {
        private bool isRightSplitterEnabled;
        public bool IsRightSplitterEnabled
        {
            get { return isRightSplitterEnabled; }
            set
            {
                isRightSplitterEnabled = value;
                this.OnPropertyChanged("IsRightSplitterEnabled");
            }
        }

        private bool isLeftSplitterEnabled;
        public bool IsLeftSplitterEnabled
        {
            get { return isLeftSplitterEnabled; }
            set
            {
                isLeftSplitterEnabled = value;
                this.OnPropertyChanged("IsLeftSplitterEnabled");
            }
        }

        private double mainGridWidth;
        public double MainGridWidth
        {
            get { return mainGridWidth; }
            set
            {
                mainGridWidth = value;
                OnPropertyChanged("MainGridWidth");
            }
        }

        private double mainGridHeight;
        public double MainGridHeight
        {
            get { return mainGridHeight; }
            set
            {
                mainGridHeight = value;
                OnPropertyChanged("MainGridHeight");
            }
        }
        private GridLength fileListWidth;
        public GridLength FileListWidth
        {
            get { return this.fileListWidth; }
            set
            {
                // Only pixel lengths are clamped, because only they are absolute widths that can
                // be compared with MainGridWidth.
                if (value.GridUnitType == GridUnitType.Pixel)
                {
                    // With MainGridWidth 800 and DeviceListWidth 300, the limit is 480, so a
                    // request of 600 is stored as 480 and a request of -10 as 0. Math.Max runs
                    // last, so a negative limit also gives 0.
                    var maxWidth = (MainGridWidth - DeviceListWidth.Value) - 20;
                    this.fileListWidth = new GridLength(Math.Max(0, Math.Min(value.Value, maxWidth)), GridUnitType.Pixel);
                }
                else
                {

                    // Star and Auto lengths are stored as given, without any limit.
                    this.fileListWidth = value;
                }

                this.OnPropertyChanged("FileListWidth");
            }
        }
        private GridLength contentWidth;
        public GridLength ContentWidth
        {
            get { return this.contentWidth; }
            set
            {
                this.contentWidth = value;
                this.OnPropertyChanged("ContentWidth");
            }
        }
        private GridLength deviceListWidth;
        public GridLength DeviceListWidth
        {
            get { return this.deviceListWidth; }
            set
            {
                if (value.GridUnitType == GridUnitType.Pixel)
                {
                    // This is the same clamp as in FileListWidth with the two lists swapped. For
                    // example, MainGridWidth 800 and FileListWidth 480 leave at most 300 for this
                    // list.
                    var maxWidth = (MainGridWidth - FileListWidth.Value) - 20;
                    this.deviceListWidth = new GridLength(Math.Max(0, Math.Min(value.Value, maxWidth)), GridUnitType.Pixel);
                }
                else
                {

                    this.deviceListWidth = value;
                }

                this.OnPropertyChanged("DeviceListWidth");
            }
        }
    }
}
