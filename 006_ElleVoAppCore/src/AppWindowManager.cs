/*
 * Makes new windows owned by the main window unless told otherwise, and saves and restores each
 * window's placement keyed by its view model's type name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Caliburn.Micro;
using ElleVo.Framework.Services;

namespace ElleVo.AppCore
{
    class AppWindowManager : WindowManager
    {
        protected override Window CreateWindow(object rootModel, bool isDialog, object context, IDictionary<string, object> settings)
        {
            Window window = base.CreateWindow(rootModel, isDialog, context, settings);

            // The main window becomes owner when settings are null or lack an Owner key.
            if (settings != null)
            {
                if (!settings.Keys.Contains("Owner"))
                {
                    window.Owner = Application.Current.MainWindow;
                }
            }
            else
            {
                window.Owner = Application.Current.MainWindow;
            }

            return window;
        }

        protected override Window EnsureWindow(object model, object view, bool isDialog)
        {
            Window window = base.EnsureWindow(model, view, isDialog);

            if (window != null)
            {
                // Windows of one view model type share this key and so share one saved placement.
                string key = model.GetType().Name;
                window.SourceInitialized += (o, e) => { window.RestorePlacement(key); };
                window.Closing += (o, e) => { window.SavePlacement(key); };
            }

            return window;
        }
    }
}
