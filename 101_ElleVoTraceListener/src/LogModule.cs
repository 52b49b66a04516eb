/*
 * Adds a "Log" button to the ribbon and owns the one trace-listener view model that the button
 * shows and that saved layouts are restored to. StartLogging must run before the button is used or
 * a layout is restored, since until then the view model field is null. Each StartLogging call
 * disposes the previous view model before building a new one for the given directory.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Windows.Media.Imaging;
using Caliburn.Micro;
using ElleVo.Framework;
using ElleVo.Modules.Ribbon;
using ElleVo.Modules.Ribbon.Models;
using ElleVo.TraceListener.ViewModels;
using Results = ElleVo.Framework.Results.Show;

namespace ElleVo.TraceListener
{
    [Export(typeof(IModule))]
    [Export(typeof(LogModule))]
    [ModuleMetadata(ModuleSortOrder.TraceListner)]
    public class LogModule : ModuleBase, ILayoutItemFactory
    {
        TraceListenerViewModel traceListener;

        public IEnumerable<Models.LogItem> LogItems => traceListener.LogItems;

        /// <summary>
        /// With no ribbon, no button is added, but logging can still be started.
        /// </summary>
        public override void Initialize()
        {
            if (Ribbon == null)
                return;

            var group = Ribbon.FindOrCreateGroup(LocalizedResources.Strings.View, LocalizedResources.Strings.Windows);
            var icon = new BitmapImage(new Uri("pack://application:,,,/ElleVo.ResourceLibrary;component/Images/Img16_16/Notepad.png"));
            group.ControlDataCollection.Add(new ButtonData
            {
                Label = "Log",
                Command = new DelegateResultCommand(AddLogView),
                SmallImageSource = icon,
                LargeImageSource = new BitmapImage(new Uri("pack://application:,,,/ElleVo.ResourceLibrary;component/Images/Img48_48/Notepad.png")),
                ToolTipTitle = "Add Log View",
                ToolTipDescription = "Add a log viewer to the current workspace",
                ToolTipImageSource = icon,
                KeyTip = "L"
            });
        }

        /// <summary>
        /// Coroutine that shows the current view model as a tool pane; each click reuses the same
        /// instance.
        /// </summary>
        IEnumerable<IResult> AddLogView()
        {
            yield return Results.Tool(traceListener);
        }

        /// <summary>
        /// Restoring a saved layout gets the shared instance back for the trace-listener type and
        /// null for any other type, so this factory handles only that one pane.
        /// </summary>
        public ILayoutItem CreateLayoutItem(Type type, string contentId)
        {
            if (type == typeof(TraceListenerViewModel))
                return traceListener;
            return null;
        }

        /// <summary>
        /// The old view model is disposed first so its trace listener and open file are released.
        /// If construction then fails, the field stays null rather than pointing at the disposed
        /// one.
        /// </summary>
        public void StartLogging(string logFileDirectory)
        {
            try
            {
                traceListener?.Dispose();
                traceListener = null;
                traceListener = new TraceListenerViewModel(logFileDirectory);
            }
            catch
            {
                //Just a best effort to couple log calls to the file system.
            }
        }

        void StopLogging()
        {
            try
            {
                traceListener?.Dispose();
                traceListener = null;
            }
            catch
            {
                // ignored
            }
        }
    }
}
