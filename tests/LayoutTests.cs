/*
 * Checks the results of two layout wrappers with xUnit, using helpers that the tests in this file
 * and PartialLayoutTests share. The simple wrapper is checked for left-to-right placement and
 * edges that end on node borders. The dataflow wrapper is built by Diagram and then laid out in
 * three routing modes. After layout, tests check for no overlaps, a layout that starts at the
 * origin, channel ends at port positions and the allowed segment directions. The last test moves a
 * node, reroutes one channel and changes ports.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xunit;
using yWorks.yFiles.Algorithms.Geometry;
using yWorks.yFiles.Util.Geom;

public class LayoutTests
{
	/// <summary>
	/// Uses strict comparisons on both axes, so boxes that only share an edge pass: (0,0,10,10) and
	/// (10,0,10,10) give 10 &lt; 10, which is false. Each ordered pair is tested, so every overlap
	/// is caught twice.
	/// </summary>
	internal static void AssertNoOverlap(IEnumerable<Rectangle2D.Double> boxes)
	{
		List<Rectangle2D.Double> list = boxes.ToList();
		foreach (Rectangle2D.Double a in list)
		{
			// The != filter keeps a box from being compared with itself.
			foreach (Rectangle2D.Double b in list.Where(b => b != a))
			{
				Assert.False(a.X < b.X + b.Width && b.X < a.X + a.Width && a.Y < b.Y + b.Height && b.Y < a.Y + a.Height, $"({a.X},{a.Y}) overlaps ({b.X},{b.Y})");
			}
		}
	}

	/// <summary>
	/// The channel starts 6 right of its source at the output port's height and ends 6 left of its target at the input's.
	/// </summary>
	internal static void AssertEnds(YFilesDataflowWrapperManaged wrapper, string channel, int outIndex, int inIndex)
	{
		// For "a.o1;b.i1" the ends are "a.o1" and "b.i1", and the station names are the parts
		// before the dot. The port indices come from the caller and are not parsed from the
		// channel. On the y axis, index 1 gives an end 55 below the box top.
		string[] ends = channel.Split(';');
		Rectangle2D.Double source = wrapper.getNode(ends[0].Split('.')[0]);
		Rectangle2D.Double target = wrapper.getNode(ends[1].Split('.')[0]);
		IReadOnlyList<YPoint> path = wrapper.getEdge(channel).Points;
		Assert.Equal(source.X + source.Width + 6.0, path[0].X, 6);
		Assert.Equal(source.Y + 35.0 + 20.0 * outIndex, path[0].Y, 6);
		Assert.Equal(target.X - 6.0, path[path.Count - 1].X, 6);
		Assert.Equal(target.Y + 35.0 + 20.0 * inIndex, path[path.Count - 1].Y, 6);
	}

	/// <summary>
	/// Pairs each point with the next one, so a path with fewer than two points passes. A segment
	/// passes if it is horizontal or vertical within 1e-6. With diagonals allowed, it also passes
	/// at exactly 45 degrees, where dx equals dy.
	/// </summary>
	internal static void AssertSegments(YPointPath path, bool diagonals)
	{
		foreach ((YPoint a, YPoint b) in path.Points.Zip(path.Points.Skip(1)))
		{
			double dx = Math.Abs(b.X - a.X), dy = Math.Abs(b.Y - a.Y);
			Assert.True(dx < 1e-6 || dy < 1e-6 || (diagonals && Math.Abs(dx - dy) < 1e-6), $"segment ({a.X},{a.Y}) to ({b.X},{b.Y})");
		}
	}

	[Fact]
	public void SimpleLayoutPutsNodesRightOfTheirPredecessors()
	{
		YFilesSimpleWrapperManaged wrapper = new YFilesSimpleWrapperManaged();
		foreach (string name in new[] { "a", "b", "c", "d" })
		{
			wrapper.addNode(name);
		}
		wrapper.setNodeSize("b", 100.0, 80.0);
		string[] edges = { "a;b", "b;c", "a;c", "a;d" };
		foreach (string edge in edges)
		{
			wrapper.addEdge(edge);
		}
		wrapper.layout();
		// The size set on b must come through layout unchanged.
		Assert.Equal((100.0, 80.0), (wrapper.getNode("b").Width, wrapper.getNode("b").Height));
		AssertNoOverlap(new[] { "a", "b", "c", "d" }.Select(wrapper.getNode));
		foreach (string edge in edges)
		{
			Rectangle2D.Double source = wrapper.getNode(edge.Split(';')[0]);
			Rectangle2D.Double target = wrapper.getNode(edge.Split(';')[1]);
			// Every edge, including the skipping a;c, must run left to right with its target
			// wholly past the source's right side.
			Assert.True(target.X >= source.X + source.Width, edge);
			IReadOnlyList<YPoint> path = wrapper.getEdge(edge).Points;
			// Edges end on the source's right border and the target's left border, at a height
			// inside each box.
			Assert.Equal(source.X + source.Width, path[0].X, 6);
			Assert.InRange(path[0].Y, source.Y, source.Y + source.Height);
			Assert.Equal(target.X, path[path.Count - 1].X, 6);
			Assert.InRange(path[path.Count - 1].Y, target.Y, target.Y + target.Height);
		}
	}

	/// <summary>
	/// Builds three stations wired a to b to c, plus a direct a to c channel. Channels to c are
	/// added before station c and its ports exist. The order of names in each port list matches the
	/// indices that AssertEnds is given.
	/// </summary>
	internal static YFilesDataflowWrapperManaged Diagram(string mode)
	{
		YFilesDataflowWrapperManaged wrapper = new YFilesDataflowWrapperManaged();
		wrapper.setMode(mode);
		wrapper.addStation("a", "", 100.0, 80.0);
		wrapper.setPorts("a", "|o1;o2");
		wrapper.addStation("b", "", 100.0, 100.0);
		wrapper.setPorts("b", "i1|o1");
		wrapper.addChannel("a.o1;b.i1");
		wrapper.addChannel("a.o2;c.i2");
		wrapper.addChannel("b.o1;c.i1");
		wrapper.addStation("c", "", 120.0, 90.0);
		wrapper.setPorts("c", "i1;i2|");
		return wrapper;
	}

	[Theory]
	[InlineData("Orthogonal")]
	[InlineData("Octilinear")]
	[InlineData("Polyline")]
	public void DataflowLayoutRoutesChannelsBetweenTheirPorts(string mode)
	{
		YFilesDataflowWrapperManaged wrapper = Diagram(mode);
		// Before layout the channel has no route points.
		Assert.Empty(wrapper.getEdge("b.o1;c.i1").Points);
		wrapper.layout();
		List<Rectangle2D.Double> boxes = new[] { "a", "b", "c" }.Select(wrapper.getNode).ToList();
		AssertNoOverlap(boxes);
		// Strict inequalities require a gap between a and b and between b and c.
		Assert.True(boxes[0].X + boxes[0].Width < boxes[1].X && boxes[1].X + boxes[1].Width < boxes[2].X);
		List<YPointPath> paths = new[] { "a.o1;b.i1", "a.o2;c.i2", "b.o1;c.i1" }.Select(wrapper.getEdge).ToList();
		IEnumerable<YPoint> points = paths.SelectMany(path => path.Points);
		// The smallest x over boxes and route points must be 0, so the layout begins at the
		// origin.
		Assert.Equal(0.0, Math.Min(boxes.Min(box => box.X), points.Min(point => point.X)), 6);
		Assert.Equal(0.0, Math.Min(boxes.Min(box => box.Y), points.Min(point => point.Y)), 6);
		AssertEnds(wrapper, "a.o1;b.i1", 0, 0);
		AssertEnds(wrapper, "a.o2;c.i2", 1, 1);
		AssertEnds(wrapper, "b.o1;c.i1", 0, 0);
		// Polyline routes may bend at any angle, so only the other modes get the segment check.
		if (mode != "Polyline")
		{
			paths.ForEach(path => AssertSegments(path, mode == "Octilinear"));
		}
	}

	[Fact]
	public void MovedNodesAndNewPortsAreRerouted()
	{
		YFilesDataflowWrapperManaged wrapper = Diagram("Orthogonal");
		wrapper.layout();
		Rectangle2D.Double c = wrapper.getNode("c");
		// Moving c by (50, 70) leaves its channels stale until routeEdge is called on one of them.
		wrapper.setNodePos("c", c.X + 50.0, c.Y + 70.0);
		wrapper.routeEdge("b.o1;c.i1");
		AssertEnds(wrapper, "b.o1;c.i1", 0, 0);
		AssertSegments(wrapper.getEdge("b.o1;c.i1"), false);
		// Adding i0 first shifts i1 to index 1 and i2 to index 2. Both channels to c must follow
		// without routeEdge or layout, so c.i1's end drops from c.Y+35 to c.Y+55.
		wrapper.setPorts("c", "i0;i1;i2|");
		AssertEnds(wrapper, "b.o1;c.i1", 0, 1);
		AssertEnds(wrapper, "a.o2;c.i2", 1, 2);
		AssertSegments(wrapper.getEdge("a.o2;c.i2"), false);
	}
}
