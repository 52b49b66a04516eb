using System;
using System.Windows.Input;
using System.Windows.Media;
using System.Xml.Linq;
using Caliburn.Micro;
using ElleVo.Framework.Services;

namespace ElleVo.Framework
{
    /// <summary>
    /// An item of the docking layout: identified by its id and content id, numbered per type within
    /// a workspace, and able to save and restore its state as xml.
    /// </summary>
    public interface ILayoutItem : IScreen
    {
        Guid Id { get; }

        string ContentId { get; }

        int Index { get; }

        string ConfigFilePath { get; }

        ImageSource IconSource { get; }

        bool IsSelected { get; set; }

        ICommand CloseCommand { get; }

        void Update(IWorkspace workspace, int index);

        void LoadState(XElement state);

        XElement SaveState(XName name);
    }
}
