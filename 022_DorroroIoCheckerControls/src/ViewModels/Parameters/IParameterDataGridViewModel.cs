using System.Windows.Controls;

namespace Dorroro.IoCheckerControls.ViewModels.Parameters
{
    /// <summary>
    /// One table of the parameter view: the parameters of a module (ParameterDataGridViewModel) or
    /// of its channels (ParameterChannelDataGridViewModel).
    /// </summary>
    public interface IParameterDataGridViewModel
    {
        string Name { get; set; }

        int TotalParameters { get; }

        bool IsExpanded { get; set; }

        void Clear();

        void ClearSelection(DataGridCellInfo? dataGridCellInfo);
    }
}
