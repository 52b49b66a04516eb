using Caliburn.Micro;

namespace ElleVo.Framework.Services
{
    /// <summary>
    /// The parts of the main window's title; NotifyChanged makes the window read them again.
    /// </summary>
    public interface IMainWindowTitleParams : INotifyPropertyChangedEx
    {
        string ApplicationName { get; set; }

        string ProjectName { get; set; }

        string StationName { get; set; }

        string AdditionalInfo { get; set; }

        bool IsDemo { get; set; }

        bool IsRemoteMonitor { get; set; }

        string Title { get; }

        string FormatTitle();

        void NotifyChanged();
    }
}
