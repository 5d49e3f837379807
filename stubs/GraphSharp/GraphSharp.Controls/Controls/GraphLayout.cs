// Small stand-in replacement of the GraphSharp library, written for this project.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using QuickGraph;

namespace GraphSharp.Controls
{
    /// <summary>
    /// Shows a graph: one <see cref="VertexControl"/> per vertex and one <see cref="EdgeControl"/> per
    /// edge. Vertices are laid out in layers: each connected part starts at its first vertex without
    /// incoming edges, and a vertex goes one layer below the neighbour it was reached from. Parts stand
    /// side by side; the layout follows changes of the graph.
    /// </summary>
    public class GraphLayout<TVertex, TEdge, TGraph> : Canvas, IGraphLayout
        where TEdge : IEdge<TVertex>
        where TGraph : BidirectionalGraph<TVertex, TEdge>
    {
        public static readonly DependencyProperty GraphProperty = DependencyProperty.Register(
            "Graph", typeof(TGraph), typeof(GraphLayout<TVertex, TEdge, TGraph>),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsMeasure, OnGraphChanged));

        /// <summary>
        /// Space between two vertices of a layer and between two layers.
        /// </summary>
        private const double Gap = 40.0;

        private readonly Dictionary<TVertex, VertexControl> vertexControls = new Dictionary<TVertex, VertexControl>();
        private readonly List<EdgeControl> edgeControls = new List<EdgeControl>();
        private readonly Dictionary<TVertex, Point> positions = new Dictionary<TVertex, Point>();

        public TGraph Graph
        {
            get { return (TGraph)GetValue(GraphProperty); }
            set { SetValue(GraphProperty, value); }
        }

        protected override Size MeasureOverride(Size constraint)
        {
            var infinite = new Size(double.PositiveInfinity, double.PositiveInfinity);
            foreach (UIElement child in InternalChildren)
            {
                child.Measure(infinite);
            }
            return PlaceVertices();
        }

        protected override Size ArrangeOverride(Size arrangeSize)
        {
            foreach (var pair in vertexControls)
            {
                pair.Value.Arrange(new Rect(positions[pair.Key], pair.Value.DesiredSize));
            }
            foreach (var edgeControl in edgeControls)
            {
                edgeControl.Arrange(new Rect(arrangeSize));
                edgeControl.SetEnds(Centre(edgeControl.Source), Centre(edgeControl.Target));
            }
            return arrangeSize;
        }

        private static void OnGraphChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var layout = (GraphLayout<TVertex, TEdge, TGraph>)d;
            if (e.OldValue is TGraph oldGraph)
            {
                oldGraph.Changed -= layout.GraphOnChanged;
            }
            if (e.NewValue is TGraph newGraph)
            {
                newGraph.Changed += layout.GraphOnChanged;
            }
            layout.Rebuild();
        }

        private void GraphOnChanged(object sender, EventArgs e)
        {
            // The graph may be filled from a worker thread; the controls are rebuilt on the UI thread.
            if (Dispatcher.CheckAccess())
            {
                Rebuild();
            }
            else
            {
                Dispatcher.BeginInvoke(new Action(Rebuild));
            }
        }

        /// <summary>
        /// Makes the vertex and edge controls anew from the graph; edges go first so that vertices
        /// are drawn over their lines.
        /// </summary>
        private void Rebuild()
        {
            Children.Clear();
            vertexControls.Clear();
            edgeControls.Clear();
            var graph = Graph;
            if (graph != null)
            {
                foreach (var vertex in graph.Vertices)
                {
                    vertexControls[vertex] = new VertexControl { Vertex = vertex, Content = vertex };
                }
                foreach (var edge in graph.Edges)
                {
                    var edgeControl = new EdgeControl
                    {
                        Edge = edge,
                        Source = vertexControls[edge.Source],
                        Target = vertexControls[edge.Target]
                    };
                    edgeControls.Add(edgeControl);
                    Children.Add(edgeControl);
                }
                foreach (var vertexControl in vertexControls.Values)
                {
                    Children.Add(vertexControl);
                }
            }
            InvalidateMeasure();
        }

        /// <summary>
        /// Works out the position of every vertex control and returns the size of the whole drawing.
        /// </summary>
        private Size PlaceVertices()
        {
            positions.Clear();
            var graph = Graph;
            if (graph == null || vertexControls.Count == 0)
            {
                return new Size();
            }
            var layers = new List<List<TVertex>>();
            var visited = new HashSet<TVertex>();
            var starts = vertexControls.Keys.Where(v => !graph.InEdges(v).Any()).Concat(vertexControls.Keys);
            double left = 0;
            double totalWidth = 0;
            double totalHeight = 0;
            foreach (var start in starts)
            {
                if (visited.Contains(start))
                {
                    continue;
                }
                layers.Clear();
                CollectLayers(graph, start, visited, layers);
                double top = 0;
                double partWidth = 0;
                foreach (var layer in layers)
                {
                    double x = left;
                    double layerHeight = 0;
                    foreach (var vertex in layer)
                    {
                        var size = vertexControls[vertex].DesiredSize;
                        positions[vertex] = new Point(x, top);
                        x += size.Width + Gap;
                        layerHeight = Math.Max(layerHeight, size.Height);
                    }
                    partWidth = Math.Max(partWidth, x - left - Gap);
                    top += layerHeight + Gap;
                }
                totalHeight = Math.Max(totalHeight, top - Gap);
                totalWidth = left + partWidth;
                left = totalWidth + Gap;
            }
            return new Size(totalWidth, totalHeight);
        }

        /// <summary>
        /// Walks the connected part of <paramref name="start"/> breadth first, edges in either
        /// direction, and files each vertex under its distance from the start.
        /// </summary>
        private void CollectLayers(TGraph graph, TVertex start, HashSet<TVertex> visited, List<List<TVertex>> layers)
        {
            var current = new List<TVertex> { start };
            visited.Add(start);
            while (current.Count > 0)
            {
                layers.Add(current);
                var next = new List<TVertex>();
                foreach (var vertex in current)
                {
                    var neighbours = graph.OutEdges(vertex).Select(e => e.Target)
                        .Concat(graph.InEdges(vertex).Select(e => e.Source));
                    foreach (var neighbour in neighbours)
                    {
                        if (vertexControls.ContainsKey(neighbour) && visited.Add(neighbour))
                        {
                            next.Add(neighbour);
                        }
                    }
                }
                current = next;
            }
        }

        private Point Centre(VertexControl vertexControl)
        {
            var topLeft = positions.TryGetValue((TVertex)vertexControl.Vertex, out var point) ? point : new Point();
            return new Point(topLeft.X + vertexControl.DesiredSize.Width / 2, topLeft.Y + vertexControl.DesiredSize.Height / 2);
        }
    }
}
