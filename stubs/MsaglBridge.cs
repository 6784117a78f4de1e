// Stand-in for the commercial layout library: the layered layout and the edge routing, handed to Msagl.
// Msagl's y axis points up, so y is flipped on the way in and out.
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Msagl.Core.Geometry;
using Microsoft.Msagl.Core.Geometry.Curves;
using Microsoft.Msagl.Core.Layout;
using Microsoft.Msagl.Core.Routing;
using Microsoft.Msagl.Layout.Layered;
using Microsoft.Msagl.Miscellaneous;
using Microsoft.Msagl.Routing;
using Microsoft.Msagl.Routing.Rectilinear;
using yWorks.yFiles.Algorithms.Geometry;
using yWorks.yFiles.Layout.Grouping;
using yWorks.yFiles.Layout.Hierarchic.Incremental;
using yWorks.yFiles.Util.Geom;
using Edge = yWorks.yFiles.Algorithms.Edge;
using MsaglEdge = Microsoft.Msagl.Core.Layout.Edge;
using MsaglNode = Microsoft.Msagl.Core.Layout.Node;
using Node = yWorks.yFiles.Algorithms.Node;

namespace yWorks.yFiles.Layout
{
	internal static class MsaglBridge
	{
		private const double ClusterMargin = 10.0;

		/// <summary>
		/// Layers from left to right along the edges; each group encloses its members with its insets.
		/// </summary>
		internal static void Layered(DefaultLayoutGraph graph)
		{
			Dictionary<Node, Node> parents = graph.Nodes.ToDictionary(node => node, graph.GetParent);
			GeometryGraph msagl = new GeometryGraph();
			// Msagl's layout of clusters throws unless each cluster has UserData.
			msagl.RootCluster.UserData = graph;
			Dictionary<Node, MsaglNode> shapes = new Dictionary<Node, MsaglNode>();
			foreach (Node node in graph.Nodes)
			{
				if (parents.ContainsValue(node))
				{
					// Rotated by a quarter turn, Msagl's top margin becomes the left one, and so on.
					Insets insets = (Insets)graph.GetData(GroupingKeys.GroupNodeInsetsDpKey, node);
					shapes[node] = new Cluster
					{
						UserData = node,
						BoundaryCurve = CurveFactory.CreateRectangle(1.0, 1.0, new Point()),
						RectangularBoundary = new RectangularClusterBoundary { TopMargin = insets.Left - ClusterMargin, BottomMargin = insets.Right - ClusterMargin, RightMargin = insets.Top - ClusterMargin, LeftMargin = insets.Bottom - ClusterMargin }
					};
				}
				else
				{
					shapes[node] = new MsaglNode(CurveFactory.CreateRectangle(node.Width, node.Height, new Point()), node);
					msagl.Nodes.Add(shapes[node]);
				}
			}
			foreach (Node node in graph.Nodes)
			{
				(parents[node] == null ? msagl.RootCluster : (Cluster)shapes[parents[node]]).AddChild(shapes[node]);
			}
			foreach (Edge edge in graph.Edges)
			{
				// Msagl drops an edge that leaves a cluster when it assigns layers, so the edge joins the two
				// ends' ancestors that are siblings.
				List<Node> sourceChain = Ancestors(edge.Source, parents);
				List<Node> targetChain = Ancestors(edge.Target, parents);
				Node source = sourceChain.First(node => targetChain.Any(other => parents[other] == parents[node]));
				Node target = targetChain.First(node => parents[node] == parents[source]);
				if (source != target)
				{
					msagl.Edges.Add(new MsaglEdge(shapes[source], shapes[target]));
				}
			}
			LayoutHelpers.CalculateLayout(msagl, new SugiyamaLayoutSettings { Transformation = PlaneTransformation.Rotation(Math.PI / 2), LayerSeparation = 60.0, NodeSeparation = 30.0, ClusterMargin = ClusterMargin }, null);
			foreach (Node node in graph.Nodes)
			{
				Microsoft.Msagl.Core.Geometry.Rectangle box = shapes[node].BoundingBox;
				node.X = box.Left;
				node.Y = -box.Top;
				if (shapes[node] is Cluster)
				{
					node.Width = box.Width;
					node.Height = box.Height;
				}
			}
			foreach (Edge edge in graph.Edges)
			{
				// An end without a strong port constraint goes to the middle of the border that faces the other end.
				double side = edge.Target.X + edge.Target.Width * 0.5 >= edge.Source.X + edge.Source.Width * 0.5 ? 0.5 : -0.5;
				if (!(graph.GetData(PortConstraintKeys.SourcePortConstraintDpKey, edge) is PortConstraint source && source.Strong))
				{
					edge.SourceRel = new YPoint(edge.Source.Width * side, 0.0);
				}
				if (!(graph.GetData(PortConstraintKeys.TargetPortConstraintDpKey, edge) is PortConstraint target && target.Strong))
				{
					edge.TargetRel = new YPoint(-edge.Target.Width * side, 0.0);
				}
			}
		}

		private static List<Node> Ancestors(Node node, Dictionary<Node, Node> parents)
		{
			List<Node> chain = new List<Node>();
			for (; node != null; node = parents[node])
			{
				chain.Add(node);
			}
			return chain;
		}

