/*
 * Keeps a set of workspaces with one of them active, saves and loads them through a config or a
 * named archive file, and raises Changed and Removed events. Removed carries the
 * WorkspaceViewModel that was removed. LoadConfig takes no file name, while the archive methods
 * each take a file name.
 */
using System;
using System.Collections.Generic;
using ElleVo.AppCore.Modules.Shell.ViewModels;
using ElleVo.Common.Events;

namespace ElleVo.AppCore.Modules.Shell.Workspaces
{
    public interface IWorkspaceManager
    {
        void LoadConfig();

        void SaveConfig();

        void SaveToArchive(string destinationArchiveFileName);
        void LoadFromArchive(string sourceArchiveFileName);

        IEnumerable<WorkspaceViewModel> Workspaces { get; }

        WorkspaceViewModel ActiveWorkspace { get; }

        void ActivateWorkspace(WorkspaceViewModel workspace);

        void AddWorkspace(WorkspaceViewModel workspace);

        void RemoveWorkspace(WorkspaceViewModel workspace);

        event EventHandler Changed;

        event EventHandler<Common.Events.EventArgs<WorkspaceViewModel>> Removed;
    }
}
