using System.ComponentModel.Composition;
using ElleVo.Modules.Explorer;
using ElleVo.Modules.Menu;
using ElleVo.Modules.StatusBar;

namespace ElleVo.AppCore.Modules.Shell.ViewModels
{
    /// <summary>
    /// Implements the set of ShellViewModel which add the Menu, Explorer and StatusBar viewmodels for Module support
    /// </summary>
    public abstract class MenuShellViewModel : ShellViewModel
    {
        /// <summary>
        /// These parts are supplied by MEF when the shell is composed, so they are null until
        /// composition has run.
        /// </summary>
        [Import]
        private IMenu menu;

        [Import]
        private ISystemExplorer explorer;

        [Import]
        private IStatusBar statusBar;

        protected abstract void InitializeMenu();

        /// <summary>
        /// This is the main menu shown on the Application
        /// </summary>
        public override IMenu Menu
        {
            get { return menu; }
        }

        public override ISystemExplorer Explorer
        {
            get { return explorer; }
        }

        public override IStatusBar StatusBar
        {
            get { return statusBar; }
        }
    }

}
