using System;
using ElleVo.Modules.Explorer;
using ElleVo.Modules.Menu;
using ElleVo.Modules.Ribbon;
using ElleVo.Modules.StatusBar;
using ElleVo.Modules.ToolBars;

namespace ElleVo.Framework.Services
{
    /// <summary>
    /// The application shell: conducts the workspaces and holds the menu, ribbon, tool bars,
    /// status bar and explorer that modules add to.
    /// </summary>
    public interface IShell
    {
        IWorkspace ActiveItem { get; }

        IMenu Menu { get; }

        IRibbon Ribbon { get; }

        IToolBars ToolBars { get; }

        IStatusBar StatusBar { get; }

        ISystemExplorer Explorer { get; }

        bool IsReplay { get; }

        void ShowTool(ITool model, int? maxInstances = null);

        void ShowWorkspace(IWorkspace model);

        void OpenProject(OpenProjectData openProjectData, Action onProjectOpening = null);
    }
}
