/*
 * Checks that layoutNodes places only the listed new stations d and e into an existing laid-out
 * diagram. The earlier stations keep their positions relative to one another, nothing overlaps,
 * and the whole drawing still starts at the origin. New channels must end at their ports with
 * orthogonal segments.
 */
using System.Collections.Generic;
using System.Linq;
using Xunit;
using yWorks.yFiles.Algorithms.Geometry;
using yWorks.yFiles.Util.Geom;

public class PartialLayoutTests
{
	[Fact]
	public void LayoutNodesPlacesOnlyTheListedStations()
	{
		YFilesDataflowWrapperManaged wrapper = LayoutTests.Diagram("Orthogonal");
		wrapper.layout();
		List<Rectangle2D.Double> before = new[] { "a", "b", "c" }.Select(wrapper.getNode).ToList();
		wrapper.addStation("d", "", 100.0, 80.0);
		wrapper.setPorts("d", "i1|o1");
		wrapper.addStation("e", "", 100.0, 80.0);
		wrapper.setPorts("e", "i1;i2|");
		string[] channels = { "a.o1;d.i1", "d.o1;e.i2", "b.o1;e.i1" };
		foreach (string channel in channels)
		{
			wrapper.addChannel(channel);
		}
		wrapper.layoutNodes("d;e");
		List<Rectangle2D.Double> after = new[] { "a", "b", "c" }.Select(wrapper.getNode).ToList();
		// Offsets are measured from a, which is index 0, so the old stations may shift together
		// but must not move apart.
		for (int i = 1; i < 3; i++)
		{
			Assert.Equal(before[i].X - before[0].X, after[i].X - after[0].X, 6);
			Assert.Equal(before[i].Y - before[0].Y, after[i].Y - after[0].Y, 6);
		}
		List<Rectangle2D.Double> boxes = new[] { "a", "b", "c", "d", "e" }.Select(wrapper.getNode).ToList();
		LayoutTests.AssertNoOverlap(boxes);
		// The origin check covers the routes of both the old and the new channels.
		List<YPoint> points = new[] { "a.o1;b.i1", "a.o2;c.i2", "b.o1;c.i1" }.Concat(channels).SelectMany(channel => wrapper.getEdge(channel).Points).ToList();
		Assert.Equal(0.0, System.Math.Min(boxes.Min(box => box.X), points.Min(point => point.X)), 6);
		Assert.Equal(0.0, System.Math.Min(boxes.Min(box => box.Y), points.Min(point => point.Y)), 6);
		LayoutTests.AssertEnds(wrapper, "a.o1;d.i1", 0, 0);
		// Port indices follow the list order in setPorts, so e.i2 is index 1.
		LayoutTests.AssertEnds(wrapper, "d.o1;e.i2", 0, 1);
		LayoutTests.AssertEnds(wrapper, "b.o1;e.i1", 0, 0);
		LayoutTests.AssertSegments(wrapper.getEdge("d.o1;e.i2"), false);
	}
}
