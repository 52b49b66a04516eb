using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Controls;
using ElleVo.Framework;

namespace ElleVo.AppCore.Modules.Shell.Views
{
    /// <summary>
    /// The view of a <see cref="ViewModels.RemoteWorkspaceViewModel"/>: another station's workspace,
    /// shown at that station's size and scaled to fit. Layouts go to and from the inner
    /// <see cref="WorkspaceView"/>.
    /// </summary>
    public partial class RemoteWorkspaceView : UserControl, IWorkspaceView
    {
        public RemoteWorkspaceView()
        {
            InitializeComponent();
        }

        public void LoadLayout(Stream stream, Action<ITool> addToolCallback, Dictionary<string, ILayoutItem> itemsState)
        {
            WorkspaceView.LoadLayout(stream, addToolCallback, itemsState);
        }

        public void SaveLayout(Stream stream)
        {
            WorkspaceView.SaveLayout(stream);
        }
    }
}
