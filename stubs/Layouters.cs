// Stand-in for the commercial layout library's layouters and edge router: only the members that src/ calls.
using System.Collections.Generic;
using System.Linq;
using yWorks.yFiles.Algorithms;
using yWorks.yFiles.Layout.Hierarchic.Incremental;
using yWorks.yFiles.Layout.Router;

namespace yWorks.yFiles.Layout.Hierarchic
{
	public enum LayoutMode
	{
		Incremental,
		FromScratch
	}

	public enum LayeringStrategy
	{
		HierarchicalTopmost
	}

	public class IncrementalHierarchicLayouter
	{
		public LayoutMode LayoutMode { get; set; }

		public bool RecursiveGroupLayering { get; set; }

		public bool AutomaticEdgeGrouping { get; set; }

		public bool IntegratedEdgeLabeling { get; set; }

		public bool CompactGroups { get; set; }

		public LayeringStrategy FromScratchLayeringStrategy { get; set; }

		public LayoutOrientation LayoutOrientation { get; set; }

		public EdgeLayoutDescriptor EdgeLayoutDescriptor { get; } = new EdgeLayoutDescriptor();

		/// <summary>
		/// Lays out the nodes now in the graph from scratch and routes every edge in the default style.
		/// </summary>
		public void DoLayout(DefaultLayoutGraph graph)
		{
			MsaglBridge.Layered(graph);
			MsaglBridge.Route(graph, graph.Edges, this.EdgeLayoutDescriptor.RoutingStyle.DefaultEdgeRoutingStyle);
		}
	}
}

namespace yWorks.yFiles.Layout.Hierarchic.Incremental
{
	public enum EdgeRoutingStyle
	{
		Polyline,
		Orthogonal,
		Octilinear
	}

	public class EdgeLayoutDescriptor
	{
		public RoutingStyle RoutingStyle { get; } = new RoutingStyle();
	}

	public class RoutingStyle
	{
		public EdgeRoutingStyle DefaultEdgeRoutingStyle { get; set; }
	}
}

namespace yWorks.yFiles.Layout.Partial
{
	public enum ComponentAssignmentStrategy
	{
		Customized
	}

	public enum EdgeRoutingStrategy
	{
		Orthogonal,
		Octilinear,
		Automatic
	}

	public class PartialLayouter
	{
		public static readonly object PartialNodesDpKey = new object();

		public ComponentAssignmentStrategy ComponentAssignmentStrategy { get; set; }

		public EdgeRoutingStrategy EdgeRoutingStrategy { get; set; }

		/// <summary>
		/// Moves the nodes flagged under PartialNodesDpKey to free places, right of their predecessors or else
		/// left of their successors, and reroutes their edges. Other nodes stay where they are.
		/// </summary>
		public void DoLayout(DefaultLayoutGraph graph)
		{
			const double gap = 30.0;
			List<Node> moving = graph.Nodes.Where(node => graph.IsFlagged(PartialNodesDpKey, node)).ToList();
			for (int i = 0; i < moving.Count; i++)
			{
				Node node = moving[i];
				List<Node> placed = graph.Nodes.Except(moving.Skip(i)).ToList();
				List<Node> before = node.InEdges.Select(edge => edge.Source).Where(placed.Contains).ToList();
				List<Node> after = node.OutEdges.Select(edge => edge.Target).Where(placed.Contains).ToList();
				if (before.Count + after.Count > 0)
				{
					node.X = before.Count > 0 ? before.Max(other => other.X + other.Width) + gap * 2.0 : after.Min(other => other.X) - gap * 2.0 - node.Width;
					node.Y = before.Concat(after).Average(other => other.Y + other.Height * 0.5) - node.Height * 0.5;
				}
				// Msagl's overlap removal moved locked nodes that touch (as a group's proxies do), so the
				// free place is found here: downward past each node in the way.
				for (Node other = Blocking(node, placed, gap); other != null; other = Blocking(node, placed, gap))
				{
					node.Y = other.Y + other.Height + gap;
				}
			}
			EdgeRoutingStyle style = this.EdgeRoutingStrategy == EdgeRoutingStrategy.Orthogonal ? EdgeRoutingStyle.Orthogonal : this.EdgeRoutingStrategy == EdgeRoutingStrategy.Octilinear ? EdgeRoutingStyle.Octilinear : EdgeRoutingStyle.Polyline;
			MsaglBridge.Route(graph, moving.SelectMany(node => node.InEdges.Concat(node.OutEdges)).Distinct().ToList(), style);
		}

		private static Node Blocking(Node node, List<Node> others, double gap)
		{
			return others.FirstOrDefault(other => node.X < other.X + other.Width + gap && other.X < node.X + node.Width + gap && node.Y < other.Y + other.Height + gap && other.Y < node.Y + node.Height + gap);
		}
	}
}

namespace yWorks.yFiles.Layout.Router
{
	public enum SphereOfAction
	{
		RouteSelectedEdges
	}
}

namespace yWorks.yFiles.Layout.Router.Polyline
{
	public class EdgeRouter
	{
		public object SelectedEdgesDpKey { get; } = new object();

		public bool PolylineRouting { get; set; }

		public SphereOfAction SphereOfAction { get; set; }

		public bool Rerouting { get; set; }

		/// <summary>
		/// Reroutes the edges flagged under SelectedEdgesDpKey; nodes and other edges stay as they are.
		/// </summary>
		public void DoLayout(DefaultLayoutGraph graph)
		{
			MsaglBridge.Route(graph, graph.Edges.Where(edge => graph.IsFlagged(this.SelectedEdgesDpKey, edge)).ToList(), this.PolylineRouting ? EdgeRoutingStyle.Polyline : EdgeRoutingStyle.Orthogonal);
		}
	}
}
