// Stand-in for the commercial layout library's layouters and edge router: only the members that src/ calls.
using System.Linq;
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

		public void DoLayout(DefaultLayoutGraph graph)
		{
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
