/*
 * Drives a grid of channel view models grouped by module, keeping its scroll position and
 * selection in step with the data manager's selected module. Expanding or collapsing a group
 * writes that group's module into the data manager, and selection changes coming from elsewhere
 * scroll to and select the matching group. The expanderClicked flag keeps the first path from
 * setting off the second. State changes and ClearProtocolEvent cancel pending grid edits, and the
 * Delete key resets the selected channel.
 */
namespace Dorroro.IoCheckerControls.Views;

using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using Prism.Events;
using Dorroro.Gui.Common.Controls;
using Dorroro.Gui.Common.Events.IOCheck;
using Dorroro.IoCheckerControls.Properties;
using ModulesInterop;

/// <summary>
/// Interaction logic for ProtocolControl.xaml
/// </summary>
public partial class ProtocolControl
{
    #region Fields (4) 

    private IIoCheckerStateManager stateManager;
    private IIoCheckDataManager dataManager;
    /// <summary>
    /// True only while an expander handler writes SelectedModule, so ChangeSelection does not
    /// scroll in answer to the user's own expand or collapse.
    /// </summary>
    private bool expanderClicked;
    private IEventAggregator eventAggregator;
    #endregion Fields 

    #region Constructors (1) 

    /// <summary>
    /// Initializes a new instance of the <see cref="ProtocolControl" /> class.
    /// </summary>
    public ProtocolControl(IIoCheckerStateManager stateManager, IIoCheckDataManager dataManager, IEventAggregator eventAggregator)
    {
        this.InitializeComponent();
        this.stateManager = stateManager;
        this.dataManager = dataManager;
        this.eventAggregator = eventAggregator;
        this.eventAggregator.GetEvent<ClearProtocolEvent>().Subscribe(this.ClearProtocol);
        // A weak subscription, so the state manager does not keep this control alive.
        WeakEventManager<INotifyPropertyChanged, System.ComponentModel.PropertyChangedEventArgs>.AddHandler((INotifyPropertyChanged)stateManager, "PropertyChanged", this.StateManager_PropertyChanged);
    }

    #endregion Constructors 

    #region Methods (9) 

    // Private Methods (9) 

    private void ClearProtocol(bool changeProtocol)
    {
        // Only false is acted on; the true published below comes back to this handler and is
        // ignored, so the publish does not loop.
        if (!changeProtocol)
        {
            // Each parameterless CancelEdit cancels one level: the first call cancels the cell
            // edit, the second the row edit.
            this.protocolDataGrid.CancelEdit();
            this.protocolDataGrid.CancelEdit();
            this.eventAggregator.GetEvent<ClearProtocolEvent>().Publish(true);
        }
    }

    private void ProtocolControl_IsEnabledChanged(object sender, DependencyPropertyChangedEventArgs e)
    {
        if (this.IsEnabled)
        {
            // Brings the grid to the current module as soon as the control becomes enabled.
            this.ChangeSelection();

            // This direct subscription exists only while the control is enabled and is removed
            // again on disable, so the data manager holds no reference to a disabled control.
            this.dataManager.PropertyChanged += this.DataManager_PropertyChanged;
        }
        else
        {
            this.dataManager.PropertyChanged -= this.DataManager_PropertyChanged;
        }
    }

    private void DataManager_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
        if (e.PropertyName == "SelectedModule")
        {
            this.ChangeSelection();
        }
    }

    private void ChangeSelection()
    {
        if (!this.expanderClicked)
        {
            // Groups is null when the grid's items are not grouped, and then nothing is selected.
            if (this.protocolDataGrid.Items.Groups != null)
            {
                foreach (object group in this.protocolDataGrid.Items.Groups)
                {
                    var cvg = group as CollectionViewGroup;
                    if (cvg != null)
                    {
                        this.ScrollAndSelectGroup(cvg);
                    }
                }
            }
        }
    }

    private void ScrollAndSelectGroup(CollectionViewGroup group)
    {
            if (group.ItemCount > 0)
            {
                // The first item of a group decides which module the group belongs to; every group
                // is checked against the selected module.
                var item = group.Items[0] as IChannelViewModel;
                if (this.dataManager.SelectedModule == item.Module)
                {
                    this.protocolDataGrid.Dispatcher.Invoke(() =>
                    {
                        this.protocolDataGrid.UpdateLayout();
                        if (group.Items.Count >= 1)
                        {
                            // Picks the second row for groups with an odd count above one and the
                            // first row otherwise: 1 item gives 0, 4 items give 0, 5 items give 1.
                            var itemAt = group.Items.Count > 1 ? group.Items.Count % 2 : 0;
                            var selectedItem = group.Items[itemAt] as IChannelViewModel;
                            this.protocolDataGrid.SelectedItem = selectedItem;
                            this.protocolDataGrid.Focus();
                        }
                        else
                        {
                            this.protocolDataGrid.SelectedItem = null;
                        }
                        
                        // Scrolls to SelectedIndex, which is -1 when the selection was cleared.
                        ScrollHelper.ScrollDataGridToItem(this.protocolDataGrid, this.protocolDataGrid.SelectedIndex);
                        this.protocolDataGrid.UpdateLayout();
                    });
                }
            }
    }

    private void DataGridProtocol_PreviewKeyDown(object sender, KeyEventArgs e)
    {
        if (e.Key == Key.Delete)
        {
            var dg = sender as DataGrid;
            // Delete pressed inside a text box editor is left to that editor; the exact type check
            // means TextBox subclasses do not count.
            if ((dg != null) && ((e.OriginalSource.GetType() != typeof(TextBox))))
            {
                var item = dg.SelectedItem as IChannelViewModel;
                if (item != null)
                {
                    item.Reset();
                }
            }
        }
    }

    private void StateManager_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
        // Reset all editing flags
        if (e.PropertyName == "State")
        {
            // Moving to any state other than IoCheckEvaluated discards a pending edit in the grid.
            if (this.stateManager.State != IOCheckState.IoCheckEvaluated)
            {
                this.protocolDataGrid.CancelEdit();
            }
        }
    }

    #region Expanders
    private void Expander_Expanded(object sender, RoutedEventArgs e)
    {
        var cmb = sender as Expander;
        if (cmb != null)
        {
            var groupItem = cmb.DataContext as CollectionViewGroup;
            if (groupItem != null && groupItem.ItemCount > 0)
            {
                var item = groupItem.Items[0] as IChannelViewModel;
                // Writes only when the module differs, so expanding the group of the selected
                // module raises no selection change.
                if (this.dataManager.SelectedModule != item.Module)
                {
                    this.expanderClicked = true;
                    this.dataManager.SelectedModule = item.Module;
                    this.expanderClicked = false;
                }
            }
        }
    }

    private void Expander_Collapsed(object sender, RoutedEventArgs e)
    {
        var cmb = sender as Expander;
        if (cmb != null)
        {
            var groupItem = cmb.DataContext as CollectionViewGroup;
            if (groupItem != null && groupItem.ItemCount > 0)
            {
                var item = groupItem.Items[0] as IChannelViewModel;
                this.expanderClicked = true;
                // Unlike expanding, collapsing always writes the module, even one already
                // selected, and then marks it collapsed.
                this.dataManager.SelectedModule = item.Module;
                this.dataManager.SelectedModule.IsCollapsed = true;
                this.expanderClicked = false;
            }
        }
    }
    #endregion
    #endregion Methods 
}
