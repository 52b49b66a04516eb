// Stand-in for Caliburn.Micro 3.x: WindowManager, shows a view model's view as a window, dialog or popup, with the settings passed in.
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Navigation;

namespace Caliburn.Micro
{
    /// <summary>A service that manages windows.</summary>
    public class WindowManager : IWindowManager
    {
        /// <summary>Initializes a new instance of the <see cref="WindowManager"/> class.</summary>
        public WindowManager()
        {
            XamlPlatformProvider.EnsureInstalled();
        }

        /// <summary>Shows a modal dialog for the specified model.</summary>
        /// <returns>The dialog result.</returns>
        public virtual bool? ShowDialog(object rootModel, object context = null, IDictionary<string, object> settings = null)
        {
            return CreateWindow(rootModel, true, context, settings).ShowDialog();
        }

        /// <summary>Shows a window for the specified model.</summary>
        public virtual void ShowWindow(object rootModel, object context = null, IDictionary<string, object> settings = null)
        {
            if (Application.Current?.MainWindow is NavigationWindow navWindow)
            {
                var view = ViewLocator.LocateForModel(rootModel, null, context);
                ViewModelBinder.Bind(rootModel, view, context);
                ApplySettings(view, settings);
                ScreenExtensions.TryActivate(rootModel);
                navWindow.Navigate(view);
            }
            else
            {
                CreateWindow(rootModel, false, context, settings).Show();
            }
        }

        /// <summary>Shows a popup at the current mouse position (unless the settings place it).</summary>
        public virtual void ShowPopup(object rootModel, object context = null, IDictionary<string, object> settings = null)
        {
            var popup = CreatePopup(rootModel, settings);
            var view = ViewLocator.LocateForModel(rootModel, popup, context);

            popup.Child = view;
            popup.SetValue(View.IsGeneratedProperty, true);

            ViewModelBinder.Bind(rootModel, popup, null);

            if (rootModel is IActivate activatable)
            {
                activatable.Activate();
            }

            if (rootModel is IDeactivate deactivator)
            {
                popup.Closed += delegate { deactivator.Deactivate(true); };
            }

            popup.IsOpen = true;
            popup.CaptureMouse();
        }

        /// <summary>Creates a popup for hosting a popup window.</summary>
        protected virtual Popup CreatePopup(object rootModel, IDictionary<string, object> settings)
        {
            var popup = new Popup();

            if (ApplySettings(popup, settings))
            {
                if (!settings.ContainsKey("PlacementTarget") && !settings.ContainsKey("Placement"))
                {
                    popup.Placement = PlacementMode.MousePoint;
                }

                if (!settings.ContainsKey("AllowsTransparency"))
                {
                    popup.AllowsTransparency = true;
                }
            }
            else
            {
                popup.AllowsTransparency = true;
                popup.Placement = PlacementMode.MousePoint;
            }

            return popup;
        }

        /// <summary>
        /// Creates a window: the model's view (wrapped in a window if it is not one) is bound to the
        /// model, its title bound to the model's DisplayName, the settings applied to the window's
        /// properties, and the model's lifecycle tied to the window's.
        /// </summary>
        protected virtual Window CreateWindow(object rootModel, bool isDialog, object context, IDictionary<string, object> settings)
        {
            var view = EnsureWindow(rootModel, ViewLocator.LocateForModel(rootModel, null, context), isDialog);
            ViewModelBinder.Bind(rootModel, view, context);

            if (string.IsNullOrEmpty(view.Title) && rootModel is IHaveDisplayName && !ConventionManager.HasBinding(view, Window.TitleProperty))
            {
                var binding = new Binding("DisplayName") { Mode = BindingMode.TwoWay };
                view.SetBinding(Window.TitleProperty, binding);
            }

            ApplySettings(view, settings);

            new WindowConductor(rootModel, view);

            return view;
        }

        /// <summary>Makes sure the view is a window or is wrapped by one.</summary>
        protected virtual Window EnsureWindow(object model, object view, bool isDialog)
        {
            if (view is Window window)
            {
                var owner = InferOwnerOf(window);
                if (owner != null && isDialog)
                {
                    window.Owner = owner;
                }
            }
            else
            {
                window = new Window
                {
                    Content = view,
                    SizeToContent = SizeToContent.WidthAndHeight,
                };

                window.SetValue(View.IsGeneratedProperty, true);

                var owner = InferOwnerOf(window);
                if (owner != null)
                {
                    window.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                    window.Owner = owner;
                }
                else
                {
                    window.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                }
            }

            return window;
        }

        /// <summary>Infers the owner of the window: the active window, else the shown main window.</summary>
        protected virtual Window InferOwnerOf(Window window)
        {
            var application = Application.Current;
            if (application == null)
            {
                return null;
            }

            var active = application.Windows.OfType<Window>().FirstOrDefault(x => x.IsActive);
            active = active ?? (application.MainWindow != null && PresentationSource.FromVisual(application.MainWindow) != null ? application.MainWindow : null);
            return active == window ? null : active;
        }

        /// <summary>Sets each setting on the target's property of the same name.</summary>
        /// <returns>True when there were settings.</returns>
        private static bool ApplySettings(object target, IEnumerable<KeyValuePair<string, object>> settings)
        {
            if (settings == null)
            {
                return false;
            }

            var type = target.GetType();

            foreach (var pair in settings)
            {
                var propertyInfo = type.GetProperty(pair.Key);
                propertyInfo?.SetValue(target, pair.Value, null);
            }

            return true;
        }
    }
}
