/*
 * Base for viewport tools. Load hooks seven mouse events of the map's HelixViewport3D to virtual
 * handlers that subclasses override, and Dispose unhooks the same seven. The isRegistered flag
 * guards both directions, so repeated Load calls don't subscribe twice and Dispose on an unloaded
 * tool does nothing to the viewport. map3D is assigned only at registration.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Caliburn.Micro;
using ElleVo.Common.Interfaces;
using ElleVo.Maps3D.Lib3D.Controls;
using ElleVo.Maps3D.Models;
using ElleVo.Maps3D.Tools.ViewModels;
using System;
using System.Xml.Linq;

namespace ElleVo.Maps3D.Tools
{
    public abstract class Tool : PropertyChangedBase, IDisposable, ITool
    {
        protected Map3D map3D;
        protected ContextMenuViewModel contextMenu;

        private Cursor toolCursor;

        /// <summary>
        /// Also read by subclasses, such as PolylineTool, before touching map3D during Dispose.
        /// </summary>
        protected bool isRegistered;

        /// <summary>
        /// The extra arguments are ignored here. ToolsLayer passes itself as o1.
        /// </summary>
        public virtual void Load(Map3D map3d, object o1 = null, object o2 = null)
        {
            RegisterEvents(map3d);
        }

        public void RegisterEvents(Map3D map3d)
        {
            // While registered, a call with a different map is ignored and map3D keeps the first
            // one.
            if (!isRegistered)
            {
                map3D = map3d;
                // Despite the handler names, PreviewMouseDown and PreviewMouseUp fire for every
                // button, so overrides must check ChangedButton themselves.
                map3d.HelixViewport3D.PreviewMouseDown += OnMouseLeftButtonDown;
                map3d.HelixViewport3D.PreviewMouseMove += OnMouseMove;
                map3d.HelixViewport3D.PreviewMouseUp += OnMouseLeftButtonUp;
                map3d.HelixViewport3D.LostMouseCapture += OnLostMouseCapture;
                map3d.HelixViewport3D.MouseLeave += OnMouseLeave;
                map3d.HelixViewport3D.PreviewMouseRightButtonUp += OnMouseRightButtonUp;
                map3d.HelixViewport3D.PreviewMouseDoubleClick += OnMouseDoubleClick;

                isRegistered = true;
            }
        }

        public virtual void OnMouseLeftButtonDown(object sender, MouseButtonEventArgs e) { }

        public virtual void OnMouseMove(object sender, MouseEventArgs e) { }

        public virtual void OnMouseLeftButtonUp(object sender, MouseButtonEventArgs e) { }

        public virtual void OnLostMouseCapture(object sender, MouseEventArgs e) { }

        public virtual void OnMouseLeave(object sender, MouseEventArgs e){ }

        public virtual void OnMouseRightButtonUp(object sender, MouseButtonEventArgs e){ }

        public virtual void OnMouseDoubleClick(object sender, MouseButtonEventArgs e){ }

        protected Cursor ToolCursor
        {
            get
            {
                return toolCursor;
            }
            set
            {
                toolCursor = value;
            }
        }

        public ContextMenuViewModel ContextMenu
        {
            get
            {
                return contextMenu;
            }
            set
            {
                contextMenu = value;
            }
        }

        /// <summary>
        /// ToolsLayer checks this for a ribbon ToggleButtonData, which it unchecks when this tool
        /// is replaced.
        /// </summary>
        public object Source { get; set; }

        public bool IsClosing { get; set; }

        public virtual bool CanSave { get { return false; } }

        /// <summary>
        /// Defaults to no state to save, matching CanSave being false.
        /// </summary>
        public virtual XElement Save()
        {
            return null;
        }

        public virtual void Dispose()
        {
            if (isRegistered)
            {
                map3D.HelixViewport3D.PreviewMouseDown -= OnMouseLeftButtonDown;
                map3D.HelixViewport3D.PreviewMouseMove -= OnMouseMove;
                map3D.HelixViewport3D.PreviewMouseUp -= OnMouseLeftButtonUp;
                map3D.HelixViewport3D.LostMouseCapture -= OnLostMouseCapture;
                map3D.HelixViewport3D.MouseLeave -= OnMouseLeave;
                map3D.HelixViewport3D.PreviewMouseRightButtonUp -= OnMouseRightButtonUp;
                map3D.HelixViewport3D.PreviewMouseDoubleClick -= OnMouseDoubleClick;

                // Resetting the flag makes a second Dispose, or a later Load, behave correctly.
                isRegistered = false;
            }
        }
    }
}
