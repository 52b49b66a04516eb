/*
 * Hosts the map's editing tools as a layer, builds a fixed set of tools, and routes viewport mouse
 * and key input to whichever one is selected. Every tool passes through AddTool, which binds it to
 * the map and listens for changes to its selection flag, so selecting through SelectedTool or
 * through a tool's own IsSelected both end with a single active tool. Switching tools cancels the
 * previous tool's operation before it is marked unselected. The two shared tools are built on
 * collections owned by a SharedToolLayerManager, which Cleanup releases.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using ElleVo.Maps.Views;

namespace ElleVo.Maps.Tools
{
    internal class ToolsLayer : InteractiveEntityLayer
    {
        public int AngleSnapUnit { get; private set; } = 1;
        public int LengthSnapUnit { get; private set; } = 1;

        private readonly List<Tool> tools;
        private Tool selectedTool;
        private readonly SharedToolLayerManager sharedToolLayerManager;

        public ToolsLayer(Map map) : base(map, "Tools", Guid.NewGuid())
        {
            IsHitTestVisible = true;
            Focusable = true;

            // The manager has to exist before the shared ruler and radius tools below, because
            // they are constructed from its SharedTools.
            sharedToolLayerManager = SharedToolLayerManager.Create(this);

            tools = new List<Tool>();

            PanTool = new PanTool(this);
            AddTool(PanTool);

            ZoomWindowTool = new ZoomWindowTool(this);
            AddTool(ZoomWindowTool);

            RulerTool = new SingleRulerTool(this);
            AddTool(RulerTool);

            MultiRulerTool = new MultiRulerTool(this);
            AddTool(MultiRulerTool);

            SharedRulerTool = new SharedMultiRulerTool(sharedToolLayerManager.SharedTools);
            SharedRulerTool.WithToolsLayer(this);
            AddTool(SharedRulerTool);

            RadiusTool = new SingleRadiusTool(this);
            AddTool(RadiusTool);

            MultiRadiusTool = new MultiRadiusTool(this);
            AddTool(MultiRadiusTool);

            SharedRadiusTool = new SharedMultiRadiusTool(sharedToolLayerManager.SharedTools);
            SharedRadiusTool.WithToolsLayer(this);
            AddTool(SharedRadiusTool);

            SinglePointTool = new SinglePointTool(this);
            AddTool(SinglePointTool);

            MultiPointTool = new MultiPointTool(this);
            AddTool(MultiPointTool);

            // Pan is selected last, after every tool is registered, so the layer starts in panning
            // mode with all selection handlers already attached.
            SelectedTool = PanTool;
        }

        /// <summary>
        /// Each item gets the layer's map, a handler for its selection flag and a place in the
        /// list; adding the same tool twice subscribes the handler twice and lists the tool twice.
        /// </summary>
        public void AddTool(params Tool[] items)
        {
            foreach (var item in items)
            {
                item.Map = Map;
                item.IsSelectedChanged += OnToolSelectedChanged;
                tools.Add(item);
            }
        }

        /// <summary>
        /// Only a tool turning selected is acted on; a tool turning its flag off is ignored, and
        /// senders that are not a Tool are skipped.
        /// </summary>
        private void OnToolSelectedChanged(object sender, EventArgs e)
        {
            if (!(sender is Tool t))
                return;

            if (t.IsSelected)
                SelectedTool = t;
        }

        public IEnumerable<Tool> Tools => tools;

        public PanTool PanTool { get; }

        public ZoomWindowTool ZoomWindowTool { get; }

        public SingleRulerTool RulerTool { get; }

        public MultiRulerTool MultiRulerTool { get; }

        public SharedMultiRulerTool SharedRulerTool { get; }

        public SingleRadiusTool RadiusTool { get; }

        public MultiRadiusTool MultiRadiusTool { get; }

        public SharedMultiRadiusTool SharedRadiusTool { get; }

        public SinglePointTool SinglePointTool { get; }

        public MultiPointTool MultiPointTool { get; }

        public event EventHandler<EventArgs> SelectedToolChanged;

        public Tool SelectedTool
        {
            get
            {
                return selectedTool;
            }
            set
            {
                // If setting IsSelected below raises IsSelectedChanged, the handler assigns the
                // same tool again, and this reference check stops that re-entry.
                if (!ReferenceEquals(selectedTool, value))
                {
                    if (selectedTool != null)
                    {
                        // The old tool abandons any half-finished operation before
                        // HandleUnselected and the flag change, so no partial drag or measurement
                        // carries over to the new tool.
                        selectedTool.CancelCurrentOperation();
                        selectedTool.HandleUnselected();
                        selectedTool.IsSelected = false;
                    }
                    selectedTool = value;
                    if (selectedTool != null)
                    {
                        selectedTool.IsSelected = true;
                    }

                    SelectedToolChanged?.Invoke(this, EventArgs.Empty);
                }
            }
        }

        public void OnMouseDown(MapViewport mapViewport, MouseButtonEventArgs e)
        {
            if (mapViewport == null || selectedTool == null)
                return;

            // Only a press moves keyboard focus to the viewport; move and release are forwarded as
            // they come.
            mapViewport.Focus();
            selectedTool.OnMouseDown(e);
        }

        public void OnMouseMove(MapViewport mapViewport, MouseEventArgs e)
        {
            if (mapViewport == null || selectedTool == null)
                return;

            selectedTool.OnMouseMove(e);
        }

        public void OnMouseUp(MapViewport mapViewport, MouseButtonEventArgs e)
        {
            if (mapViewport == null || selectedTool == null)
                return;

            selectedTool.OnMouseUp(e);
        }

        public void OnPreviewKeyDown(MapViewport mapViewport, KeyEventArgs e)
        {
            if (mapViewport == null || selectedTool == null)
                return;

            // Escape cancels the active tool's current operation; other keys are left alone and
            // the event is not marked handled.
            if (e.Key == Key.Escape)
                selectedTool.CancelCurrentOperation();
        }

        /// <summary>
        /// Clears every registered tool, shared ones included, and then the map's displayed
        /// coordinate.
        /// </summary>
        public void ClearTools()
        {
            foreach (var tool in Tools)
                tool.Clear();
            Map.ClearDisplayCoordinate();
        }

        /// <summary>
        /// Unlike ClearTools, this touches only the two shared tools before releasing the shared
        /// manager.
        /// </summary>
        public void Cleanup()
        {
            SharedRadiusTool.Clear();
            SharedRulerTool.Clear();
            sharedToolLayerManager.Cleanup();
        }
    }
}
