/*
 * Drives one dataflow wrapper through adding, moving, resizing, renaming and removing, reading
 * boxes and paths back after each step. Renamed stations must carry their channels to keys with
 * the new name, a channel removed before its target exists must not return, and unknown or removed
 * names must read back as an empty path or a zero box.
 */
using Xunit;

public class EditingTests
{
	[Fact]
	public void EditsAreReadBackAndUnknownNamesGiveEmptyResults()
	{
		YFilesDataflowWrapperManaged wrapper = new YFilesDataflowWrapperManaged();
		wrapper.addStation("src", "", 100.0, 80.0);
		wrapper.setPorts("src", "in1|out1");
		wrapper.addStation("dst", "", 100.0, 80.0);
		wrapper.setPorts("dst", "in1|out1");
		wrapper.addChannel("src.out1;dst.in1");
		wrapper.addStation("dst2", "", 100.0, 80.0);
		wrapper.setPorts("dst2", "in1|out1");
		wrapper.addChannel("dst2.out1;dst.in1");
		wrapper.addChannel("src.out1;later.in1");
		wrapper.removeChannel("src.out1;later.in1");
		wrapper.setNodePos("src", 10.0, 20.0);
		wrapper.setNodeSize("src", 120.0, 90.0);
		var box = wrapper.getNode("src");
		Assert.Equal((10.0, 20.0, 120.0, 90.0), (box.X, box.Y, box.Width, box.Height));
		var path = wrapper.getEdge("src.out1;dst.in1").Points;
		// The expected start is 56 right of and 5 above the resized box's centre, (10 + 60 + 56,
		// 20 + 45 - 5) = (126, 60).
		Assert.Equal((10.0 + 60.0 + 56.0, 20.0 + 45.0 - 5.0), (path[0].X, path[0].Y));

		wrapper.renameNode("dst", "sink");
		Assert.Empty(wrapper.getEdge("src.out1;dst.in1").Points);
		Assert.Equal(2, wrapper.getEdge("src.out1;sink.in1").Points.Count);
		Assert.Equal(80.0, wrapper.getNode("sink").Height);
		Assert.Equal(2, wrapper.getEdge("dst2.out1;sink.in1").Points.Count);
		wrapper.setPorts("sink", "in0;in1|");
		// With in0 listed first, the end at in1 must sit 55 below the station's top.
		Assert.Equal(wrapper.getNode("sink").Y + 55.0, wrapper.getEdge("src.out1;sink.in1").Points[^1].Y, 6);
		wrapper.setPorts("sink", "in0|");
		wrapper.addStation("later", "", 100.0, 80.0);
		wrapper.setPorts("later", "in1|");
		wrapper.layout();
		Assert.Empty(wrapper.getEdge("src.out1;later.in1").Points);
		wrapper.removeChannel("src.out1;sink.in1");
		Assert.Empty(wrapper.getEdge("src.out1;sink.in1").Points);
		wrapper.removeNode("sink");
		box = wrapper.getNode("sink");
		Assert.Equal((0.0, 0.0, 0.0, 0.0), (box.X, box.Y, box.Width, box.Height));
		Assert.Empty(wrapper.getEdge("nothing;here").Points);
		wrapper.Dispose();
	}
}
