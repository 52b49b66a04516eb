/*
 * Checks WizardWindow page navigation and the Caliburn.Micro activation behind it. AddPages sets
 * the page order. MoveToNextPage deactivates the current page and activates the next one, unless
 * the current page's CanGoToNextPage is false. Save calls Save once on every page. The last test
 * checks that ActivateWith and DeactivateWith tie a child screen's active state to its parent's.
 */
using Caliburn.Micro;
using Xunit;

namespace ElleVo.Framework.Tests
{
    public class WizardWindowTests
    {
        private class Page : WizardScreen
        {
            public int Saves { get; private set; }

            public override void Save() => Saves++;
        }

        [Fact]
        public void NextLeavesTheCurrentPageForTheNextAndFinishesOnTheLastPage()
        {
            var first = new Page();
            var second = new Page();
            var wizard = new WizardWindow();
            wizard.AddPages(first, second);
            ((IActivate)first).Activate();

            // The first page is current right after AddPages. It was activated by hand just above,
            // so the move below can be seen to deactivate it.
            Assert.Same(first, wizard.CurrentPage);
            Assert.False(wizard.CanFinish);

            // Moving onto the last page turns CanMoveToNextPage false and CanFinish true; on the
            // first page CanFinish was false.
            wizard.MoveToNextPage();

            Assert.Same(second, wizard.CurrentPage);
            Assert.False(first.IsActive);
            Assert.True(second.IsActive);
            Assert.False(first.IsCurrentPage);
            Assert.True(second.IsCurrentPage);
            Assert.False(wizard.CanMoveToNextPage);
            Assert.True(wizard.CanFinish);
        }

        [Fact]
        public void APageThatMayNotGoOnKeepsTheWizardOnIt()
        {
            // With CanGoToNextPage false, MoveToNextPage leaves CurrentPage on the first page.
            var first = new Page { CanGoToNextPage = false };
            var wizard = new WizardWindow();
            wizard.AddPages(first, new Page());

            wizard.MoveToNextPage();

            Assert.Same(first, wizard.CurrentPage);
        }

        [Fact]
        public void SaveSavesEveryPage()
        {
            var first = new Page();
            var second = new Page();
            var wizard = new WizardWindow();
            wizard.AddPages(first, second);

            wizard.Save();

            Assert.Equal(1, first.Saves);
            Assert.Equal(1, second.Saves);
        }

        [Fact]
        public void AChildActivatedWithItsParentFollowsTheParent()
        {
            var parent = new Page();
            var child = new Page();
            // These subscribe the child to the parent's activation and deactivation, so each
            // change of the parent is applied to the child too.
            child.ActivateWith(parent);
            child.DeactivateWith(parent);

            ((IActivate)parent).Activate();
            // The child's state is read here because the next line deactivates the parent, and
            // with it the child.
            var activeWithParent = child.IsActive;
            ((IDeactivate)parent).Deactivate(false);

            Assert.True(activeWithParent);
            Assert.False(child.IsActive);
        }
    }
}
