/*
 * Gives modules a base class that MEF fills with the main window and the shell. Shell parts such
 * as the menu, ribbon, toolbars, explorer and status bar are exposed through protected properties.
 * It also supplies empty virtual lifecycle hooks, which derived modules override as needed.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using ElleVo.Framework.Services;
using ElleVo.Modules.Explorer;
using ElleVo.Modules.Menu;
using ElleVo.Modules.Ribbon;
using ElleVo.Modules.StatusBar;
using ElleVo.Modules.ToolBars;

namespace ElleVo.Framework
{
    public abstract class ModuleBase : IModule
    {
        /// <summary>
        /// MEF composition sets these fields; until it does they are null, and every shell-derived
        /// property below would throw a NullReferenceException.
        /// </summary>
        [Import]
        IMainWindow _mainWindow;

        [Import]
        IShell _shell;

        protected IMainWindow MainWindow => _mainWindow;

        protected IShell Shell => _shell;

        protected IMenu Menu => _shell.Menu;

        protected IRibbon Ribbon => _shell.Ribbon;

        protected IToolBars ToolBars => _shell.ToolBars;

        protected ISystemExplorer Explorer => _shell.Explorer;

        protected IStatusBar StatusBar => _shell.StatusBar;

        /// <summary>
        /// This is empty by default through yield break; overrides return the tool types or wizard
        /// pages that a module contributes.
        /// </summary>
        public virtual IEnumerable<Type> DefaultTools
        {
            get { yield break; }
        }

        public virtual IEnumerable<IWizardScreen> NewProjectPages
        {
            get { yield break; }
        }
        public bool Replay => _shell.IsReplay;
        public virtual void Loading()
        {
        }

        public virtual void Load()
        {
        }

        /// <summary>
        /// This is called after the module was loaded
        /// </summary>
        public virtual void OnLoaded()
        {
        }

        public virtual void Unload()
        {
        }

        public virtual void OnUnloaded()
        {
        }

        public virtual void PreInitialize()
        {
        }

        public virtual void Initialize()
        {
        }

        public virtual void LoadWorkspace()
        {
        }

        public virtual void UnloadWorkspace()
        {
        }

    }
}
