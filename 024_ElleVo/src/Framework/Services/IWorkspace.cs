using System;
using Caliburn.Micro;

namespace ElleVo.Framework.Services
{
    /// <summary>
    /// A workspace: the set of tools laid out in the shell, with the folder their state files go
    /// to.
    /// </summary>
    public interface IWorkspace : IScreen
    {
        string WorkspaceDirectory { get; }

        IObservableCollection<ITool> Tools { get; }

        ITool ActiveItem { get; }

        void ShowTool(ITool model);

        event EventHandler ActiveItemChanging;

        event EventHandler ActiveItemChanged;
    }
}