		/// <summary>
		/// Gives the edges new bends between their fixed end points, around every node that is not a group.
		/// </summary>
		internal static void Route(DefaultLayoutGraph graph, IEnumerable<Edge> edges, EdgeRoutingStyle style)
		{
			GeometryGraph msagl = new GeometryGraph();
			foreach (Node node in graph.Nodes.Where(node => !graph.IsFlagged(GroupingKeys.GroupDpKey, node)))
			{
				msagl.Nodes.Add(new MsaglNode(CurveFactory.CreateRectangle(node.Width, node.Height, new Point(node.X + node.Width * 0.5, -node.Y - node.Height * 0.5))));
			}
			// Each end point is a 1x1 terminal, shared by the edges that end there.
			Dictionary<Point, MsaglNode> terminals = new Dictionary<Point, MsaglNode>();
			MsaglNode Terminal(YPoint point)
			{
				Point center = new Point(point.X, -point.Y);
				if (!terminals.ContainsKey(center))
				{
					terminals[center] = new MsaglNode(CurveFactory.CreateRectangle(1.0, 1.0, center));
					msagl.Nodes.Add(terminals[center]);
				}
				return terminals[center];
			}
			Dictionary<Edge, MsaglEdge> routes = new Dictionary<Edge, MsaglEdge>();
			foreach (Edge edge in edges)
			{
				IReadOnlyList<YPoint> ends = graph.GetPath(edge).Points;
				routes[edge] = new MsaglEdge(Terminal(ends[0]), Terminal(ends[ends.Count - 1]));
				msagl.Edges.Add(routes[edge]);
			}
			if (routes.Count == 0)
			{
				return;
			}
			if (style == EdgeRoutingStyle.Polyline)
			{
				new SplineRouter(msagl, new EdgeRoutingSettings { EdgeRoutingMode = EdgeRoutingMode.Spline }).Run();
			}
			else
			{
				new RectilinearEdgeRouter(msagl, 3.0, 0.0, false, 3.0).Run();
			}
			foreach (KeyValuePair<Edge, MsaglEdge> route in routes)
			{
				// The route runs between the terminals' borders: its ends are put back on the exact points.
				IReadOnlyList<YPoint> ends = graph.GetPath(route.Key).Points;
				ICurve curve = route.Value.Curve;
				IEnumerable<Point> corners = route.Value.EdgeGeometry.SmoothedPolyline ?? (curve is Curve segments ? segments.Segments.Select(segment => segment.Start).Append(curve.End) : new[] { curve.Start, curve.End });
				List<YPoint> points = corners.Select(corner => new YPoint(corner.X, -corner.Y)).ToList();
				points[0] = ends[0];
				points[points.Count - 1] = ends[ends.Count - 1];
				if (style != EdgeRoutingStyle.Polyline)
				{
					points = Orthogonal(points);
				}
				if (style == EdgeRoutingStyle.Octilinear)
				{
					points = CutCorners(Clean(points));
				}
				points = Clean(points);
				route.Key.Bends = points.Skip(1).Take(points.Count - 2).ToList();
			}
		}

		/// <summary>
		/// Adds a corner wherever two points are not level, leaving the first end and reaching the last
		/// one horizontally.
		/// </summary>
		private static List<YPoint> Orthogonal(List<YPoint> points)
		{
			List<YPoint> result = new List<YPoint> { points[0] };
			for (int i = 1; i < points.Count; i++)
			{
				YPoint from = result[result.Count - 1];
				if (from.X != points[i].X && from.Y != points[i].Y)
				{
					result.Add(i == points.Count - 1 ? new YPoint(from.X, points[i].Y) : new YPoint(points[i].X, from.Y));
				}
				result.Add(points[i]);
			}
			return result;
		}

		/// <summary>
		/// Cuts each right-angled corner at 45 degrees, at most 10 units along each side.
		/// </summary>
		private static List<YPoint> CutCorners(List<YPoint> points)
		{
			List<YPoint> result = new List<YPoint> { points[0] };
			for (int i = 1; i < points.Count - 1; i++)
			{
				double cut = Math.Min(10.0, Math.Min(Distance(points[i - 1], points[i]), Distance(points[i], points[i + 1])) * 0.5);
				result.Add(Toward(points[i], points[i - 1], cut));
				result.Add(Toward(points[i], points[i + 1], cut));
			}
			result.Add(points[points.Count - 1]);
			return result;
		}

		/// <summary>
		/// Drops repeated points and points in line with their neighbours.
		/// </summary>
		private static List<YPoint> Clean(List<YPoint> points)
		{
			List<YPoint> result = new List<YPoint>();
			foreach (YPoint point in points)
			{
				if (result.Count > 0 && Distance(result[result.Count - 1], point) < 1e-9)
				{
					continue;
				}
				if (result.Count > 1)
				{
					YPoint a = result[result.Count - 2], b = result[result.Count - 1];
					if (Math.Abs((b.X - a.X) * (point.Y - b.Y) - (b.Y - a.Y) * (point.X - b.X)) < 1e-9)
					{
						result.RemoveAt(result.Count - 1);
					}
				}
				result.Add(point);
			}
			return result;
		}

		private static double Distance(YPoint a, YPoint b)
		{
			return Math.Sqrt((b.X - a.X) * (b.X - a.X) + (b.Y - a.Y) * (b.Y - a.Y));
		}

		private static YPoint Toward(YPoint from, YPoint to, double length)
		{
			double scale = length / Distance(from, to);
			return new YPoint(from.X + (to.X - from.X) * scale, from.Y + (to.Y - from.Y) * scale);
		}
	}
}
