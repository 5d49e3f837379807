/*
 * Holds the bindable sizes for the topology workspace grid: the overall grid size, the row and
 * column lengths for the content and the device list, and whether the right and bottom splitters
 * are enabled. Every setter stores the value and raises a change notification without an equality
 * check, so setting the same value still notifies. The device list width and height setters clamp
 * pixel lengths to between zero and ten less than the current grid size. MainGridWidth and
 * MainGridHeight therefore need to be set before the device list sizes they limit. Star and Auto
 * lengths pass through unchanged.
 */
using System;
using Velteza.Common.ViewModels;
using Velteza.UI.Common.Commands;
using System.Windows;

namespace Dorroro.Gui.Modules.TopologyModule.ViewModels;
public class TopologyWorkspaceLayoutViewModel : ViewModelBase
{
    #region Fields
    
    private bool isRightSplitterEnabled;
    #endregion

    #region Properties

    #region Left
    private GridLength contentWidth;
    private GridLength deviceListWidth;
    private GridLength deviceListHeight;
    private GridLength contentHeight;
    private bool isBottomSplitterEnabled;
    /// <summary>
    /// Last known grid width in pixels; its only use here is as the clamp bound for
    /// DeviceListWidth.
    /// </summary>
    private double mainGridWidth;
    private double mainGridHeight;

    public bool IsRightSplitterEnabled
    {
        get { return isRightSplitterEnabled; }
        set
        {
            isRightSplitterEnabled = value;
            OnPropertyChanged(nameof(IsRightSplitterEnabled));
        }
    }
    public bool IsBottomSplitterEnabled
    {
        get { return isBottomSplitterEnabled; }
        set
        {
            isBottomSplitterEnabled = value;
            OnPropertyChanged(nameof(IsBottomSplitterEnabled));
        }
    }


    public double MainGridWidth
    {
        get { return this.mainGridWidth; }
        set
        {
            this.mainGridWidth = value;
            OnPropertyChanged(nameof(MainGridWidth));
        }
    }

    public double MainGridHeight
    {
        get { return this.mainGridHeight; }
        set
        {
            this.mainGridHeight = value;
            OnPropertyChanged(nameof(MainGridHeight));
        }
    }

    public GridLength ContentWidth
    {
        get { return contentWidth; }
        set
        {
            contentWidth = value;
            OnPropertyChanged(nameof(ContentWidth));
        }
    }

    public GridLength DeviceListWidth
    {
        get { return deviceListWidth; }
        set
        {
            // Make sure the splitter will always stays visible
            if (value.GridUnitType == GridUnitType.Pixel)
            {
                // Example: with MainGridWidth 800, a request of 900 px is stored as 790 px and -5
                // px as 0. If MainGridWidth is still 0, the limit is -10, and every pixel width
                // clamps to 0.
                var maxWidth = this.MainGridWidth - 10d;
                deviceListWidth = new GridLength(Math.Max(0, Math.Min(value.Value, maxWidth)), GridUnitType.Pixel);
            }
            else
            {
                // Star and Auto lengths are stored as given, since the grid decides their pixel
                // size and they cannot be compared with MainGridWidth here.
                deviceListWidth = value;
            }

            OnPropertyChanged(nameof(DeviceListWidth));
        }
    }

    public GridLength ContentHeight
    {
        get { return contentHeight; }
        set
        {
            contentHeight = value;
            OnPropertyChanged(nameof(ContentHeight));
        }
    }

    public GridLength DeviceListHeight
    {
        get { return deviceListHeight; }
        set
        {
            // Make sure the splitter will always stays visible
            if (value.GridUnitType == GridUnitType.Pixel)
            {
                // Same clamp as the width: with MainGridHeight 600, a request of 650 px is stored
                // as 590 px.
                var maxHeight = this.MainGridHeight - 10d;
                deviceListHeight = new GridLength(Math.Max(0, Math.Min(value.Value, maxHeight)), GridUnitType.Pixel);
            }
            else
            {
                deviceListHeight = value;
            }

            OnPropertyChanged(nameof(DeviceListHeight));
        }
    }

    #endregion

    #endregion

}
