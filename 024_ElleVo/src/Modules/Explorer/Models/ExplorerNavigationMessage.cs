/*
 * Pairs an explorer with a root-first path of display names; ExplorerViewModel.LoadState publishes
 * it to request navigation.
 */
namespace ElleVo.Modules.Explorer.Models
{
    public class ExplorerNavigationMessage
    {
        public ExplorerNavigationMessage(IExplorer sender, string[] navigationPath)
        {
            Sender = sender;
            NavigationPath = navigationPath;
        }

        public IExplorer Sender { get; private set; }

        public string[] NavigationPath { get; private set; }

    }
}
