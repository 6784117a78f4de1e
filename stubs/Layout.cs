// Stand-in for the commercial layout library's layout graph and its keys: only the members that src/ calls.
using System.Collections.Generic;
using System.Linq;
using yWorks.yFiles.Algorithms;
using yWorks.yFiles.Algorithms.Geometry;
using yWorks.yFiles.Layout.Grouping;
using yWorks.yFiles.Util.Geom;

namespace yWorks.yFiles.Layout
{
	public enum LayoutOrientation
	{
		LeftToRight
	}

	public enum PortSide
	{
		East,
		West
	}

	public class PortConstraint
	{
		private PortConstraint(bool strong)
		{
			this.Strong = strong;
		}

		// A strong constraint keeps the edge's end point where it was set.
		internal bool Strong { get; }

		public static PortConstraint Create(PortSide side, bool strong)
		{
			return new PortConstraint(strong);
		}
	}

	public static class PortConstraintKeys
	{
		public static readonly object SourcePortConstraintDpKey = new object();

		public static readonly object TargetPortConstraintDpKey = new object();
	}

	/// <summary>
	/// Nodes with a box each and edges with end points relative to the node centres, plus the data providers
	/// that the layouters read. x grows to the right and y downward.
	/// </summary>
	public class DefaultLayoutGraph
	{
		internal readonly List<Node> Nodes = new List<Node>();

		internal readonly List<Edge> Edges = new List<Edge>();

		private readonly Dictionary<object, object> m_dataProviders = new Dictionary<object, object>();

		public Node CreateNode()
		{
			Node node = new Node();
			this.Add(node);
			return node;
		}

		public Edge CreateEdge(Node source, Node target)
		{
			Edge edge = new Edge(source, target);
			this.Add(edge);
			return edge;
		}

		internal void Add(Node node)
		{
			this.Nodes.Add(node);
		}

		internal void Add(Edge edge)
		{
			this.Edges.Add(edge);
			edge.Source.OutEdges.Add(edge);
			edge.Target.InEdges.Add(edge);
		}

		public void RemoveNode(Node node)
		{
			foreach (Edge edge in node.InEdges.Union(node.OutEdges).ToList())
			{
				this.RemoveEdge(edge);
			}
			this.Nodes.Remove(node);
		}

		public void RemoveEdge(Edge edge)
		{
			this.Edges.Remove(edge);
			edge.Source.OutEdges.Remove(edge);
			edge.Target.InEdges.Remove(edge);
		}

		public bool Contains(Node node)
		{
			return this.Nodes.Contains(node);
		}

		public bool Contains(Edge edge)
		{
			return this.Edges.Contains(edge);
		}

		public INodeMap CreateNodeMap()
		{
			return new DataMap();
		}

		public IEdgeMap CreateEdgeMap()
		{
			return new DataMap();
		}

		public void DisposeNodeMap(INodeMap map)
		{
			((DataMap)map).Values.Clear();
		}

		public void DisposeEdgeMap(IEdgeMap map)
		{
			((DataMap)map).Values.Clear();
		}

		public void AddDataProvider(object key, object provider)
		{
			this.m_dataProviders[key] = provider;
		}

		public void RemoveDataProvider(object key)
		{
			this.m_dataProviders.Remove(key);
		}

		/// <summary>
		/// The value stored for the node or edge in the map under the key; null where there is none.
		/// </summary>
		internal object GetData(object key, object item)
		{
			return this.m_dataProviders.GetValueOrDefault(key) is DataMap map ? map.Values.GetValueOrDefault(item) : null;
		}

		internal bool IsFlagged(object key, object item)
		{
			return this.GetData(key, item) is bool flag && flag;
		}

		/// <summary>
		/// The group that encloses the node: a node flagged under GroupDpKey whose id is the node's parent id.
		/// </summary>
		internal Node GetParent(Node node)
		{
			object parentId = this.GetData(GroupingKeys.ParentNodeIdDpKey, node);
			return parentId == null ? null : this.Nodes.FirstOrDefault(group => this.IsFlagged(GroupingKeys.GroupDpKey, group) && parentId.Equals(this.GetData(GroupingKeys.NodeIdDpKey, group)));
		}

