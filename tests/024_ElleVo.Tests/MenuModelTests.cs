/*
 * Checks that MenuModel.Add, given several items, appends them in argument order, comparing the
 * menu's enumeration with the expected array.
 */
using System.Linq;
using ElleVo.Modules.Menu.Models;
using Xunit;

namespace ElleVo.Framework.Tests
{
    public class MenuModelTests
    {
        [Fact]
        public void AddAppendsTheItemsInArgumentOrder()
        {
            // The separators only serve as two distinct items; their Header text just tells them
            // apart when an assertion fails.
            var first = new MenuItemSeparator { Header = "first" };
            var second = new MenuItemSeparator { Header = "second" };
            var menu = new MenuModel();

            menu.Add(first, second);

            Assert.Equal(new MenuItemBase[] { first, second }, menu.ToArray());
        }
    }
}
