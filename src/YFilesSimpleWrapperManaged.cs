/// <summary>
/// Builds a graph from named nodes and edges, lays it out left to right in layers, then reads back
/// node rectangles and edge paths. Nodes are found by name in a dictionary, and each name is also
/// stored against its node in a map owned by the graph. Edges are keyed by a "source;target"
/// string, so both nodes must be added before the edge that joins them. Results from getNode and
/// getEdge reflect the positions of the most recent layout call.
/// </summary>
public class YFilesSimpleWrapperManaged {
    private yWorks.yFiles.Layout.DefaultLayoutGraph m_graph;
 
    private yWorks.yFiles.Layout.Hierarchic.IncrementalHierarchicLayouter m_layouter;
 
    private readonly System.Collections.Generic.Dictionary<string, yWorks.yFiles.Algorithms.Node> m_nodes = new System.Collections.Generic.Dictionary<string, yWorks.yFiles.Algorithms.Node>();
 
    private yWorks.yFiles.Algorithms.INodeMap m_nodeIDs;
 
    private System.Collections.Generic.Dictionary<string, yWorks.yFiles.Algorithms.Edge> m_edgesMap;
 
    /// <summary>
    /// One shared instance; a separately constructed object keeps its own independent graph.
    /// </summary>
    public static readonly YFilesSimpleWrapperManaged instance = new YFilesSimpleWrapperManaged();
 
    public YFilesSimpleWrapperManaged() {
        this.m_graph = new yWorks.yFiles.Layout.DefaultLayoutGraph();
        this.m_layouter = new yWorks.yFiles.Layout.Hierarchic.IncrementalHierarchicLayouter();
        this.m_nodeIDs = this.m_graph.CreateNodeMap();
        this.m_edgesMap = new System.Collections.Generic.Dictionary<string, yWorks.yFiles.Algorithms.Edge>();
    }
 
    public void addNode(string i_name) {
        // A duplicate name throws before the graph gets a node that no name reaches.
        if (this.m_nodes.ContainsKey(i_name)) {
            throw new System.ArgumentException("A node named " + i_name + " exists already.", "i_name");
        }
        yWorks.yFiles.Algorithms.Node v = this.m_graph.CreateNode();
        // Every new node starts at 60 by 40 until setNodeSize changes it.
        this.m_graph.SetSize(v, new yWorks.yFiles.Algorithms.Geometry.YDimension(60d, 40d));
        this.m_nodeIDs.Set(v, i_name);
        this.m_nodes.Add(i_name, v);
    }
 
    public yWorks.yFiles.Util.Geom.Rectangle2D.Double getNode(string i_name) {
        // An unknown name throws KeyNotFoundException.
        yWorks.yFiles.Algorithms.Node v = this.m_nodes[i_name];
        return new yWorks.yFiles.Util.Geom.Rectangle2D.Double(this.m_graph.GetX(v), this.m_graph.GetY(v), this.m_graph.GetSize(v).Width, this.m_graph.GetSize(v).Height);
    }
 
    public void setNodeSize(string i_name, double i_width, double i_height) {
        yWorks.yFiles.Algorithms.Node v = this.m_nodes[i_name];
        this.m_graph.SetSize(v, i_width, i_height);
    }
 
    public void addEdge(string i_name) {
        // The name must read "source;target": "A;B" joins node A to node B; without a semicolon,
        // terms[1] throws IndexOutOfRangeException.
        string[] terms = i_name.Split(';');
        string sourceName = terms[0];
        string targetName = terms[1];
        // Missing endpoints throw here, before the duplicate check, so nothing is created.
        yWorks.yFiles.Algorithms.Node source = this.m_nodes[sourceName];
        yWorks.yFiles.Algorithms.Node target = this.m_nodes[targetName];
        if (this.m_edgesMap.ContainsKey(i_name)) {
            throw new System.ArgumentException("An edge named " + i_name + " exists already.", "i_name");
        }
        yWorks.yFiles.Algorithms.Edge edge = this.m_graph.CreateEdge(source, target);
        this.m_edgesMap.Add(i_name, edge);
    }
 
    public void layout() {
        this.m_layouter.LayoutMode = yWorks.yFiles.Layout.Hierarchic.LayoutMode.Incremental;
        this.m_layouter.RecursiveGroupLayering = true;
        this.m_layouter.EdgeLayoutDescriptor.RoutingStyle.DefaultEdgeRoutingStyle = yWorks.yFiles.Layout.Hierarchic.Incremental.EdgeRoutingStyle.Polyline;
        this.m_layouter.LayoutOrientation = yWorks.yFiles.Layout.LayoutOrientation.LeftToRight;
        this.m_layouter.IntegratedEdgeLabeling = false;
        this.m_layouter.CompactGroups = false;
        // Writes new coordinates and edge routes into m_graph, which getNode and getEdge then
        // read.
        this.m_layouter.DoLayout(this.m_graph);
    }
 
    public yWorks.yFiles.Algorithms.Geometry.YPointPath getEdge(string i_name) {
        yWorks.yFiles.Algorithms.Edge edge = this.m_edgesMap[i_name];
        return this.m_graph.GetPath(edge);
    }
 
}
