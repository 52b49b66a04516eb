using Caliburn.Micro;
using System;
using System.Windows.Input;

namespace ElleVo.Maps.Tools
{
    /// <summary>
    /// Base class for map tools.
    /// </summary>
    internal abstract class Tool : PropertyChangedBase, ITool
    {
        private bool isSelected;

        protected Tool(ToolsLayer toolsLayer)
        {
            ToolsLayer = toolsLayer;
        }

        /// <summary>
        /// Lets tools built with a null layer, such as MEF-created ones, be given one afterwards,
        /// and returns the tool for chaining.
        /// </summary>
        public Tool WithToolsLayer(ToolsLayer toolsLayer)
        {
            ToolsLayer = toolsLayer;
            return this;
        }

        protected ToolsLayer ToolsLayer
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets the name of the tool to use as the display in the UI.
        /// </summary>
        public string DisplayName
        {
            get;
            protected set;
        }

        /// <summary>
        /// Gets the small image source for the tool to use as the display in the UI.
        /// </summary>
        public System.Windows.Media.ImageSource SmallImageSource
        {
            get;
            protected set;
        }

        /// <summary>
        /// Gets the <see cref="Map"/> on which the tool operates.
        /// </summary>
        public Map Map
        {
            get;
            internal set;
        }

        /// <summary>
        /// Gets the <see cref="MapViewport"/> control displaying the map.
        /// </summary>
        protected MapViewport MapViewport => Map.Viewport;

        /// <summary>
        /// Gets the cursor shown when this tool is selected.
        /// </summary>
        protected Cursor ToolCursor
        {
            get;
            set;
        }

        /// <summary>
        /// Raises both PropertyChanged and IsSelectedChanged, only when the value actually changes.
        /// </summary>
        public bool IsSelected
        {
            get { return isSelected; }
            set
            {
                if (isSelected == value)
                    return;

                isSelected = value;
                NotifyOfPropertyChange(() => IsSelected);

                IsSelectedChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public event EventHandler<EventArgs> IsSelectedChanged;

        /// <summary>
        /// Derived tools that override this without calling base capture directly and never
        /// subscribe to LostMouseCapture.
        /// </summary>
        public virtual void OnMouseDown(MouseButtonEventArgs e)
        {
            if (MapViewport.CaptureMouse())
            {
                MapViewport.LostMouseCapture += OnViewportLostMouseCapture;
            }
        }

        public virtual void OnMouseMove(MouseEventArgs e)
        {
        }

        public virtual void OnMouseUp(MouseButtonEventArgs e)
        {
            MapViewport.ReleaseMouseCapture();
        }

        public virtual void OnKeyDown(KeyEventArgs e)
        {
        }

        public virtual void CancelCurrentOperation()
        {
        }

        public virtual void HandleUnselected()
        {
        }

        public virtual void Clear()
        {
        }

        /// <summary>
        /// Unsubscribes before the callback, so each successful capture yields at most one
        /// notification.
        /// </summary>
        private void OnViewportLostMouseCapture(object sender, MouseEventArgs e)
        {
            var viewport = sender as MapViewport;
            if (viewport == null)
                return;

            viewport.LostMouseCapture -= OnViewportLostMouseCapture;

            HandleViewportLostMouseCapture();
        }

        public virtual void HandleViewportLostMouseCapture()
        {
        }
    }
}
