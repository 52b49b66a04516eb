/*
 * Exposes a Navigation event and a method that takes NavigationEventArgs.
 */
using System;

namespace ElleVo.Common.Interfaces
{
    public interface INavigable
    {
        event EventHandler<NavigationEventArgs> Navigation;
        void OnNavigation(NavigationEventArgs e);
    }
}
