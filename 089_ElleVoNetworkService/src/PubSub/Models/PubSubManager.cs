/*
 * Holds one process-wide subscription catalog that starts as a new SubscriptionCatalog and can be
 * swapped through SetCatalog, which editors hide from completion.
 */
namespace ElleVo.NetworkService.PubSub.Models;

using System.ComponentModel;
using Interfaces;

public static class PubSubManager
{
    private static ISubscriptionCatalog _catalog = new SubscriptionCatalog();

    public static ISubscriptionCatalog Catalog => _catalog;

    [EditorBrowsable(EditorBrowsableState.Never)]
    public static void SetCatalog(ISubscriptionCatalog catalog)
    {
        _catalog = catalog;
    }
}
