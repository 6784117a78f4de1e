/*
 * Builds a diagram in which an outer station feeds group G, which holds two stations and nested
 * group H, and checks its layouts. Groups must enclose their members with margins, a collapsed
 * group must return to its stored size and keep its connection paths, and connection ends must
 * follow stations that are moved, laid out again, or renamed with their group.
 */
using System.Collections.Generic;
using System.Linq;
using Xunit;
using yWorks.yFiles.Algorithms.Geometry;
using yWorks.yFiles.Util.Geom;

public class GroupTests
{
	/// <summary>
	/// A station outside, group G with stations s1 and s2 and nested group H holding h1, one in and one out connection.
	/// </summary>
	private static YFilesDataflowWrapperManaged Diagram()
	{
		YFilesDataflowWrapperManaged wrapper = new YFilesDataflowWrapperManaged();
		wrapper.addStation("ext", "", 100.0, 80.0);
		wrapper.setPorts("ext", "|o1");
		wrapper.addGraph("G", "", 200.0, 150.0);
		wrapper.setPorts("G", "in1|out1");
		wrapper.addStation("s1", "G", 100.0, 80.0);
		wrapper.setPorts("s1", "in1|out1");
		wrapper.addStation("s2", "G", 100.0, 80.0);
		wrapper.setPorts("s2", "in1|out1");
		wrapper.addGraph("H", "G", 150.0, 100.0);
		wrapper.setPorts("H", "in1|");
		wrapper.addStation("h1", "H", 100.0, 80.0);
		wrapper.setPorts("h1", "in1|");
		wrapper.addChannel("ext.o1;G.in1");
		wrapper.addChannel("s1.out1;s2.in1");
		wrapper.addChannel("s2.out1;H.in1");
		// Here true goes with connections from a group input to an inner station, and false with
		// one from an inner station to a group output; getConnectionPath is called with the
		// matching flag.
		wrapper.addConnection("G.in1;s1.in1", true);
		wrapper.addConnection("s2.out1;G.out1", false);
		return wrapper;
	}

	private static void AssertEncloses(YFilesDataflowWrapperManaged wrapper, string group, params string[] members)
	{
		Rectangle2D.Double box = wrapper.getNode(group);
		foreach (Rectangle2D.Double member in members.Select(wrapper.getNode))
		{
			// Each member must sit at least 50 inside the left and right borders, 40 below the top
			// and 30 above the bottom, within 1e-6.
			Assert.True(member.X - box.X >= 50.0 - 1e-6 && member.Y - box.Y >= 40.0 - 1e-6, group);
			Assert.True(box.X + box.Width - member.X - member.Width >= 50.0 - 1e-6 && box.Y + box.Height - member.Y - member.Height >= 30.0 - 1e-6, group);
		}
		LayoutTests.AssertNoOverlap(members.Select(wrapper.getNode));
	}

	private static (double, double) End(YPointPath path, int index)
	{
		YPoint point = path.Points[index < 0 ? path.Points.Count + index : index];
		return (point.X, point.Y);
	}

	private static (double, double) Offsets(YFilesDataflowWrapperManaged wrapper, string group)
	{
		Dictionary<string, double> outputs = new Dictionary<string, double>(), inputs = new Dictionary<string, double>();
		// The outputs dictionary comes first and the inputs second, both keyed by port name.
		wrapper.getPortOffsets(group, outputs, inputs);
		return (inputs["in1"], outputs["out1"]);
	}

	[Fact]
	public void GroupsEncloseTheirMembersAndCollapseToTheirStoredSize()
	{
		YFilesDataflowWrapperManaged wrapper = Diagram();
		wrapper.layout();
		AssertEncloses(wrapper, "G", "s1", "s2", "H");
		AssertEncloses(wrapper, "H", "h1");
		Rectangle2D.Double group = wrapper.getNode("G");
		// The channel into G must end 6 left of G, level with G's in1 offset.
		Assert.Equal((group.X - 6.0, group.Y + Offsets(wrapper, "G").Item1), End(wrapper.getEdge("ext.o1;G.in1"), -1));
		YPointPath connection = wrapper.getConnectionPath("G.in1;s1.in1", true);

		wrapper.setCollapsed("G", true);
		wrapper.layout();
		group = wrapper.getNode("G");
		Assert.Equal((200.0, 150.0), (group.Width, group.Height));
		// Collapsed to its stored 200 by 150 size, G takes the channel 35 below its top.
		Assert.Equal((group.X - 6.0, group.Y + 35.0), End(wrapper.getEdge("ext.o1;G.in1"), -1));
		LayoutTests.AssertNoOverlap(new[] { "ext", "G" }.Select(wrapper.getNode));
		// Assert.Same requires the very object fetched before collapsing, not an equal one.
		Assert.Same(connection, wrapper.getConnectionPath("G.in1;s1.in1", true));

		wrapper.setCollapsed("G", false);
		wrapper.layout();
		AssertEncloses(wrapper, "G", "s1", "s2", "H");
		Assert.Equal((150.0, 100.0), (wrapper.getNode("H").Width, wrapper.getNode("H").Height));
	}

