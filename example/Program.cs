// Lays out a small dataflow diagram and a simple graph as a host would, and prints the boxes and paths.
using System;
using System.Linq;
using yWorks.yFiles.Algorithms.Geometry;
using yWorks.yFiles.Util.Geom;

// The format "0.#" keeps at most one decimal and drops a trailing zero, so 40 prints as "40" and
// 12.34 as "12.3".
static string Box(Rectangle2D.Double box) => $"x={box.X:0.#} y={box.Y:0.#} w={box.Width:0.#} h={box.Height:0.#}";
// Lists the path's points, first end to last, as space-separated (x,y) pairs.
static string Path(YPointPath path) => string.Join(" ", path.Points.Select(point => $"({point.X:0.#},{point.Y:0.#})"));

YFilesDataflowWrapperManaged dataflow = new YFilesDataflowWrapperManaged();
dataflow.setMode("Orthogonal");
// The second argument names the enclosing group; the tests nest a station by passing a group name
// there.
dataflow.addStation("reader", "", 100.0, 80.0);
// Inputs go before the bar and outputs after it, separated by semicolons, so the reader has no
// input and one output, rows.
dataflow.setPorts("reader", "|rows");
dataflow.addStation("filter", "", 100.0, 80.0);
dataflow.setPorts("filter", "rows|kept;dropped");
dataflow.addStation("writer", "", 100.0, 100.0);
dataflow.setPorts("writer", "kept;dropped|");
// A channel key is source station.output, a semicolon, then target station.input; getEdge below
// reads the path back by the same key.
dataflow.addChannel("reader.rows;filter.rows");
dataflow.addChannel("filter.kept;writer.kept");
dataflow.addChannel("filter.dropped;writer.dropped");
dataflow.layout();
Console.WriteLine("Dataflow stations:");
foreach (string station in new[] { "reader", "filter", "writer" })
{
	Console.WriteLine($"  {station}: {Box(dataflow.getNode(station))}");
}
Console.WriteLine("Dataflow channels:");
foreach (string channel in new[] { "reader.rows;filter.rows", "filter.kept;writer.kept", "filter.dropped;writer.dropped" })
{
	Console.WriteLine($"  {channel}: {Path(dataflow.getEdge(channel))}");
}

YFilesSimpleWrapperManaged simple = YFilesSimpleWrapperManaged.instance;
foreach (string node in new[] { "a", "b", "c" })
{
	simple.addNode(node);
}
simple.addEdge("a;b");
simple.addEdge("a;c");
simple.addEdge("b;c");
simple.layout();
Console.WriteLine("Simple nodes:");
foreach (string node in new[] { "a", "b", "c" })
{
	Console.WriteLine($"  {node}: {Box(simple.getNode(node))}");
}
Console.WriteLine("Simple edges:");
foreach (string edge in new[] { "a;b", "a;c", "b;c" })
{
	Console.WriteLine($"  {edge}: {Path(simple.getEdge(edge))}");
}
