// Small stand-in replacement of the GraphSharp library, written for this project.
namespace GraphSharp.Controls
{
    /// <summary>
    /// Any graph layout control, whatever its vertex, edge and graph types; controls inside a layout
    /// hold their layout by this type.
    /// </summary>
    public interface IGraphLayout
    {
    }
}
