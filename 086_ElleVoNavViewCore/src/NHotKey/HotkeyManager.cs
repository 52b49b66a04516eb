/*
 * Registers named keyboard shortcuts with Windows through one shared hidden window and routes each
 * WM_HOTKEY message to the handler stored for that name. Two dictionaries map names to
 * registration ids and ids to handlers, and AddOrReplace and Remove keep them in step.
 */
using System;
using System.Collections.Generic;
using System.Windows.Input;
using System.Windows.Interop;

namespace ElleVo.NavViewCore.NHotKey
{
    /// <summary>
    /// System-wide hotkeys: each name is registered with Windows (RegisterHotKey) on a message-only
    /// window, and WM_HOTKEY calls the handler given for it. Call from the UI thread.
    /// </summary>
    public class HotkeyManager
    {
        private const int WmHotkey = 0x0312;
        /// <summary>
        /// The single instance, and with it the window, is created when Current is first read, on
        /// the thread that reads it.
        /// </summary>
        private static readonly Lazy<HotkeyManager> current = new Lazy<HotkeyManager>(() => new HotkeyManager());

        private readonly Dictionary<string, int> ids = new Dictionary<string, int>();
        private readonly Dictionary<int, Hotkey> hotkeys = new Dictionary<int, Hotkey>();
        private readonly HwndSource source;
        /// <summary>
        /// Ids start at 1 and only ever grow, so an id freed by Remove is never reused.
        /// </summary>
        private int nextId = 0x0001;

        private HotkeyManager()
        {
            // A ParentWindow of -3 (HWND_MESSAGE) gives a window that receives messages but is
            // never shown.
            var parameters = new HwndSourceParameters("Hotkeys") { HwndSourceHook = HandleMessage, ParentWindow = new IntPtr(-3) };
            source = new HwndSource(parameters);
        }

        public static HotkeyManager Current => current.Value;

        public void AddOrReplace(string name, Key key, ModifierKeys modifiers, EventHandler<HotkeyEventArgs> handler)
        {
            // Dropping any existing registration first lets a name be rebound to another key.
            Remove(name);
            var id = nextId++;
            var virtualKey = (uint)KeyInterop.VirtualKeyFromKey(key);
            var flags = (HotkeyFlags)(uint)modifiers | HotkeyFlags.NoRepeat;
            // On failure the id is used up and the earlier binding is already gone, so the name is
            // left with no hotkey.
            if (!NativeMethods.RegisterHotKey(source.Handle, id, flags, virtualKey))
                throw new InvalidOperationException($"Hotkey {modifiers}+{key} for {name} is already registered by another program");
            ids[name] = id;
            hotkeys[id] = new Hotkey(name, handler);
        }

        public void Remove(string name)
        {
            if (!ids.TryGetValue(name, out var id))
                return;
            NativeMethods.UnregisterHotKey(source.Handle, id);
            ids.Remove(name);
            hotkeys.Remove(id);
        }

        private IntPtr HandleMessage(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            // wParam carries the id given to RegisterHotKey; messages for ids not in the table are
            // ignored.
            if (msg == WmHotkey && hotkeys.TryGetValue(wParam.ToInt32(), out var hotkey))
            {
                var e = new HotkeyEventArgs(hotkey.Name);
                hotkey.Handler?.Invoke(this, e);
                // The handler decides whether the message counts as handled through e.Handled.
                handled = e.Handled;
            }
            return IntPtr.Zero;
        }

        private class Hotkey
        {
            public Hotkey(string name, EventHandler<HotkeyEventArgs> handler)
            {
                Name = name;
                Handler = handler;
            }

            public string Name { get; }

            public EventHandler<HotkeyEventArgs> Handler { get; }
        }
    }
}
