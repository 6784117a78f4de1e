// Stand-in for the commercial layout library's graph model: only the members that src/ calls.
using System.Collections.Generic;
using System.Linq;
using yWorks.yFiles.Algorithms.Geometry;
using yWorks.yFiles.Layout;

namespace yWorks.yFiles.Algorithms
{
	public class Node
	{
		internal readonly List<Edge> InEdges = new List<Edge>();

		internal readonly List<Edge> OutEdges = new List<Edge>();

		// Upper-left corner and size.
		internal double X, Y, Width, Height;

		internal Node()
		{
		}

		public IEdgeCursor GetOutEdgeCursor()
		{
			return new ListCursor(this.OutEdges);
		}

		public IEdgeCursor GetInEdgeCursor()
		{
			return new ListCursor(this.InEdges);
		}
	}

	public class Edge
	{
		// End points relative to the centres of the end nodes, and the bends in between.
		internal YPoint SourceRel = new YPoint(0.0, 0.0), TargetRel = new YPoint(0.0, 0.0);

		internal List<YPoint> Bends = new List<YPoint>();

		internal Edge(Node source, Node target)
		{
			this.Source = source;
			this.Target = target;
		}

		public Node Source { get; }

		public Node Target { get; }
	}

	public interface INodeMap
	{
		void Set(Node node, object value);

		object Get(Node node);

		void SetBool(Node node, bool value);

		bool GetBool(Node node);
	}

	public interface IEdgeMap
	{
		void Set(Edge edge, object value);

		object Get(Edge edge);
	}

	public interface INodeCursor
	{
		bool Ok { get; }

		Node Node { get; }

		void Next();
	}

	public interface IEdgeCursor
	{
		bool Ok { get; }

		Edge Edge { get; }

		void Next();
	}

	/// <summary>
	/// Node or edge data keyed by the object itself, so a value outlives the removal or hiding of its key.
	/// </summary>
	internal class DataMap : INodeMap, IEdgeMap
	{
		internal readonly Dictionary<object, object> Values = new Dictionary<object, object>();

		public void Set(Node node, object value)
		{
			this.Values[node] = value;
		}

		public object Get(Node node)
		{
			return this.Values.GetValueOrDefault(node);
		}

		public void SetBool(Node node, bool value)
		{
			this.Values[node] = value;
		}

		public bool GetBool(Node node)
		{
			return this.Get(node) is bool flag && flag;
		}

		public void Set(Edge edge, object value)
		{
			this.Values[edge] = value;
		}

		public object Get(Edge edge)
		{
			return this.Values.GetValueOrDefault(edge);
		}
	}

	/// <summary>
	/// Walks a snapshot of nodes or edges, so the graph may change during the walk.
	/// </summary>
	internal class ListCursor : INodeCursor, IEdgeCursor
	{
		private readonly object[] m_items;

		private int m_index;

		internal ListCursor(IEnumerable<object> i_items)
		{
			this.m_items = i_items.ToArray();
		}

		public bool Ok => this.m_index < this.m_items.Length;

		public Node Node => (Node)this.m_items[this.m_index];

		public Edge Edge => (Edge)this.m_items[this.m_index];

		public void Next()
		{
			this.m_index++;
		}
	}
}

namespace yWorks.yFiles.Algorithms.Geometry
{
	public class YPoint
	{
		public YPoint(double x, double y)
		{
			this.X = x;
			this.Y = y;
		}

		public double X { get; }

		public double Y { get; }
	}

	public class YDimension
	{
		public YDimension(double width, double height)
		{
			this.Width = width;
			this.Height = height;
		}

		public double Width { get; }

		public double Height { get; }
	}

	/// <summary>
	/// An edge's points in order: source end, bends, target end.
	/// </summary>
	public class YPointPath
	{
		public YPointPath(params YPoint[] points)
		{
			this.Points = points;
		}

		public IReadOnlyList<YPoint> Points { get; }
	}

	public class Rectangle
	{
		internal Rectangle(double minX, double minY)
		{
			this.MinX = minX;
			this.MinY = minY;
		}

		public double MinX { get; }

		public double MinY { get; }
	}
}

namespace yWorks.yFiles.Algorithms.Util
{
	/// <summary>
	/// Takes nodes with their edges out of a graph and puts them back, the same objects.
	/// </summary>
	public class GraphHider
	{
		private readonly DefaultLayoutGraph m_graph;

		private readonly List<Node> m_hiddenNodes = new List<Node>();

		private readonly List<Edge> m_hiddenEdges = new List<Edge>();

		public GraphHider(DefaultLayoutGraph graph)
		{
			this.m_graph = graph;
		}

		public void Hide(Node node)
		{
			this.m_hiddenEdges.AddRange(node.InEdges.Union(node.OutEdges));
			this.m_graph.RemoveNode(node);
			this.m_hiddenNodes.Add(node);
		}

		public void UnhideNode(Node node, bool unhideEdges)
		{
			if (this.m_hiddenNodes.Remove(node))
			{
				this.m_graph.Add(node);
				foreach (Edge edge in this.m_hiddenEdges.Where(edge => unhideEdges && this.m_graph.Contains(edge.Source) && this.m_graph.Contains(edge.Target)).ToList())
				{
					this.m_hiddenEdges.Remove(edge);
					this.m_graph.Add(edge);
				}
			}
		}

		public INodeCursor HiddenNodes()
		{
			return new ListCursor(this.m_hiddenNodes);
		}
	}
}
