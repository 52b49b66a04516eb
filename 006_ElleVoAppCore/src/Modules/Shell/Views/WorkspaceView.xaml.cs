/*
 * Implements IWorkspaceView by handing layout persistence of its Manager to LayoutUtility, keeping
 * no state of its own; callers supply the stream for each load or save.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Controls;
using ElleVo.Framework;

namespace ElleVo.AppCore.Modules.Shell.Views
{
    /// <summary>
    /// Docks the workspace's tools; its layout is saved and restored through LayoutUtility.
    /// </summary>
    public partial class WorkspaceView : UserControl, IWorkspaceView
    {
        public WorkspaceView()
        {
            InitializeComponent();
        }

        public void LoadLayout(Stream stream, Action<ITool> addToolCallback, Dictionary<string, ILayoutItem> itemsState)
        {
            // The stream, the add-tool callback and the item-state dictionary pass unchanged to
            // LayoutUtility, along with this view's Manager.
            LayoutUtility.LoadLayout(Manager, stream, addToolCallback, itemsState);
        }

        public void SaveLayout(Stream stream)
        {
            LayoutUtility.SaveLayout(Manager, stream);
        }
    }
}
