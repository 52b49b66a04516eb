/*
 * A title model shared through the container that builds the main window caption from application,
 * project and station names, a remote-monitor flag and extra text. The property setters raise no
 * change events, so callers set whichever parts they need and then call NotifyChanged once to
 * refresh every binding, including the computed Title.
 */
using System.ComponentModel.Composition;
using Caliburn.Micro;
using ElleVo.Framework.Services;

namespace ElleVo.Framework.Modules.MainWindow.ViewModels
{
    [Export(typeof(IMainWindowTitleParams))]
    public class MainWindowTitleParams : PropertyChangedBase, IMainWindowTitleParams
    {
        public string ApplicationName { get; set; }
        public string ProjectName { get; set; }
        public string StationName { get; set; }
        public string AdditionalInfo { get; set; }
        public bool IsDemo { get; set; }
        public bool IsRemoteMonitor { get; set; }

        public string Title
        {
            get { return FormatTitle(); }
        }

        public string FormatTitle()
        {
            // With ApplicationName "App", ProjectName "P", StationName "S", IsRemoteMonitor true
            // and empty AdditionalInfo, this yields "App P (S) (Monitor) ".
            return ApplicationName + " " + ProjectName + " (" + StationName + ") " + (IsRemoteMonitor ? "(Monitor)" : "") +  " " + AdditionalInfo;
        }

        public void NotifyChanged()
        {
            // An empty property name tells WPF bindings that every property changed, so Title is
            // read again.
            NotifyOfPropertyChange(string.Empty);
        }
    }
}
