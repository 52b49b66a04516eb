/*
 * Checks how the ribbon model is built. TabData.Add reuses a group with the same label instead of
 * creating another. GroupData.Add orders controls by Priority and keeps equal priorities in
 * insertion order. RibbonData finds an existing tab or inserts a new one by priority.
 * GroupData.EnsureMenuPath reuses the nested menus it has already built. Only RibbonData starts
 * with content: at least three default tabs, whose positions the tab test relies on.
 */
using System;
using System.Linq;
using ElleVo.Modules.Ribbon.Models;
using Xunit;

namespace ElleVo.Framework.Tests
{
    public class RibbonModelTests
    {
        [Fact]
        public void TabAddFindsOrCreatesTheGroupOnce()
        {
            var tab = new TabData("Home");
            var first = new ButtonData("First");
            var second = new ButtonData("Second");

            tab.Add("Files", first);
            tab.Add("Files", second);

            // The second Add with the label "Files" finds the existing group, so exactly one group
            // holds both buttons in the order they were added.
            var group = Assert.Single(tab.GroupDataCollection);
            Assert.Equal("Files", group.Label);
            Assert.Equal(new ControlData[] { first, second }, group.ToArray());
        }

        [Fact]
        public void GroupAddPlacesControlsByPriorityKeepingTheOrderOfEqualPriorities()
        {
            var group = new GroupData("Tools");
            var late = new ButtonData("late") { Priority = 5 };
            var early = new ButtonData("early") { Priority = 1 };
            var lateToo = new ButtonData("late too") { Priority = 5 };
            var middle = new ButtonData("middle") { Priority = 3 };

            // The controls sort ascending: early (1), then middle (3), then late and late too
            // (both 5), which keep the order in which they were passed.
            group.Add(late, early, lateToo, middle);

            Assert.Equal(new[] { "early", "middle", "late", "late too" }, group.Select(c => c.Label).ToArray());
        }

        [Fact]
        public void GroupWithoutALabelAcceptsControls()
        {
            var button = new ButtonData("Open");

            // The collection initializer calls Add on a group made without a label, showing that
            // no label is needed before controls are added.
            var group = new GroupData { button };

            Assert.Same(button, Assert.Single(group));
        }

        [Fact]
        public void FindOrCreateTabReturnsTheExistingTabAndInsertsANewOneByPriority()
        {
            var ribbon = new RibbonData();
            var home = ribbon.Tabs[0];
            var view = ribbon.Tabs[1];
            var setup = ribbon.Tabs[2];

            // When the header already exists, the priority 7 is ignored and the same tab object
            // comes back in its old position.
            Assert.Same(view, ribbon.FindOrCreateTab(view.Header, 7));
            // Priority 2 places the new tab between the second and third default tabs.
            var tools = ribbon.FindOrCreateTab("Tools", 2);

            Assert.Equal(new[] { home, view, tools, setup }, ribbon.Tabs.ToArray());
            Assert.Same(tools, ribbon.FindTab("Tools"));
            Assert.Null(ribbon.FindTab("Missing"));
        }

        [Fact]
        public void EnsureMenuPathBuildsNestedMenusOnceAndRejectsAnEmptyPath()
        {
            var group = new GroupData("Export");

            // Each path element is one menu level, File inside the group and Recent inside File.
            // The second call finds both levels instead of adding them.
            var leaf = group.EnsureMenuPath(new[] { "File", "Recent" });
            var again = group.EnsureMenuPath(new[] { "File", "Recent" });

            Assert.Same(leaf, again);
            var file = Assert.IsType<MenuData>(Assert.Single(group));
            Assert.Same(leaf, Assert.Single(file));
            // An empty path throws ArgumentException instead of returning a menu.
            Assert.Throws<ArgumentException>(() => group.EnsureMenuPath(new string[0]));
        }
    }
}
