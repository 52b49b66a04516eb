using System.Collections.Generic;
using ElleVo.Guidance.Models;
using ElleVo.NavViewCore.Guidance;
using Xunit;

namespace ElleVo.Guidance.Tests;

public class GuidanceObjectTests
{
    // A node with an ItemRemoved subscriber (as the guidance object service subscribes to every
    // top-level item) reports the removal of its child.
    [Fact]
    public void RemovingAChildRaisesItemRemovedOnTheSubscribedParent()
    {
        var root = new GuidanceObject("Waypoints");
        var child = root.CreateAndAddChild("Wp1");
        IGuidanceObject removed = null;
        root.ItemRemoved += (s, e) => removed = e.Value;

        root.RemoveChild(child);

        Assert.Same(child, removed);
    }

    [Fact]
    public void NotifyItemsRemovedRaisesItemsRemovedOnTheSubscribedNode()
    {
        var root = new GuidanceObject("Waypoints");
        var child = root.CreateAndAddChild("Wp1");
        List<IGuidanceObject> removed = null;
        root.ItemsRemoved += (s, e) => removed = new List<IGuidanceObject>(e.OldItems);

        root.NotifyItemsRemoved(new IGuidanceObject[] { child });

        Assert.Equal(new IGuidanceObject[] { child }, removed);
    }
}
