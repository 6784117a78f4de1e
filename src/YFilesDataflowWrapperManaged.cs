/*
 * Keeps a yFiles layout graph in step with a dataflow diagram made of stations, nested subgraphs,
 * channels between named ports, and connections that run from a subgraph's border port to a port
 * of a node inside it. Callers add nodes, declare each node's input and output ports with
 * setPorts, add channels and connections by name, then call layout() or layoutNodes() and read
 * positions and paths back with getNode, getEdge and getConnectionPath. Port positions live in two
 * name-keyed offset tables that channel anchors, proxy edges and group edges all read, so a node's
 * ports must be set before a channel to them is created. Collapsing a subgraph hides its
 * descendants through a GraphHider, and channels whose endpoints are hidden or not yet added wait
 * in a queue until the next layout(). Each connection is drawn as an edge between two 1×1 proxy
 * nodes that are placed at the port positions and rerouted after every layout.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using System.Threading;
using yWorks.yFiles.Algorithms;
using yWorks.yFiles.Algorithms.Geometry;
using yWorks.yFiles.Algorithms.Util;
using yWorks.yFiles.Layout;
using yWorks.yFiles.Layout.Grouping;
using yWorks.yFiles.Layout.Hierarchic;
using yWorks.yFiles.Layout.Hierarchic.Incremental;
using yWorks.yFiles.Layout.Partial;
using yWorks.yFiles.Layout.Transformer;
using yWorks.yFiles.Layout.Router;
using yWorks.yFiles.Layout.Router.Polyline;
using yWorks.yFiles.Util.Geom;

/// <summary>
/// Channel names have the form "node.port;node.port" with the source first, and connection names
/// use the same form. Each connection's proxy edge is stored in m_edgesMap under the key name +
/// "proxy1-&gt;" + name + "proxy2". All lookups are by exact, case-sensitive name.
/// </summary>
public class YFilesDataflowWrapperManaged : IDisposable
{
	/// <summary>
	/// Holds every station, subgraph and proxy node; nodes hidden by m_hider leave the graph and so
	/// fail m_graph.Contains.
	/// </summary>
	private DefaultLayoutGraph m_graph;
	
	private IncrementalHierarchicLayouter m_layouter;
	
	/// <summary>
	/// Node name per node, registered as the grouping node ID; proxy nodes get the connection name
	/// plus "proxy1" or "proxy2".
	/// </summary>
	private INodeMap m_nodeIDs;
	
	/// <summary>
	/// Name to node for stations and subgraphs, hidden ones included; proxy nodes are not in it.
	/// </summary>
	private readonly Dictionary<string, Node> m_nodes = new Dictionary<string, Node>();
	
	/// <summary>
	/// Name to edge for channels and for connection proxy edges. An entry can stay after its graph
	/// edge went away with a node, which is why removal checks m_graph.Contains first.
	/// </summary>
	private readonly Dictionary<string, Edge> m_edgesMap = new Dictionary<string, Edge>();
	
	private readonly Dictionary<string, Node> m_subgraphs = new Dictionary<string, Node>();
	
	/// <summary>
	/// Size a subgraph takes while collapsed; setNodeSize only records it while the group is
	/// expanded.
	/// </summary>
	private readonly Dictionary<Node, YPoint> m_subgraphSizes = new Dictionary<Node, YPoint>();
	
	private IEdgeMap m_sourcePortConstraints;
	
	private IEdgeMap m_targetPortConstraints;
	
	/// <summary>
	/// Channel name per channel edge; proxy edges have none, which renameNode relies on when it
	/// checks for null.
	/// </summary>
	private IEdgeMap m_edges;
	
	/// <summary>
	/// Parent name per child node, registered as the grouping parent ID; a node added with an empty
	/// parent has no entry.
	/// </summary>
	private INodeMap m_parentNodeIDs;
	
	/// <summary>
	/// True while a subgraph is expanded; stations and collapsed subgraphs read as false, so the
	/// layouter treats them as plain nodes.
	/// </summary>
	private INodeMap m_groupKeys;
	
	private INodeMap m_insets;
	
	/// <summary>
	/// Last collapsed state per subgraph, used only to detect a change in setCollapsed.
	/// </summary>
	private INodeMap m_collapsed;
	
	/// <summary>
	/// Set when a subgraph's collapsed state changes, so that updateGroupEdges re-anchors and
	/// reroutes its edges once.
	/// </summary>
	private INodeMap m_routingRequired;
	
	/// <summary>
	/// Node name to input port name to the port's vertical offset from the node's center.
	/// </summary>
	private readonly Dictionary<string, Dictionary<string, double>> m_iportOffsets = new Dictionary<string, Dictionary<string, double>>();
	
	private readonly Dictionary<string, Dictionary<string, double>> m_oportOffsets = new Dictionary<string, Dictionary<string, double>>();
	
	/// <summary>
	/// Hides the descendants of collapsed subgraphs; hasHiddenPart scans its hidden nodes.
	/// </summary>
	private GraphHider m_hider;
	
	/// <summary>
	/// Last computed path of each inbound connection's proxy edge, keyed by connection name.
	/// </summary>
	private readonly Dictionary<string, YPointPath> m_connectionsIn = new Dictionary<string, YPointPath>();
	
	private readonly Dictionary<string, YPointPath> m_connectionsOut = new Dictionary<string, YPointPath>();
	
	/// <summary>
	/// Compared as an exact string: "Orthogonal" and "Octilinear" have their own settings, and
	/// every other value falls back to polyline or automatic routing.
	/// </summary>
	private string m_routingStyle;
	
	/// <summary>
	/// Channels whose endpoints were missing or hidden when addChannel ran; layout() retries them.
	/// </summary>
	private readonly List<string> m_lazyEdges = new List<string>();

	/// <summary>
	/// Creates the graph and its maps and registers most of them as data providers, so the
	/// layouters read port constraints and grouping from them; m_collapsed, m_routingRequired and
	/// m_edges stay private bookkeeping.
	/// </summary>
	public YFilesDataflowWrapperManaged()
	{
		this.m_graph = new DefaultLayoutGraph();
		this.m_sourcePortConstraints = this.m_graph.CreateEdgeMap();
		this.m_targetPortConstraints = this.m_graph.CreateEdgeMap();
		this.m_edges = this.m_graph.CreateEdgeMap();
		this.m_nodeIDs = this.m_graph.CreateNodeMap();
		this.m_parentNodeIDs = this.m_graph.CreateNodeMap();
		this.m_groupKeys = this.m_graph.CreateNodeMap();
		this.m_collapsed = this.m_graph.CreateNodeMap();
		this.m_routingRequired = this.m_graph.CreateNodeMap();
		this.m_insets = this.m_graph.CreateNodeMap();
		this.m_graph.AddDataProvider(PortConstraintKeys.SourcePortConstraintDpKey, this.m_sourcePortConstraints);
		this.m_graph.AddDataProvider(PortConstraintKeys.TargetPortConstraintDpKey, this.m_targetPortConstraints);
		this.m_graph.AddDataProvider(GroupingKeys.NodeIdDpKey, this.m_nodeIDs);
		this.m_graph.AddDataProvider(GroupingKeys.ParentNodeIdDpKey, this.m_parentNodeIDs);
		this.m_graph.AddDataProvider(GroupingKeys.GroupDpKey, this.m_groupKeys);
		this.m_graph.AddDataProvider(GroupingKeys.GroupNodeInsetsDpKey, this.m_insets);
		this.m_layouter = new IncrementalHierarchicLayouter();
		this.m_hider = new GraphHider(this.m_graph);
		this.m_routingStyle = "Orthogonal";
		// Changes the culture of the calling thread, not only this object: number formatting and
		// parsing on that thread follow en-GB from here on.
		Thread.CurrentThread.CurrentCulture = CultureInfo.CreateSpecificCulture("en-GB");
	}

	/// <summary>
	/// Releases every map created in the constructor; Dispose(true) calls it.
	/// </summary>
	private void disposeMaps()
	{
		this.m_graph.DisposeEdgeMap(this.m_sourcePortConstraints);
		this.m_graph.DisposeEdgeMap(this.m_targetPortConstraints);
		this.m_graph.DisposeEdgeMap(this.m_edges);
		this.m_graph.DisposeNodeMap(this.m_nodeIDs);
		this.m_graph.DisposeNodeMap(this.m_parentNodeIDs);
		this.m_graph.DisposeNodeMap(this.m_groupKeys);
		this.m_graph.DisposeNodeMap(this.m_insets);
		this.m_graph.DisposeNodeMap(this.m_collapsed);
		this.m_graph.DisposeNodeMap(this.m_routingRequired);
	}

	/// <summary>
	/// Registers a plain node of the given size. A nonempty i_parent must name a node added
	/// earlier, otherwise the parent lookup throws.
	/// </summary>
	public void addStation(string i_name, string i_parent, double i_width, double i_height)
	{
		// A duplicate name throws before the graph gets a node that no name reaches.
		if (this.m_nodes.ContainsKey(i_name))
		{
			throw new ArgumentException("A node named " + i_name + " exists already.", "i_name");
		}
		Node node = this.m_graph.CreateNode();
		this.m_graph.SetSize(node, new YDimension(i_width, i_height));
		this.m_nodes.Add(i_name, node);
		this.m_nodeIDs.Set(node, i_name);
		if (i_parent.Length > 0)
		{
			this.m_parentNodeIDs.Set(node, i_parent);
			// A parent that is not an expanded group hides the child at once, so a station added
			// into a collapsed subgraph stays out of layout until setCollapsed expands it.
			if (!this.m_groupKeys.GetBool(this.m_nodes[i_parent]))
			{
				this.m_hider.Hide(node);
			}
		}
	}

	/// <summary>
	/// Registers a subgraph as an expanded group node with fixed insets; the given size is stored
	/// as its collapsed size and also applied now. Unlike addStation it never hides the new node,
	/// and the parent need not exist yet because only its name is stored.
	/// </summary>
	public void addGraph(string i_name, string i_parent, double i_width, double i_height)
	{
		// A duplicate name throws before the graph gets a node that no name reaches.
		if (this.m_nodes.ContainsKey(i_name))
		{
			throw new ArgumentException("A node named " + i_name + " exists already.", "i_name");
		}
		Node node = this.m_graph.CreateNode();
		this.m_nodeIDs.Set(node, i_name);
		this.m_insets.Set(node, new Insets(40.0, 50.0, 30.0, 50.0));
		this.m_groupKeys.SetBool(node, true);
		this.m_collapsed.SetBool(node, false);
		this.m_routingRequired.SetBool(node, false);
		this.m_nodes.Add(i_name, node);
		this.m_subgraphs.Add(i_name, node);
		this.m_subgraphSizes.Add(node, new YPoint(i_width, i_height));
		this.m_graph.SetSize(node, this.m_subgraphSizes[node].X, this.m_subgraphSizes[node].Y);
		if (i_parent.Length > 0)
		{
			this.m_parentNodeIDs.Set(node, i_parent);
		}
	}

	/// <summary>
	/// Returns the node's upper-left corner and size in graph coordinates, as left by the last
	/// translation; unknown names give an empty rectangle.
	/// </summary>
	public Rectangle2D.Double getNode(string i_name)
	{
		Rectangle2D.Double rectangle = new Rectangle2D.Double();
		if (this.m_nodes.ContainsKey(i_name))
		{
			Node node = this.m_nodes[i_name];
			rectangle = new Rectangle2D.Double(this.m_graph.GetX(node), this.m_graph.GetY(node), this.m_graph.GetSize(node).Width, this.m_graph.GetSize(node).Height);
		}
		return rectangle;
	}

	/// <summary>
	/// A hidden node is no longer in m_graph, so only a visible node is removed from it, and yFiles
	/// drops its adjacent edges with it. Unknown names are ignored.
	/// </summary>
	public void removeNode(string i_name)
	{
		if (this.m_nodes.ContainsKey(i_name))
		{
			if (this.m_graph.Contains(this.m_nodes[i_name]))
			{
				this.m_graph.RemoveNode(this.m_nodes[i_name]);
			}
			this.m_nodes.Remove(i_name);
			this.m_subgraphs.Remove(i_name);
		}
	}

	/// <summary>
	/// Sets the upper-left corner; an unknown name throws.
	/// </summary>
	public void setNodePos(string i_name, double i_x, double i_y)
	{
		this.m_graph.SetLocation(this.m_nodes[i_name], new YPoint(i_x, i_y));
	}

	/// <summary>
	/// For a subgraph the size is stored as its collapsed size. The graph node itself is resized
	/// only when it is not an expanded group, so an expanded group keeps its current bounds until
	/// it is collapsed.
	/// </summary>
	public void setNodeSize(string i_name, double i_width, double i_height)
	{
		Node node = this.m_nodes[i_name];
		if (this.m_subgraphSizes.ContainsKey(node))
		{
			this.m_subgraphSizes[node] = new YPoint(i_width, i_height);
		}
		if (!this.m_groupKeys.GetBool(this.m_nodes[i_name]))
		{
			this.m_graph.SetSize(node, new YDimension(i_width, i_height));
		}
	}

	/// <summary>
	/// Parses "src.port;tgt.port" and creates the edge only when both nodes are known and visible;
	/// otherwise the name is queued once in m_lazyEdges. A name that already has an edge is left as
	/// it is.
	/// </summary>
	public void addChannel(string i_name)
	{
		string[] terms = i_name.Split(new char[]
		{
			';'
		});
		string[] sourceTerms = terms[0].Split(new char[]
		{
			'.'
		});
		string[] targetTerms = terms[1].Split(new char[]
		{
			'.'
		});
		if (this.m_nodes.ContainsKey(sourceTerms[0]) && this.m_nodes.ContainsKey(targetTerms[0]) && this.m_graph.Contains(this.m_nodes[sourceTerms[0]]) && this.m_graph.Contains(this.m_nodes[targetTerms[0]]))
		{
			if (!this.m_edgesMap.ContainsKey(i_name))
			{
				Edge edge = this.m_graph.CreateEdge(this.m_nodes[sourceTerms[0]], this.m_nodes[targetTerms[0]]);
				this.m_edges.Set(edge, i_name);
				this.m_edgesMap.Add(i_name, edge);
				this.m_sourcePortConstraints.Set(edge, PortConstraint.Create(PortSide.East, true));
				this.m_targetPortConstraints.Set(edge, PortConstraint.Create(PortSide.West, true));
				// Anchors sit 6 units outside the node's right (source) or left (target) border at
				// the port's offset from the center, so a station 80 wide gets the source point
				// (46, offset) relative to its center. Both port tables must already hold the
				// named ports, otherwise the lookup throws.
				double sourceDistance = this.m_graph.GetWidth(this.m_nodes[sourceTerms[0]]) * 0.5 + 6.0;
				double targetDistance = this.m_graph.GetWidth(this.m_nodes[targetTerms[0]]) * 0.5 + 6.0;
				this.m_graph.SetSourcePointRel(edge, new YPoint(sourceDistance, this.m_oportOffsets[sourceTerms[0]][sourceTerms[1]]));
				this.m_graph.SetTargetPointRel(edge, new YPoint(-targetDistance, this.m_iportOffsets[targetTerms[0]][targetTerms[1]]));
				// A retried channel that succeeds leaves the queue here.
				this.m_lazyEdges.Remove(i_name);
			}
		}
		else if (!this.m_lazyEdges.Contains(i_name))
		{
			this.m_lazyEdges.Add(i_name);
		}
	}

	/// <summary>
	/// Unknown names are ignored, and an edge that already went away with its node is only dropped
	/// from the maps.
	/// </summary>
	public void removeChannel(string i_name)
	{
		Edge edge = null;
		// A channel that still waits for an endpoint is dropped too, so layout() doesn't add it.
		this.m_lazyEdges.Remove(i_name);
		this.m_edgesMap.TryGetValue(i_name, out edge);
		if (edge != null)
		{
			if (this.m_graph.Contains(edge))
			{
				this.m_graph.RemoveEdge(edge);
			}
			this.m_edges.Set(edge, null);
			this.m_edgesMap.Remove(i_name);
		}
	}

	/// <summary>
	/// Runs a full hierarchic layout from left to right, then places and routes the connection
	/// proxies, moves the drawing so its bounding box starts at (0, 0), and stores the new
	/// connection paths.
	/// </summary>
	public void layout()
	{
		// Iterates over a copy because each successful addChannel removes its name from
		// m_lazyEdges.
		foreach (string lazyEdge in new List<string>(this.m_lazyEdges))
		{
			this.addChannel(lazyEdge);
		}
		this.m_layouter.LayoutMode = LayoutMode.FromScratch;
		if (this.m_routingStyle == "Orthogonal")
		{
			this.m_layouter.EdgeLayoutDescriptor.RoutingStyle.DefaultEdgeRoutingStyle = EdgeRoutingStyle.Orthogonal;
		}
		else if (this.m_routingStyle == "Octilinear")
		{
			this.m_layouter.EdgeLayoutDescriptor.RoutingStyle.DefaultEdgeRoutingStyle = EdgeRoutingStyle.Octilinear;
		}
		else
		{
			this.m_layouter.EdgeLayoutDescriptor.RoutingStyle.DefaultEdgeRoutingStyle = EdgeRoutingStyle.Polyline;
		}
		this.m_layouter.LayoutOrientation = LayoutOrientation.LeftToRight;
		this.m_layouter.RecursiveGroupLayering = false;
		this.m_layouter.AutomaticEdgeGrouping = true;
		this.m_layouter.DoLayout(this.m_graph);
		// These settings are applied after DoLayout, so the layering strategy takes effect from
		// the next call on.
		this.m_layouter.LayoutMode = LayoutMode.FromScratch;
		this.m_layouter.FromScratchLayeringStrategy = LayeringStrategy.HierarchicalTopmost;
		// Proxies are placed and routed before the translation, so the translation moves them
		// together with everything else.
		this.updateSubGraphConnections();
		Rectangle boundingBox = this.m_graph.GetBoundingBox();
		GraphTransformer.Translate(this.m_graph, -boundingBox.MinX, -boundingBox.MinY);
		// The keys are copied so the dictionary can be written while it is walked.
		foreach (string connection in new List<string>(this.m_connectionsIn.Keys))
		{
			if (!this.hasHiddenPart(connection) && this.m_edgesMap.ContainsKey(connection + "proxy1->" + connection + "proxy2"))
			{
				// Only connections whose endpoints are both known and visible have a current proxy
				// edge. Others keep the path from an earlier run.
				Edge edge = this.m_edgesMap[connection + "proxy1->" + connection + "proxy2"];
				this.m_connectionsIn[connection] = this.m_graph.GetPath(edge);
			}
		}
		foreach (string connection in new List<string>(this.m_connectionsOut.Keys))
		{
			if (!this.hasHiddenPart(connection) && this.m_edgesMap.ContainsKey(connection + "proxy1->" + connection + "proxy2"))
			{
				Edge edge = this.m_edgesMap[connection + "proxy1->" + connection + "proxy2"];
				this.m_connectionsOut[connection] = this.m_graph.GetPath(edge);
			}
		}
	}

	/// <summary>
	/// Rearranges only the nodes named in the ';'-separated list while the rest keep their
	/// positions. Every name must be known or the lookup throws; empty entries such as a trailing
	/// ';' are skipped.
	/// </summary>
	public void layoutNodes(string i_nodes)
	{
		string[] names = i_nodes.Split(new string[]
		{
			";"
		}, StringSplitOptions.RemoveEmptyEntries);
		PartialLayouter partialLayouter = new PartialLayouter();
		partialLayouter.ComponentAssignmentStrategy = ComponentAssignmentStrategy.Customized;
		switch (this.m_routingStyle)
		{
		case "Orthogonal":
			partialLayouter.EdgeRoutingStrategy = EdgeRoutingStrategy.Orthogonal;
			break;
		case "Octilinear":
			partialLayouter.EdgeRoutingStrategy = EdgeRoutingStrategy.Octilinear;
			break;
		// Modes other than the two named ones let the partial layouter pick the routing.
		default:
			partialLayouter.EdgeRoutingStrategy = EdgeRoutingStrategy.Automatic;
			break;
		}
		// The partial-node marks live in a temporary map registered only for this run and removed
		// afterwards.
		INodeMap partialNodes = this.m_graph.CreateNodeMap();
		this.m_graph.AddDataProvider(PartialLayouter.PartialNodesDpKey, partialNodes);
		for (int i = 0; i < names.Length; i++)
		{
			string name = names[i];
			partialNodes.Set(this.m_nodes[name], true);
		}
		partialLayouter.DoLayout(this.m_graph);
		this.m_graph.RemoveDataProvider(PartialLayouter.PartialNodesDpKey);
		this.m_graph.DisposeNodeMap(partialNodes);
		Rectangle boundingBox = this.m_graph.GetBoundingBox();
		GraphTransformer.Translate(this.m_graph, -boundingBox.MinX, -boundingBox.MinY);
		// Port offsets are refreshed after the move so that proxies follow the new positions, and
		// the connection paths are read again from the rerouted proxies.
		this.updateSubGraphConnections();
		// Same path refresh as in layout(), done over both path tables.
		foreach (Dictionary<string, YPointPath> connections in new Dictionary<string, YPointPath>[] { this.m_connectionsIn, this.m_connectionsOut })
		{
			foreach (string connection in new List<string>(connections.Keys))
			{
				if (!this.hasHiddenPart(connection) && this.m_edgesMap.ContainsKey(connection + "proxy1->" + connection + "proxy2"))
				{
					connections[connection] = this.m_graph.GetPath(this.m_edgesMap[connection + "proxy1->" + connection + "proxy2"]);
				}
			}
		}
	}

	/// <summary>
	/// Works for channel names and for proxy-edge keys; unknown names give an empty path.
	/// </summary>
	public YPointPath getEdge(string i_name)
	{
		YPointPath result = new YPointPath();
		if (this.m_edgesMap.ContainsKey(i_name))
		{
			Edge edge = this.m_edgesMap[i_name];
			result = this.m_graph.GetPath(edge);
		}
		return result;
	}

	/// <summary>
	/// i_ports has the form "in1;in2|out1;out2", and a string without '|' throws. Output ports are
	/// set before input ports; each call replaces the node's previous port list and re-anchors and
	/// reroutes its existing channels.
	/// </summary>
	public void setPorts(string i_nodeName, string i_ports)
	{
		string iports = i_ports.Split(new char[]
		{
			'|'
		})[0];
		string oports = i_ports.Split(new char[]
		{
			'|'
		})[1];
		this.setOPorts(i_nodeName, oports);
		this.setIPorts(i_nodeName, iports);
	}

	/// <summary>
	/// Reroutes one edge while all others stay in place, marking it in a temporary selection map.
	/// Every mode except "Orthogonal", "Octilinear" included, uses polyline routing here.
	/// </summary>
	private void routeEdge(Edge i_edge)
	{
		IEdgeMap edgeMap = this.m_graph.CreateEdgeMap();
		edgeMap.Set(i_edge, true);
		EdgeRouter edgeRouter = new EdgeRouter();
		this.m_graph.AddDataProvider(edgeRouter.SelectedEdgesDpKey, edgeMap);
		edgeRouter.PolylineRouting = (this.m_routingStyle != "Orthogonal");
		edgeRouter.SphereOfAction = SphereOfAction.RouteSelectedEdges;
		edgeRouter.Rerouting = true;
		edgeRouter.DoLayout(this.m_graph);
		this.m_graph.DisposeEdgeMap(edgeMap);
	}

	/// <summary>
	/// Unknown names are ignored.
	/// </summary>
	public void routeEdge(string i_name)
	{
		if (this.m_edgesMap.ContainsKey(i_name))
		{
			this.routeEdge(this.m_edgesMap[i_name]);
		}
	}

	/// <summary>
	/// Takes effect at the next layout or routing call; nothing is rerouted here.
	/// </summary>
	public void setMode(string i_mode)
	{
		this.m_routingStyle = i_mode;
	}

	/// <summary>
	/// Collapsing turns the subgraph into a plain node of its stored collapsed size, hides each
	/// direct child still in the graph and collapses child subgraphs recursively, so a whole branch
	/// disappears. Expanding unhides only the direct children with their adjacent edges; nested
	/// subgraphs stay collapsed and keep their own children hidden.
	/// </summary>
	public void setCollapsed(string i_name, [MarshalAs(UnmanagedType.U1)] bool i_collapse)
	{
		Node node = this.m_nodes[i_name];
		this.m_groupKeys.SetBool(node, !i_collapse);
		// Only a real change marks the group for rerouting in updateGroupEdges.
		if (this.m_collapsed.GetBool(node) != i_collapse)
		{
			this.m_collapsed.SetBool(node, i_collapse);
			this.m_routingRequired.SetBool(node, true);
		}
		if (i_collapse)
		{
			this.m_graph.SetSize(node, this.m_subgraphSizes[node].X, this.m_subgraphSizes[node].Y);
		}
		foreach (KeyValuePair<string, Node> keyValuePair in this.m_nodes)
		{
			// Children are matched by the parent name stored at creation. A child subgraph is
			// recognised by having any group flag, which stations added by addStation do not have.
			if (this.m_parentNodeIDs.Get(keyValuePair.Value) != null && this.m_parentNodeIDs.Get(keyValuePair.Value).ToString() == i_name)
			{
				if (i_collapse)
				{
					if (this.m_graph.Contains(keyValuePair.Value))
					{
						this.m_hider.Hide(keyValuePair.Value);
					}
					if (this.m_groupKeys.Get(keyValuePair.Value) != null)
					{
						this.setCollapsed(keyValuePair.Key, true);
					}
				}
				else
				{
					this.m_hider.UnhideNode(keyValuePair.Value, true);
				}
			}
		}
	}

	/// <summary>
	/// Refreshes every port-related position: collapsed subgraphs get evenly spaced port offsets
	/// for their current height, connection proxies are placed again, group channels are
	/// re-anchored, and all of those edges are rerouted in one EdgeRouter run. The port offsets are
	/// refreshed first because the connection updates read them.
	/// </summary>
	public void updateSubGraphConnections()
	{
		foreach (KeyValuePair<string, Node> keyValuePair in this.m_subgraphs)
		{
			this.updatePortOffsets(keyValuePair.Key, this.m_oportOffsets);
			this.updatePortOffsets(keyValuePair.Key, this.m_iportOffsets);
		}
		List<Edge> edges = this.updateInConnections();
		edges.AddRange(this.updateOutConnections());
		edges.AddRange(this.updateGroupEdges());
		this.routeEdges(edges);
	}

	/// <summary>
	/// Registers a connection name with an empty path; the proxy edge is created at the next
	/// updateSubGraphConnections. Adding the same name twice to the same side throws.
	/// </summary>
	public void addConnection(string i_name, [MarshalAs(UnmanagedType.U1)] bool i_in)
	{
		if (i_in)
		{
			this.m_connectionsIn.Add(i_name, new YPointPath());
			return;
		}
		this.m_connectionsOut.Add(i_name, new YPointPath());
	}

	public void removeConnection(string i_name)
	{
		this.m_connectionsIn.Remove(i_name);
		this.m_connectionsOut.Remove(i_name);
	}

	/// <summary>
	/// Converts center-relative offsets into distances from the node's top: height 100 and offset
	/// -15 give 35. Results are written into the caller's dictionaries, overwriting equal keys, and
	/// the node must have ports set or the lookup throws.
	/// </summary>
	public void getPortOffsets(string i_node, Dictionary<string, double> o_oPorts, Dictionary<string, double> o_iPorts)
	{
		double halfHeight = this.m_graph.GetHeight(this.m_nodes[i_node]) * 0.5;
		foreach (KeyValuePair<string, double> port in this.m_iportOffsets[i_node])
		{
			o_iPorts[port.Key] = port.Value + halfHeight;
		}
		foreach (KeyValuePair<string, double> port in this.m_oportOffsets[i_node])
		{
			o_oPorts[port.Key] = port.Value + halfHeight;
		}
	}

	/// <summary>
	/// Returns the path stored by the last layout or routing, or an empty path for an unknown name.
	/// </summary>
	public YPointPath getConnectionPath(string i_edge, [MarshalAs(UnmanagedType.U1)] bool i_in)
	{
		YPointPath result = new YPointPath();
		if (i_in && this.m_connectionsIn.ContainsKey(i_edge))
		{
			result = this.m_connectionsIn[i_edge];
		}
		else if (this.m_connectionsOut.ContainsKey(i_edge))
		{
			result = this.m_connectionsOut[i_edge];
		}
		return result;
	}

	/// <summary>
	/// Places the proxy edge of a connection from a subgraph's input port to an inner node's input
	/// port: the source proxy sits on the subgraph's left border and the target proxy on the inner
	/// node's left border. Returns null when either node is unknown; the proxy edge is created on
	/// first use and reused afterwards.
	/// </summary>
	public Edge updateInConnection(string i_connection, [MarshalAs(UnmanagedType.U1)] bool i_reset, [MarshalAs(UnmanagedType.U1)] bool i_route)
	{
		string[] terms = i_connection.Split(new char[]
		{
			';'
		});
		string[] sourceTerms = terms[0].Split(new char[]
		{
			'.'
		});
		string[] targetTerms = terms[1].Split(new char[]
		{
			'.'
		});
		Edge result;
		if (this.m_nodes.ContainsKey(sourceTerms[0]) && this.m_nodes.ContainsKey(targetTerms[0]))
		{
			Node source = this.m_nodes[sourceTerms[0]];
			Node target = this.m_nodes[targetTerms[0]];
			Node sourceProxy;
			Node targetProxy;
			if (this.m_edgesMap.ContainsKey(i_connection + "proxy1->" + i_connection + "proxy2"))
			{
				result = this.m_edgesMap[i_connection + "proxy1->" + i_connection + "proxy2"];
				sourceProxy = result.Source;
				targetProxy = result.Target;
			}
			else
			{
				sourceProxy = this.m_graph.CreateNode();
				this.m_nodeIDs.Set(sourceProxy, i_connection + "proxy1");
				this.m_graph.SetSize(sourceProxy, 1.0, 1.0);
				targetProxy = this.m_graph.CreateNode();
				this.m_nodeIDs.Set(targetProxy, i_connection + "proxy2");
				this.m_graph.SetSize(targetProxy, 1.0, 1.0);
				result = this.m_graph.CreateEdge(sourceProxy, targetProxy);
				this.m_edgesMap.Add(i_connection + "proxy1->" + i_connection + "proxy2", result);
				this.m_sourcePortConstraints.Set(result, PortConstraint.Create(PortSide.East, true));
				this.m_targetPortConstraints.Set(result, PortConstraint.Create(PortSide.West, true));
				// The proxies are 1×1 and placed by their upper-left corner, so with these points
				// the edge starts 8 units right of the subgraph's left border and ends 6 units
				// left of the inner node's border, the same gap used for channels; the y values
				// land on the proxies' top edge.
				this.m_graph.SetSourcePointRel(result, new YPoint(7.5, -0.5));
				this.m_graph.SetTargetPointRel(result, new YPoint(-6.5, -0.5));
				this.m_parentNodeIDs.Set(sourceProxy, source);
				this.m_parentNodeIDs.Set(targetProxy, source);
			}
			double targetX = this.m_graph.GetX(target);
			// The target proxy's y is the inner port's absolute position: its offset plus the
			// inner node's center.
			double targetY = this.m_iportOffsets[targetTerms[0]][targetTerms[1]] + this.m_graph.GetCenterY(target);
			this.m_graph.SetLocation(targetProxy, new YPoint(targetX, targetY));
			if (i_reset)
			{
				List<double> offsets = new List<double>();
				foreach (double item in this.m_iportOffsets[sourceTerms[0]].Values)
				{
					offsets.Add(item);
				}
				double sourceCenterY = this.m_graph.GetCenterY(source);
				double targetCenterY = this.m_graph.GetCenterY(target);
				// With i_reset the subgraph's port offset is recomputed so the border port lines
				// up with the inner port. Example: inner offset -15, inner center 200 and subgraph
				// center 150 give 35.
				double offset = this.m_iportOffsets[targetTerms[0]][targetTerms[1]] + (targetCenterY - sourceCenterY);
				int step = 0;
				int sign = -1;
				int i = 0;
				// The candidate offset + sign * step is tried as offset, +1, -1, +2, -2 and so on
				// until it is at least 10 away from the current existing port, taking the existing
				// ports one by one in list order. With offset 30 and one port at 25 the search
				// ends at 35.
				if (0 < offsets.Count)
				{
					do
					{
						if (Math.Abs(offset - offsets[i] + sign * step) < 10.0)
						{
							do
							{
								if (-1 == sign)
								{
									sign = 1;
									step++;
								}
								else
								{
									sign = -1;
								}
							}
							while (Math.Abs(offset - offsets[i] + sign * step) < 10.0);
						}
						i++;
					}
					while (i < offsets.Count);
				}
				this.m_iportOffsets[sourceTerms[0]][sourceTerms[1]] = sign * step + offset;
			}
			double sourceX = this.m_graph.GetX(source);
			// Without i_reset the stored port offset is used as is, which updateInConnections
			// relies on for every connection after the first from the same border port.
			double sourceY = this.m_iportOffsets[sourceTerms[0]][sourceTerms[1]] + this.m_graph.GetCenterY(source);
			this.m_graph.SetLocation(sourceProxy, new YPoint(sourceX, sourceY));
			// Without i_route the caller collects the edge and routes it in a batch.
			if (i_route)
			{
				this.routeEdge(result);
				this.m_connectionsIn[i_connection] = this.m_graph.GetPath(result);
			}
			return result;
		}
		return null;
	}

	/// <summary>
	/// Mirror of updateInConnection for an inner node's output port feeding a subgraph's output
	/// port: the source proxy sits on the inner node's right border, the target proxy on the
	/// subgraph's right border, and i_reset recomputes the subgraph's offset with the same ±1
	/// search against its other output ports.
	/// </summary>
	public Edge updateOutConnection(string i_connection, [MarshalAs(UnmanagedType.U1)] bool i_reset, [MarshalAs(UnmanagedType.U1)] bool i_route)
	{
		string[] terms = i_connection.Split(new char[]
		{
			';'
		});
		string[] sourceTerms = terms[0].Split(new char[]
		{
			'.'
		});
		string[] targetTerms = terms[1].Split(new char[]
		{
			'.'
		});
		Edge result;
		if (this.m_nodes.ContainsKey(sourceTerms[0]) && this.m_nodes.ContainsKey(targetTerms[0]))
		{
			Node source = this.m_nodes[sourceTerms[0]];
			Node target = this.m_nodes[targetTerms[0]];
			Node sourceProxy;
			Node targetProxy;
			if (this.m_edgesMap.ContainsKey(i_connection + "proxy1->" + i_connection + "proxy2"))
			{
				result = this.m_edgesMap[i_connection + "proxy1->" + i_connection + "proxy2"];
				sourceProxy = result.Source;
				targetProxy = result.Target;
			}
			else
			{
				sourceProxy = this.m_graph.CreateNode();
				targetProxy = this.m_graph.CreateNode();
				this.m_nodeIDs.Set(sourceProxy, i_connection + "proxy1");
				this.m_nodeIDs.Set(targetProxy, i_connection + "proxy2");
				this.m_graph.SetSize(sourceProxy, 1.0, 1.0);
				this.m_graph.SetSize(targetProxy, 1.0, 1.0);
				result = this.m_graph.CreateEdge(sourceProxy, targetProxy);
				this.m_edgesMap.Add(i_connection + "proxy1->" + i_connection + "proxy2", result);
				this.m_sourcePortConstraints.Set(result, PortConstraint.Create(PortSide.East, true));
				this.m_targetPortConstraints.Set(result, PortConstraint.Create(PortSide.West, true));
				// Here the edge starts 6 units right of the inner node's border and ends 8 units
				// left of the subgraph's right border.
				this.m_graph.SetSourcePointRel(result, new YPoint(5.5, -0.5));
				this.m_graph.SetTargetPointRel(result, new YPoint(-8.5, -0.5));
				this.m_parentNodeIDs.Set(sourceProxy, target);
				this.m_parentNodeIDs.Set(targetProxy, target);
			}
			double sourceX = this.m_graph.GetX(source) + this.m_graph.GetWidth(source);
			double sourceY = this.m_oportOffsets[sourceTerms[0]][sourceTerms[1]] + this.m_graph.GetCenterY(source);
			this.m_graph.SetLocation(sourceProxy, new YPoint(sourceX, sourceY));
			// Both centers are read before the reset because the target proxy's y below also needs
			// the subgraph's center.
			double sourceCenterY = this.m_graph.GetCenterY(source);
			double targetCenterY = this.m_graph.GetCenterY(target);
			if (i_reset)
			{
				List<double> offsets = new List<double>();
				foreach (double item in this.m_oportOffsets[targetTerms[0]].Values)
				{
					offsets.Add(item);
				}
				// Example: inner offset 5 at center 300 and subgraph center 250 give a border
				// offset of 55.
				double offset = this.m_oportOffsets[sourceTerms[0]][sourceTerms[1]] + (sourceCenterY - targetCenterY);
				int step = 0;
				int sign = -1;
				int i = 0;
				if (0 < offsets.Count)
				{
					do
					{
						if (Math.Abs(offset - offsets[i] + sign * step) < 10.0)
						{
							do
							{
								if (-1 == sign)
								{
									sign = 1;
									step++;
								}
								else
								{
									sign = -1;
								}
							}
							while (Math.Abs(offset - offsets[i] + sign * step) < 10.0);
						}
						i++;
					}
					while (i < offsets.Count);
				}
				this.m_oportOffsets[targetTerms[0]][targetTerms[1]] = sign * step + offset;
			}
			double targetX = this.m_graph.GetX(target) + this.m_graph.GetWidth(target);
			double targetY = this.m_oportOffsets[targetTerms[0]][targetTerms[1]] + targetCenterY;
			this.m_graph.SetLocation(targetProxy, new YPoint(targetX, targetY));
			if (i_route)
			{
				this.routeEdge(result);
				this.m_connectionsOut[i_connection] = this.m_graph.GetPath(result);
			}
			return result;
		}
		return null;
	}

	/// <summary>
	/// Moves every name-keyed entry from i_oldName to i_newName: the node tables, children's parent
	/// IDs, channel and proxy keys, connection paths, queued channels and port tables. The old name
	/// must have ports set, or the final lookups throw.
	/// </summary>
	public void renameNode(string i_oldName, string i_newName)
	{
		Node node = this.m_nodes[i_oldName];
		this.m_nodes.Remove(i_oldName);
		this.m_nodes.Add(i_newName, node);
		this.m_nodeIDs.Set(node, i_newName);
		if (this.m_subgraphs.Remove(i_oldName))
		{
			this.m_subgraphs.Add(i_newName, node);
		}
		foreach (Node child in this.m_nodes.Values)
		{
			if (i_oldName.Equals(this.m_parentNodeIDs.Get(child)))
			{
				this.m_parentNodeIDs.Set(child, i_newName);
			}
		}
		// A node name stands at the start of a key, after ';' or after "->", and is followed by
		// '.'; only such whole names are renamed. Proxy node IDs are not updated.
		string pattern = "(?<=^|;|->)" + Regex.Escape(i_oldName) + "(?=\\.)";
		// Renames are gathered first because m_edgesMap can't change while it is enumerated.
		List<KeyValuePair<string, string>> renamed = new List<KeyValuePair<string, string>>();
		foreach (KeyValuePair<string, Edge> keyValuePair in this.m_edgesMap)
		{
			if (Regex.IsMatch(keyValuePair.Key, pattern))
			{
				// A MatchEvaluator is used so the new name is inserted literally, even if it
				// contains '$'.
				renamed.Add(new KeyValuePair<string, string>(keyValuePair.Key, Regex.Replace(keyValuePair.Key, pattern, (Match match) => i_newName)));
			}
		}
		foreach (KeyValuePair<string, string> rename in renamed)
		{
			Edge edge = this.m_edgesMap[rename.Key];
			this.m_edgesMap.Remove(rename.Key);
			this.m_edgesMap.Add(rename.Value, edge);
			// Only channel edges carry a name in m_edges; proxy edges return null and are skipped.
			if (this.m_edges.Get(edge) != null)
			{
				this.m_edges.Set(edge, rename.Value);
			}
		}
		foreach (Dictionary<string, YPointPath> connections in new Dictionary<string, YPointPath>[] { this.m_connectionsIn, this.m_connectionsOut })
		{
			foreach (string connection in new List<string>(connections.Keys))
			{
				if (Regex.IsMatch(connection, pattern))
				{
					YPointPath path = connections[connection];
					connections.Remove(connection);
					connections.Add(Regex.Replace(connection, pattern, (Match match) => i_newName), path);
				}
			}
		}
		for (int i = 0; i < this.m_lazyEdges.Count; i++)
		{
			this.m_lazyEdges[i] = Regex.Replace(this.m_lazyEdges[i], pattern, (Match match) => i_newName);
		}
		Dictionary<string, double> oportOffsets = this.m_oportOffsets[i_oldName];
		Dictionary<string, double> iportOffsets = this.m_iportOffsets[i_oldName];
		this.m_oportOffsets.Remove(i_oldName);
		this.m_iportOffsets.Remove(i_oldName);
		this.m_oportOffsets.Add(i_newName, oportOffsets);
		this.m_iportOffsets.Add(i_newName, iportOffsets);
	}

	/// <summary>
	/// Rebuilds a node's output-port table: ports get offsets from its center starting 35 below its
	/// top and spaced 20 apart, so a node 100 high gets -15, 5, 25. An unknown node still gets an
	/// empty table. Each outgoing channel whose port is listed is re-anchored and rerouted one at a
	/// time.
	/// </summary>
	private void setOPorts(string i_nodeName, string i_ports)
	{
		string[] ports = i_ports.Split(new string[]
		{
			";"
		}, StringSplitOptions.RemoveEmptyEntries);
		this.m_oportOffsets[i_nodeName] = new Dictionary<string, double>();
		if (this.m_nodes.ContainsKey(i_nodeName))
		{
			Node node = this.m_nodes[i_nodeName];
			double height = this.m_graph.GetHeight(node);
			double width = this.m_graph.GetWidth(node);
			double offset = 35.0 - height * 0.5;
			int i = 0;
			if (0 < ports.Length)
			{
				do
				{
					this.m_oportOffsets[i_nodeName].Add(ports[i], offset);
					offset += 20.0;
					i++;
				}
				while (i < ports.Length);
			}
			IEdgeCursor outEdgeCursor = node.GetOutEdgeCursor();
			if (outEdgeCursor.Ok)
			{
				do
				{
					// Out edges of stations and subgraphs are channels, so the name comes from
					// m_edges; a port name no longer listed leaves that channel's anchor
					// unchanged.
					string[] sourceTerms = ((string)this.m_edges.Get(outEdgeCursor.Edge)).Split(new char[]
					{
						';'
					})[0].Split(new char[]
					{
						'.'
					});
					if (this.m_oportOffsets.ContainsKey(sourceTerms[0]) && this.m_oportOffsets[sourceTerms[0]].ContainsKey(sourceTerms[1]))
					{
						this.m_graph.SetSourcePointRel(outEdgeCursor.Edge, new YPoint(width * 0.5 + 6.0, this.m_oportOffsets[sourceTerms[0]][sourceTerms[1]]));
						this.routeEdge(outEdgeCursor.Edge);
					}
					outEdgeCursor.Next();
				}
				while (outEdgeCursor.Ok);
			}
		}
	}

	/// <summary>
	/// Same as setOPorts for input ports and incoming channels, which are anchored 6 units left of
	/// the node's left border.
	/// </summary>
	private void setIPorts(string i_nodeName, string i_ports)
	{
		string[] ports = i_ports.Split(new string[]
		{
			";"
		}, StringSplitOptions.RemoveEmptyEntries);
		this.m_iportOffsets[i_nodeName] = new Dictionary<string, double>();
		if (this.m_nodes.ContainsKey(i_nodeName))
		{
			Node node = this.m_nodes[i_nodeName];
			double height = this.m_graph.GetHeight(node);
			double width = this.m_graph.GetWidth(node);
			double offset = 35.0 - height * 0.5;
			int i = 0;
			if (0 < ports.Length)
			{
				do
				{
					this.m_iportOffsets[i_nodeName].Add(ports[i], offset);
					offset += 20.0;
					i++;
				}
				while (i < ports.Length);
			}
			IEdgeCursor inEdgeCursor = node.GetInEdgeCursor();
			if (inEdgeCursor.Ok)
			{
				double targetX = width * -0.5 - 6.0;
				do
				{
					string[] targetTerms = ((string)this.m_edges.Get(inEdgeCursor.Edge)).Split(new char[]
					{
						';'
					})[1].Split(new char[]
					{
						'.'
					});
					if (this.m_iportOffsets.ContainsKey(targetTerms[0]) && this.m_iportOffsets[targetTerms[0]].ContainsKey(targetTerms[1]))
					{
						this.m_graph.SetTargetPointRel(inEdgeCursor.Edge, new YPoint(targetX, this.m_iportOffsets[targetTerms[0]][targetTerms[1]]));
						this.routeEdge(inEdgeCursor.Edge);
					}
					inEdgeCursor.Next();
				}
				while (inEdgeCursor.Ok);
			}
		}
	}

	/// <summary>
	/// Routes a batch in one EdgeRouter run with the same settings as routeEdge; null entries from
	/// connections with an unknown node are skipped, and an empty list runs nothing.
	/// </summary>
	private void routeEdges(List<Edge> i_edges)
	{
		if (i_edges.Count > 0)
		{
			IEdgeMap edgeMap = this.m_graph.CreateEdgeMap();
			foreach (Edge edge in i_edges)
			{
				if (edge != null)
				{
					edgeMap.Set(edge, true);
				}
			}
			EdgeRouter edgeRouter = new EdgeRouter();
			this.m_graph.AddDataProvider(edgeRouter.SelectedEdgesDpKey, edgeMap);
			edgeRouter.PolylineRouting = (this.m_routingStyle != "Orthogonal");
			edgeRouter.SphereOfAction = SphereOfAction.RouteSelectedEdges;
			edgeRouter.Rerouting = true;
			edgeRouter.DoLayout(this.m_graph);
			this.m_graph.DisposeEdgeMap(edgeMap);
		}
	}

	/// <summary>
	/// Input-port tables of expanded groups are emptied first, so their border ports come only from
	/// this pass's connections. Connections with a hidden endpoint are skipped and keep their old
	/// path. The first connection from each border port recomputes its offset and later ones reuse
	/// it: "G.a;X.i" then "G.a;Y.i" share the offset set for X.i.
	/// </summary>
	private List<Edge> updateInConnections()
	{
		List<string> groups = new List<string>();
		foreach (string name in this.m_iportOffsets.Keys)
		{
			if (this.m_nodes.ContainsKey(name) && this.m_groupKeys.GetBool(this.m_nodes[name]))
			{
				groups.Add(name);
			}
		}
		foreach (string group in groups)
		{
			this.m_iportOffsets[group] = new Dictionary<string, double>();
		}
		List<string> resetPorts = new List<string>();
		List<Edge> edges = new List<Edge>();
		foreach (string connection in new List<string>(this.m_connectionsIn.Keys))
		{
			if (!this.hasHiddenPart(connection))
			{
				bool reset = !resetPorts.Contains(connection.Split(new char[]
				{
					';'
				})[0]);
				edges.Add(this.updateInConnection(connection, reset, false));
				resetPorts.Add(connection.Split(new char[]
				{
					';'
				})[0]);
			}
		}
		return edges;
	}

	/// <summary>
	/// Mirror for output ports; here the border port is the target part, so the reset is keyed on
	/// terms[1].
	/// </summary>
	private List<Edge> updateOutConnections()
	{
		List<string> groups = new List<string>();
		foreach (string name in this.m_oportOffsets.Keys)
		{
			if (this.m_nodes.ContainsKey(name) && this.m_groupKeys.GetBool(this.m_nodes[name]))
			{
				groups.Add(name);
			}
		}
		foreach (string group in groups)
		{
			this.m_oportOffsets[group] = new Dictionary<string, double>();
		}
		List<string> resetPorts = new List<string>();
		List<Edge> edges = new List<Edge>();
		foreach (string connection in new List<string>(this.m_connectionsOut.Keys))
		{
			if (!this.hasHiddenPart(connection))
			{
				bool reset = !resetPorts.Contains(connection.Split(new char[]
				{
					';'
				})[1]);
				edges.Add(this.updateOutConnection(connection, reset, false));
				resetPorts.Add(connection.Split(new char[]
				{
					';'
				})[1]);
			}
		}
		return edges;
	}

	/// <summary>
	/// Collects for rerouting the channels of each expanded subgraph, and of a collapsed one once
	/// after its state changed. Each anchor is moved to the group's current width and its port
	/// offset when the port is known; edges whose port is missing are still rerouted.
	/// </summary>
	private List<Edge> updateGroupEdges()
	{
		List<Edge> edges = new List<Edge>();
		foreach (KeyValuePair<string, Node> keyValuePair in this.m_subgraphs)
		{
			if (this.m_routingRequired.GetBool(keyValuePair.Value) || this.m_groupKeys.GetBool(keyValuePair.Value))
			{
				this.m_routingRequired.SetBool(keyValuePair.Value, false);
				double width = this.m_graph.GetWidth(keyValuePair.Value);
				IEdgeCursor inEdgeCursor = keyValuePair.Value.GetInEdgeCursor();
				if (inEdgeCursor.Ok)
				{
					do
					{
						string[] targetTerms = this.m_edges.Get(inEdgeCursor.Edge).ToString().Split(new char[]
						{
							';'
						})[1].Split(new char[]
						{
							'.'
						});
						if (this.m_iportOffsets.ContainsKey(targetTerms[0]) && this.m_iportOffsets[targetTerms[0]].ContainsKey(targetTerms[1]))
						{
							this.m_graph.SetTargetPointRel(inEdgeCursor.Edge, new YPoint(width * -0.5 - 6.0, this.m_iportOffsets[targetTerms[0]][targetTerms[1]]));
						}
						edges.Add(inEdgeCursor.Edge);
						inEdgeCursor.Next();
					}
					while (inEdgeCursor.Ok);
				}
				IEdgeCursor outEdgeCursor = keyValuePair.Value.GetOutEdgeCursor();
				if (outEdgeCursor.Ok)
				{
					do
					{
						string[] sourceTerms = ((string)this.m_edges.Get(outEdgeCursor.Edge)).Split(new char[]
						{
							';'
						})[0].Split(new char[]
						{
							'.'
						});
						if (this.m_oportOffsets.ContainsKey(sourceTerms[0]) && this.m_oportOffsets[sourceTerms[0]].ContainsKey(sourceTerms[1]))
						{
							this.m_graph.SetSourcePointRel(outEdgeCursor.Edge, new YPoint(width * 0.5 + 6.0, this.m_oportOffsets[sourceTerms[0]][sourceTerms[1]]));
						}
						edges.Add(outEdgeCursor.Edge);
						outEdgeCursor.Next();
					}
					while (outEdgeCursor.Ok);
				}
			}
		}
		return edges;
	}

	/// <summary>
	/// Runs only for nodes that aren't expanded groups: keeps the port names but respaces them from
	/// 35 below the top, 20 apart, for the current height, so a collapsed subgraph's ports follow
	/// its collapsed size. io_ports must already hold the node, or the lookup throws.
	/// </summary>
	private void updatePortOffsets(string i_node, Dictionary<string, Dictionary<string, double>> io_ports)
	{
		if (!this.m_groupKeys.GetBool(this.m_nodes[i_node]))
		{
			double offset = 35.0 - this.m_graph.GetHeight(this.m_nodes[i_node]) * 0.5;
			Dictionary<string, double> offsets = new Dictionary<string, double>();
			foreach (string key in io_ports[i_node].Keys)
			{
				offsets[key] = offset;
				offset += 20.0;
			}
			io_ports[i_node] = offsets;
		}
	}

	/// <summary>
	/// True when the source or target node of a "src.port;tgt.port" name is currently hidden, found
	/// by walking the hider's hidden nodes; a name with an unknown node gives false.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	private bool hasHiddenPart(string i_connection)
	{
		bool result = false;
		string[] terms = i_connection.Split(new char[]
		{
			';'
		});
		string[] sourceTerms = terms[0].Split(new char[]
		{
			'.'
		});
		string[] targetTerms = terms[1].Split(new char[]
		{
			'.'
		});
		if (this.m_nodes.ContainsKey(sourceTerms[0]) && this.m_nodes.ContainsKey(targetTerms[0]))
		{
			Node source = this.m_nodes[sourceTerms[0]];
			Node target = this.m_nodes[targetTerms[0]];
			INodeCursor nodeCursor = this.m_hider.HiddenNodes();
			if (nodeCursor.Ok)
			{
				while (!result)
				{
					if (nodeCursor.Node != source && nodeCursor.Node != target)
					{
						nodeCursor.Next();
					}
					else
					{
						result = true;
					}
					if (!nodeCursor.Ok)
					{
						break;
					}
				}
			}
		}
		return result;
	}

	/// <summary>
	/// Only the disposing path releases the maps; with disposing false nothing happens.
	/// </summary>
	protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
	{
		if (disposing)
		{
			this.disposeMaps();
		}
	}

	public void Dispose()
	{
		this.Dispose(true);
		GC.SuppressFinalize(this);
	}
}
