/*
 * Writes a layout to a stream and reads it back, passing each ITool to a callback.
 */
using System;
using System.Collections.Generic;
using System.IO;
using ElleVo.Framework;

namespace ElleVo.AppCore.Modules.Shell.Views
{
    public interface IWorkspaceView
    {
        void LoadLayout(Stream stream, Action<ITool> addToolCallback, Dictionary<string, ILayoutItem> itemsState);

        void SaveLayout(Stream stream);
    }
}
