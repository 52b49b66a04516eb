/*
 * A view model for the main window that owns the single shell screen and exposes the window's
 * state, position, size and icon for binding. The container injects the title parameters and the
 * shell. Once all imports are set, the shell is activated as this conductor's item. When the
 * window deactivates, the shell is deactivated first and closed with it when close is true. Each
 * geometry setter raises a change notification so the bound window follows the values.
 */
using System.ComponentModel.Composition;
using System.IO.IsolatedStorage;
using System.Windows;
using Caliburn.Micro;
using ElleVo.Framework.Services;
using Infragistics.Windows.Ribbon;
using System.Windows.Media;
using ElleVo.ResourceLibrary;

namespace ElleVo.Framework.Modules.MainWindow.ViewModels
{
    [Export(typeof(IMainWindow))]
    public class MainWindowViewModel : Conductor<IShell>, IMainWindow, IPartImportsSatisfiedNotification
    {
        private WindowState _windowState;
        private double _left;
        private double _top;
        private ImageSource _icon;

        // data
        private readonly static string filename = typeof(MainWindowViewModel).Name + ".txt";
        [Import]
        public IMainWindowTitleParams MainWindowTitleParams { get; set; }

        /// <summary>
        /// The window size starts at 1000 by 800 until something sets Width and Height.
        /// </summary>
        private double _width = 1000;
        private double _height = 800;

        /// <summary>
        /// The container sets this private field; Shell and the activation below both read it.
        /// </summary>
        [Import]
        private IShell _shell;

        public MainWindowViewModel()
        {
        }

        protected override void OnDeactivate(bool close)
        {
            // The shell is deactivated before the conductor itself, passing close on so a closing
            // window also closes the shell.
            DeactivateItem(_shell, close);
            base.OnDeactivate(close);
        }

        #region IMainWindow Members

        public System.Windows.WindowState WindowState
        {
            get { return _windowState; }
            set
            {
                _windowState = value;
                NotifyOfPropertyChange("WindowState");
            }
        }

        public double Left
        {
            get { return _left; }
            set
            {
                _left = value;
                NotifyOfPropertyChange("Left");
            }
        }

        public double Top
        {
            get { return _top; }
            set
            {
                _top = value;
                NotifyOfPropertyChange("Top");
            }
        }

        public double Width
        {
            get { return _width; }
            set
            {
                _width = value;
                NotifyOfPropertyChange("Width");
            }
        }

        public double Height
        {
            get { return _height; }
            set
            {
                _height = value;
                NotifyOfPropertyChange("Height");
            }
        }

        public ImageSource Icon
        {
            get
            {
                return _icon;
            }
            set
            {
                _icon = value;
                NotifyOfPropertyChange("Icon");
            }
        }

        #endregion  

        public IShell Shell
        {
            get { return _shell; }
        }

        #region IPartImportsSatisfiedNotification Members

        void System.ComponentModel.Composition.IPartImportsSatisfiedNotification.OnImportsSatisfied()
        {
            // Runs only after the container has filled every import, so _shell is set by the time
            // it is activated here.
            this.ActivateItem(_shell);
        }

        #endregion
    }
}
