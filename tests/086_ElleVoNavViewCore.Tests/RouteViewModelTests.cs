/*
 * Checks that running the remove command with every node of a three-node route selected leaves the
 * last two nodes in order.
 */
using System.Linq;
using ElleVo.NavViewCore.Routes;
using ElleVo.NavViewCore.Routes.ViewModels;
using Xunit;

namespace ElleVo.NavViewCore.Tests
{
    public class RouteViewModelTests
    {
        [Fact]
        public void RemovingEveryNodeOfAThreeNodeRouteKeepsTwo()
        {
            var vm = new RouteViewModel(new Route());
            vm.NodeViewModels.Reset(new[] { "A", "B", "C" }.Select(n => new NodeViewModel(new Node { Name = n })));
            vm.SelectedNodes = vm.NodeViewModels.ToList();

            // All three nodes are selected, yet only A is removed.
            vm.RemoveNodeCommand.Execute(null);

            Assert.Equal(new[] { "B", "C" }, vm.NodeViewModels.Select(n => n.Name));
        }
    }
}