	[Fact]
	public void ConnectionsRunBetweenGroupPortsAndInnerStations()
	{
		YFilesDataflowWrapperManaged wrapper = Diagram();
		wrapper.addConnection("G.in1;s2.in1", true);
		// No station named later is ever added, so layout runs with a connection to an unknown
		// name.
		wrapper.addConnection("G.in1;later.in1", true);
		wrapper.layout();
		Rectangle2D.Double group = wrapper.getNode("G"), s1 = wrapper.getNode("s1"), s2 = wrapper.getNode("s2");
		(double inOffset, double outOffset) = Offsets(wrapper, "G");
		// The in1 offset from G's top must equal s1's input height, 35 below s1's top; out1
		// matches s2 the same way.
		Assert.Equal(s1.Y + 35.0 - group.Y, inOffset, 6);
		Assert.Equal(s2.Y + 35.0 - group.Y, outOffset, 6);
		YPointPath first = wrapper.getConnectionPath("G.in1;s1.in1", true);
		Assert.Equal((group.X + 8.0, group.Y + inOffset), End(first, 0));
		Assert.Equal((s1.X - 6.0, s1.Y + 35.0), End(first, -1));
		Assert.Equal(End(first, 0), End(wrapper.getConnectionPath("G.in1;s2.in1", true), 0));
		YPointPath output = wrapper.getConnectionPath("s2.out1;G.out1", false);
		Assert.Equal((s2.X + s2.Width + 6.0, s2.Y + 35.0), End(output, 0));
		Assert.Equal((group.X + group.Width - 8.0, group.Y + outOffset), End(output, -1));
		LayoutTests.AssertSegments(output, false);

		wrapper.setNodePos("s1", s1.X, s1.Y + 20.0);
		wrapper.updateInConnection("G.in1;s1.in1", false, true);
		// s1 still holds the box read before the move, so s1.Y + 55 is the new top plus 35.
		Assert.Equal((s1.X - 6.0, s1.Y + 55.0), End(wrapper.getConnectionPath("G.in1;s1.in1", true), -1));
		wrapper.setNodePos("s2", s2.X, s2.Y - 20.0);
		wrapper.updateOutConnection("s2.out1;G.out1", false, true);
		// s2 moved up 20, so s2.Y + 15 is likewise the new top plus 35.
		Assert.Equal((s2.X + s2.Width + 6.0, s2.Y + 15.0), End(wrapper.getConnectionPath("s2.out1;G.out1", false), 0));
		wrapper.removeConnection("s2.out1;G.out1");
		Assert.Empty(wrapper.getConnectionPath("s2.out1;G.out1", false).Points);

		wrapper.setNodePos("s1", s1.X, s1.Y + 40.0);
		wrapper.layoutNodes("ext");
		s1 = wrapper.getNode("s1");
		// s1 is read again after layoutNodes, and the end must match its box as it is then.
		Assert.Equal((s1.X - 6.0, s1.Y + 35.0), End(wrapper.getConnectionPath("G.in1;s1.in1", true), -1));
		wrapper.renameNode("G", "K");
		wrapper.renameNode("s1", "t1");
		wrapper.layout();
		AssertEncloses(wrapper, "K", "t1", "s2", "H");
		Rectangle2D.Double t1 = wrapper.getNode("t1");
		Assert.Equal((t1.X - 6.0, t1.Y + 35.0), End(wrapper.getConnectionPath("K.in1;t1.in1", true), -1));
	}
}
