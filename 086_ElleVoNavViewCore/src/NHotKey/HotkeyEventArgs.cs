using System;

namespace ElleVo.NavViewCore.NHotKey
{
    /// <summary>
    /// Provides data for the <see cref="HotkeyManager.HotkeyPressed"/> event,
    /// </summary>
    public class HotkeyEventArgs : EventArgs
    {
        /// <summary>
        /// Fixed at construction; Name exposes it read-only.
        /// </summary>
        private readonly string name;

        /// <summary>
        /// Internal, so only this assembly creates these args.
        /// </summary>
        internal HotkeyEventArgs(string name)
        {
            this.name = name;
        }

        /// <summary>
        /// Gets the name of the hotkey that was hit.
        /// </summary>
        /// <value>The name of the hotkey which was hit.</value>
        public string Name => this.name;

        /// <summary>
        /// Gets or sets a value indicating whether the hot key event has been handled.
        /// </summary>
        /// <value>A value indicating whether the hot key event has been handled.</value>
        public bool Handled
        {
            // Handlers can set this; this class itself does not act on it.
            get;
            set;
        }
    }

}
