// Small stand-in replacement of the GraphSharp library, written for this project.
using System.Windows;
using System.Windows.Controls;

namespace GraphSharp.Controls
{
    /// <summary>
    /// Shows one vertex of a graph layout; the vertex is also the content, so data templates of the
    /// vertex type draw it.
    /// </summary>
    public class VertexControl : ContentControl
    {
        public static readonly DependencyProperty VertexProperty = DependencyProperty.Register(
            "Vertex", typeof(object), typeof(VertexControl), new UIPropertyMetadata(null));

        public object Vertex
        {
            get { return GetValue(VertexProperty); }
            set { SetValue(VertexProperty, value); }
        }
    }
}
