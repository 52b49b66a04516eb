using System.Reflection;
using Caliburn.Micro;

namespace ElleVo
{
    /// <summary>
    /// Extension methods that every ElleVo namespace sees: activating and deactivating child view
    /// models (the Caliburn.Micro lifecycle as extension methods), and the name of the executing
    /// assembly.
    /// </summary>
    public static class ExtensionMethods
    {
        /// <summary>
        /// Activates the item if it can be activated (implements <see cref="IActivate"/>), otherwise
        /// does nothing.
        /// </summary>
        public static void TryActivate(this object potentialActivatable)
        {
            ScreenExtensions.TryActivate(potentialActivatable);
        }

        /// <summary>
        /// Deactivates the item, closing it when <paramref name="close"/> is true, if it can be
        /// deactivated (implements <see cref="IDeactivate"/>), otherwise does nothing.
        /// </summary>
        public static void TryDeactivate(this object potentialDeactivatable, bool close = false)
        {
            ScreenExtensions.TryDeactivate(potentialDeactivatable, close);
        }

        /// <summary>
        /// Activates the child whenever the parent is activated.
        /// </summary>
        public static void ActivateWith(this IActivate child, IActivate parent)
        {
            ScreenExtensions.ActivateWith(child, parent);
        }

        /// <summary>
        /// Deactivates the child whenever the parent is deactivated.
        /// </summary>
        public static void DeactivateWith(this IDeactivate child, IDeactivate parent)
        {
            ScreenExtensions.DeactivateWith(child, parent);
        }

        /// <summary>
        /// The simple name of the assembly that holds this code (the framework assembly).
        /// </summary>
        public static string GetExecutingAssemblyName()
        {
            return Assembly.GetExecutingAssembly().GetName().Name;
        }
    }
}
