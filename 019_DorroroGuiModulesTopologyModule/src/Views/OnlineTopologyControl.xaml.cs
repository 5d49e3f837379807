/*
 * Hosts the online topology graph and binds it to the injected view model. A left-button press on
 * the resize rectangle starts a drag. During the drag, the pointer offset is added to the starting
 * size of column 1 and row 1 of mapGrid. Releasing the button ends the drag. Clicks on graph
 * vertices set the view model's highlighted vertex, and a binding update of the layout's Graph
 * marks the topology as available.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Shapes;
using Dorroro.Gui.Modules.TopologyModule.ViewModels;

namespace Dorroro.Gui.Modules.TopologyModule.Views
{
	/// <summary>
	/// Interaction logic for OnlineTopologyControl.xaml
	/// </summary>
	public partial class OnlineTopologyControl : UserControl
	{
		private OnlineTopologyControlViewModel viewModel;
		private double xStart;
		private double yStart;
		private double startWidth;
		private double startHeight;

		public OnlineTopologyControl(OnlineTopologyControlViewModel onlineTopologyControlViewModel)
		{
			DataContext = onlineTopologyControlViewModel;
			viewModel = onlineTopologyControlViewModel;
			InitializeComponent();
			// Only the press handler stays attached; the move and release handlers are attached
			// for each drag and removed when it ends.
			Rectangle.PreviewMouseLeftButtonDown += RectangleOnMouseLeftButtonDown;
			// Each flip of the view model's layout trigger lays the graph out again.
			onlineTopologyControlViewModel.PropertyChanged += (sender, e) =>
			{
				if (e.PropertyName == nameof(OnlineTopologyControlViewModel.UpdateLayoutTrigger))
					graphLayout.InvalidateMeasure();
			};
		}


		private void RectangleOnMouseLeftButtonUp(object sender, MouseButtonEventArgs mouseButtonEventArgs)
		{
			// Detaching here stops later mouse moves from resizing the map once the button is up.
			PreviewMouseMove -= RectangleOnMouseMove;
			PreviewMouseLeftButtonUp -= RectangleOnMouseLeftButtonUp;
			ReleaseMouseCapture();
		}

		private void RectangleOnMouseMove(object sender, MouseEventArgs mouseEventArgs)
		{
			Mouse.SetCursor(Cursors.SizeNWSE);
			Point position = Mouse.GetPosition(Application.Current.MainWindow);
			Point p = this.PointToScreen(position);
			// The start and current points go through the same conversion, so only their
			// difference counts: a start width of 200 plus a 30-pixel move right gives 230. Width
			// is clamped to 20–550 and height to 20–400.
			GridLength width = new GridLength(this.startWidth + (p.X - this.xStart), GridUnitType.Pixel);
			if (width.Value < 20)
				width = new GridLength(20, GridUnitType.Pixel);
			else if (width.Value > 550)
				width = new GridLength(550, GridUnitType.Pixel);
			GridLength height = new GridLength(this.startHeight + (p.Y - this.yStart), GridUnitType.Pixel);
			if (height.Value < 20)
				height = new GridLength(20, GridUnitType.Pixel);
			else if (height.Value > 400)
				height = new GridLength(400, GridUnitType.Pixel);
			mapGrid.ColumnDefinitions[1].Width = width;
			mapGrid.RowDefinitions[1].Height = height;
		}

		private void RectangleOnMouseLeftButtonDown(object sender, MouseButtonEventArgs mouseButtonEventArgs)
		{
			Point position = Mouse.GetPosition(Application.Current.MainWindow);
			Point p = this.PointToScreen(position);
			this.xStart = p.X;
			this.yStart = p.Y;
			// The actual rendered sizes are the base, so the drag starts from what is on screen
			// whatever the definitions say.
			this.startWidth = mapGrid.ColumnDefinitions[1].ActualWidth;
			this.startHeight = mapGrid.RowDefinitions[1].ActualHeight;
			// Capture keeps move and release events coming here even when the pointer leaves the
			// control.
			Mouse.Capture(this);
			PreviewMouseMove += RectangleOnMouseMove;
			this.PreviewMouseLeftButtonUp += this.RectangleOnMouseLeftButtonUp;
			Mouse.SetCursor(Cursors.SizeNWSE);
			// Marking the press handled keeps it from reaching the elements beneath the rectangle.
			mouseButtonEventArgs.Handled = true;
		}

		private void OnlineTopologyControl_Loaded(object sender, RoutedEventArgs e)
		{
			// Hands the TopologyImage element to the view model as its printable area; skipped if
			// the DataContext is not that view model.
			if (DataContext is OnlineTopologyControlViewModel onlineTopologyControlViewModel)
				onlineTopologyControlViewModel.PrintableArea = TopologyImage;
		}

		private void GraphOnPreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
		{
			// A click on a device selects it (and its details beside the topology); a double-click
			// runs the view model's device double-click command on it.
			var vertexControl = Dorroro.TopologyControl.CustomGraph.DorroroGraphLayout.VertexControlAt(e.OriginalSource);
			if (vertexControl?.Vertex is Dorroro.TopologyControl.CustomGraph.DorroroVertex vertex)
			{
				this.viewModel.HighlightedVertexControl = vertexControl;
				this.viewModel.HighlightedVertex = vertex;
				// The command runs only on a double-click, only if it exists, and only if
				// CanExecute allows it.
				if (e.ClickCount == 2 && this.viewModel.DeviceDoubleClickCommand?.CanExecute(null) == true)
					this.viewModel.DeviceDoubleClickCommand.Execute(null);
			}
		}

		private void GraphOnTargetUpdated(object sender, DataTransferEventArgs e)
		{
			// IsTopologyAvailable is only set to true here, never back to false.
			if (sender is Dorroro.TopologyControl.CustomGraph.DorroroGraphLayout graphLayout)
			{
				// Dirty workaround to wait until the topology is finally laid out
				if (e.Property.Name == "Graph" && graphLayout.GetValue(e.Property) != null && e.TargetObject.Equals(graphLayout))
				{
					this.viewModel.IsTopologyAvailable = true;
				}
			}
		}
	}
}
