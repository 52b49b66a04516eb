/*
 * A disposable context menu that is set up by InitializeMenu and told when its view has loaded.
 */
using System;

namespace ElleVo.Common.Interfaces
{
    public interface IContextMenu : IDisposable
    {
        void InitializeMenu();
        void OnViewLoaded(object view);
    }
}
