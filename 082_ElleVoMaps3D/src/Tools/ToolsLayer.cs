/*
 * Owns the list of tools and the one currently active. Setting Tool disposes the previous tool,
 * unchecking its ribbon toggle if Source is one, and then loads the new tool against the map. A
 * single selection list is created here and handed to the SelectionTool through the params AddTool
 * overload.
 */
using System;
using System.Linq;
using HelixToolkit.Wpf;
using ElleVo.Maps3D.Lib3D;
using ElleVo.Maps3D.Lib3D.Controls;
using ElleVo.Maps3D.Models;
using System.ComponentModel.Composition;
using System.Collections.Generic;
using System.Windows.Media.Media3D;
using ElleVo.Common.ViewModel;

namespace ElleVo.Maps3D.Tools
{
    [Export(typeof (ToolsLayer))]
    public class ToolsLayer : BindableObject, IDisposable
    {
        private List<Tool> tools;
        private Tool selectedTool;
        Map3D map3D;

        public ToolsLayer(Map3D map3d)
        {
            map3D = map3d;

            tools = new List<Tool>();
            // Created before the tools are added, so the params overload has a list to hand over.
            SelectedObjects = new List<Tuple<LodControlBase, BoundingBoxVisual3D>>();

            AddTool(new MeasurementTool());
            AddTool(new PolylineTool());
            // The selection tool goes through the params overload, which hands over
            // the shared list.
            AddTool(new Tool[] { new SelectionTool() });
            AddTool(new SpotDepthTool());
        }

        public IList<Tuple<LodControlBase, BoundingBoxVisual3D>> SelectedObjects { get; set; }

        public void AddTool(params Tool[] items)
        {
            foreach(var i in items)
                tools.Add(i);

            // This runs after every params call, so any SelectionTool already in the list,
            // including one added earlier, receives the shared list.
            var selection = Tools.FirstOrDefault(i => i is SelectionTool);
            if (selection != null)
                (selection as SelectionTool).SelectedObjects = SelectedObjects;
        }

        /// <summary>
        /// Unlike the params overload, this neither shares the selection list nor accepts null.
        /// </summary>
        public void AddTool(Tool tool)
        {
            if (tool != null)
                tools.Add(tool);
        }

        public IEnumerable<Tool> Tools
        {
            get { return tools; }
        }

        public Tool Tool 
        {
            get { return selectedTool; }
            set
            {
                // Assigning the active tool again does nothing, so it is neither disposed nor
                // reloaded.
                if (selectedTool != value)
                {
                    if (selectedTool != null)
                    {
                        if (selectedTool.Source is Modules.Ribbon.Models.ToggleButtonData)
                            (selectedTool.Source as Modules.Ribbon.Models.ToggleButtonData).IsChecked = false;
                        selectedTool.Dispose();
                    }

                    selectedTool = value;

                    if (selectedTool != null)
                    {
                        // The layer itself is passed as o1. Loading registers the viewport events.
                        selectedTool.Load(map3D, this);
                    }

                    OnPropertyChanged("Tool");
                }
            }
        }

        public void Dispose()
        {
            // Inactive tools are disposed too. Because Tool.Dispose checks isRegistered, unloaded
            // tools only reset their own fields.
            foreach (var tool in tools)
                tool.Dispose();
        }
    }
}
