/*
 * Carries one copied parameter value together with its group and column index.
 */
namespace Dorroro.IoCheckerControls.ViewModels.Parameters
{
    public class ParameterCopiedValue
    {
        public string ParameterGroup { get; set; }
        public object Value { get; set; }
        public int ColumnIndex { get; internal set; }
    }
}
