/*
 * Static factory methods that build coroutine results for showing tools, windows, screens,
 * dialogs, message boxes, common dialogs and popups, so callers can yield them from a
 * Caliburn.Micro coroutine. Each method only constructs the result, and nothing appears until the
 * coroutine runner calls Execute. Overloads that take an instance show that instance. The
 * type-only Tool, Window and Screen overloads let the result fetch one from the IoC container when
 * it executes. ShowToolAsync is the one member that runs a result itself.
 */
using Caliburn.Micro;
using System.Collections.Generic;
using System.Threading.Tasks;
using System;
using System.Windows;

namespace ElleVo.Framework.Results
{
    public static class Show
    {
        public static ShowCommonDialogResult CommonDialog(Microsoft.Win32.CommonDialog commonDialog)
        {
            return new ShowCommonDialogResult(commonDialog);
        }

        public static ShowToolResult<TTool> Tool<TTool>(int? maxInstances = null, Action<TTool> onToolCreated = null) where TTool : ITool
        {
            // The callback becomes OnInstanceResolved, so it receives the tool after it is
            // resolved and before the shell shows it.
            return new ShowToolResult<TTool>(maxInstances) { OnInstanceResolved = onToolCreated };
        }

        public static ShowToolResult<TTool> Tool<TTool>(TTool tool, int? maxInstances = null) where TTool : ITool
        {
            return new ShowToolResult<TTool>(tool, maxInstances);
        }

        public static Task ShowToolAsync(ITool tool, int? maxInstances = null, CoroutineExecutionContext context = null)
        {
            // Wraps the single tool result in an enumerator so Coroutine.ExecuteAsync can run it.
            // The task finishes when the result raises Completed, which ShowToolResult does right
            // after asking the shell to show the tool.
            var enumerator = new List<IResult>
            {
                Tool(tool, maxInstances)
            }.GetEnumerator();
            return Coroutine.ExecuteAsync(enumerator, context);
        }

        public static ShowWindowResult<TWindow> Window<TWindow>(object context = null, IDictionary<string, object> settings = null) where TWindow : IWindow
        {
            // Without a given instance, the window is fetched from the IoC container only when the
            // result executes.
            return new ShowWindowResult<TWindow>(context, settings);
        }

        public static ShowWindowResult<TWindow> Window<TWindow>(TWindow window, object context = null, IDictionary<string, object> settings = null) where TWindow : IWindow
        {
            return new ShowWindowResult<TWindow>(window, context, settings);
        }

        public static ShowScreenResult<TScreen> Screen<TScreen>(object context = null, IDictionary<string, object> settings = null) where TScreen : Caliburn.Micro.IScreen
        {
            return new ShowScreenResult<TScreen>(context, settings);
        }

        public static ShowScreenResult<TScreen> Screen<TScreen>(TScreen Screen, object context = null, IDictionary<string, object> settings = null) where TScreen : Caliburn.Micro.IScreen
        {
            return new ShowScreenResult<TScreen>(Screen, context, settings);
        }
        public static ShowScreenDialogResult<TScreen> ScreenDialog<TScreen>(TScreen Screen, object context = null, IDictionary<string, object> settings = null) where TScreen : Caliburn.Micro.IScreen
        {
            return new ShowScreenDialogResult<TScreen>(Screen, context, settings);
        }

        public static ShowWindowDialogResult<TWindow> WindowDialog<TWindow>(TWindow Window, object context = null, IDictionary<string, object> settings = null) where TWindow : IWindow
        {
            return new ShowWindowDialogResult<TWindow>(Window, context, settings);
        }

        public static ShowDialogResult<T> Dialog<T>(T vm, object context = null, IDictionary<string, object> settings = null) where T : class
        {
            // Null settings make ShowDialogResult fall back to its shared default settings.
            return new ShowDialogResult<T>(vm, context, settings);
        }

        public static ShowMessageBoxResult MessageBox(string message)
        {
            // Passes an empty caption, where the constructor's own default would be null.
            return new ShowMessageBoxResult(message, string.Empty);
        }

        public static ShowMessageBoxResult MessageBox(string message, string caption)
        {
            return new ShowMessageBoxResult(message, caption);
        }

        public static ShowMessageBoxResult MessageBox(string message, string caption, MessageBoxButton options, MessageBoxImage image)
        {
            return new ShowMessageBoxResult(message, caption, options, image);
        }

        public static ShowMessageBoxResult MessageBox(string message, string caption, MessageBoxButton options, MessageBoxImage image, MessageBoxButton defaultButton)
        {
            return new ShowMessageBoxResult(message, caption, options, image, defaultButton);
        }

        public static ShowMessageBoxResult MessageBox(string message, string caption, MessageBoxButton options, MessageBoxImage image, MessageBoxButton defaultButton, Action<IMessageBox> callback)
        {
            return new ShowMessageBoxResult(message, caption, options, image, defaultButton, callback);
        }

        public static ShowPopupResult Popup(object rootModel, object context = null, IDictionary<string, object> settings = null)
        {
            return new ShowPopupResult(rootModel, context, settings);
        }
    }
}