		public void SetSize(Node node, YDimension size)
		{
			this.SetSize(node, size.Width, size.Height);
		}

		public void SetSize(Node node, double width, double height)
		{
			node.Width = width;
			node.Height = height;
		}

		public YDimension GetSize(Node node)
		{
			return new YDimension(node.Width, node.Height);
		}

		public double GetWidth(Node node)
		{
			return node.Width;
		}

		public double GetHeight(Node node)
		{
			return node.Height;
		}

		public double GetX(Node node)
		{
			return node.X;
		}

		public double GetY(Node node)
		{
			return node.Y;
		}

		public double GetCenterY(Node node)
		{
			return node.Y + node.Height * 0.5;
		}

		public void SetLocation(Node node, YPoint location)
		{
			node.X = location.X;
			node.Y = location.Y;
		}

		public void SetSourcePointRel(Edge edge, YPoint point)
		{
			edge.SourceRel = point;
		}

		public void SetTargetPointRel(Edge edge, YPoint point)
		{
			edge.TargetRel = point;
		}

		/// <summary>
		/// A snapshot of the edge's absolute points: source end, bends, target end.
		/// </summary>
		public YPointPath GetPath(Edge edge)
		{
			List<YPoint> points = new List<YPoint> { Absolute(edge.Source, edge.SourceRel) };
			points.AddRange(edge.Bends);
			points.Add(Absolute(edge.Target, edge.TargetRel));
			return new YPointPath(points.ToArray());
		}

		private static YPoint Absolute(Node node, YPoint rel)
		{
			return new YPoint(node.X + node.Width * 0.5 + rel.X, node.Y + node.Height * 0.5 + rel.Y);
		}

		public Rectangle GetBoundingBox()
		{
			List<YPoint> corners = this.Nodes.SelectMany(node => new[] { new YPoint(node.X, node.Y), new YPoint(node.X + node.Width, node.Y + node.Height) }).ToList();
			corners.AddRange(this.Edges.SelectMany(edge => this.GetPath(edge).Points));
			return corners.Count == 0 ? new Rectangle(0.0, 0.0) : new Rectangle(corners.Min(point => point.X), corners.Min(point => point.Y));
		}
	}
}

namespace yWorks.yFiles.Layout.Grouping
{
	public static class GroupingKeys
	{
		public static readonly object GroupDpKey = new object();

		public static readonly object NodeIdDpKey = new object();

		public static readonly object ParentNodeIdDpKey = new object();

		public static readonly object GroupNodeInsetsDpKey = new object();
	}
}

namespace yWorks.yFiles.Layout.Transformer
{
	public static class GraphTransformer
	{
		/// <summary>
		/// Moves every node and every bend by (dx, dy).
		/// </summary>
		public static void Translate(DefaultLayoutGraph graph, double dx, double dy)
		{
			foreach (Node node in graph.Nodes)
			{
				node.X += dx;
				node.Y += dy;
			}
			foreach (Edge edge in graph.Edges)
			{
				edge.Bends = edge.Bends.Select(point => new YPoint(point.X + dx, point.Y + dy)).ToList();
			}
		}
	}
}

namespace yWorks.yFiles.Util.Geom
{
	public class Rectangle2D
	{
		public class Double
		{
			public Double()
			{
			}

			public Double(double x, double y, double width, double height)
			{
				this.X = x;
				this.Y = y;
				this.Width = width;
				this.Height = height;
			}

			public double X { get; }

			public double Y { get; }

			public double Width { get; }

			public double Height { get; }
		}
	}

	public class Insets
	{
		internal readonly double Top, Left, Bottom, Right;

		public Insets(double top, double left, double bottom, double right)
		{
			this.Top = top;
			this.Left = left;
			this.Bottom = bottom;
			this.Right = right;
		}
	}
}
