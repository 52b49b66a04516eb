/*
 * Shows one structure's 3D model on a 3D map layer. The model file is loaded on a background task,
 * and the model control is built and added on the dispatcher of the thread that created this
 * object. Piles also get a name billboard above the model. When the structure changes, the model
 * is removed by Id and loaded again. The loadVersion counter makes a load that was overtaken by an
 * unload drop its result. Dispose detaches the handler and removes the model.
 */
using ElleVo.Maps3D;
using ElleVo.Maps3D.Lib3D;
using ElleVo.Maps3D.Lib3D.Controls;
using ElleVo.Common;
using ElleVo.Maps3D.Lib3D.Models;
using ElleVo.Maps3D.Models;
using ElleVo.SubseaStructures.Models;
using ElleVo.Geodetics;
using ElleVo.Geodetics.Extensions;
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using System.Windows.Threading;

namespace ElleVo.SubseaStructures.ViewModels
{
    public class StructureMap3DViewModel : IDisposable
    {
        const string MetrologyFolder = @"Shared\Metrology";

        private Dispatcher dispatcher;

        /// <summary>
        /// Each unload increments this value. A load captures the value at its start, and its
        /// dispatcher callback returns without adding anything if the value has moved on.
        /// </summary>
        private int loadVersion;

        public StructureMap3DViewModel(LayerControl layer, Structure structure)
        {
            // Without a model file the constructor returns early, leaving Layer and the dispatcher
            // unset and no handler attached; Dispose then sees a null Layer and does nothing.
            if (string.IsNullOrEmpty(structure.Model3DFile))
                return;

            // The dispatcher is captured here so that background loads can marshal the model
            // creation back to this thread.
            dispatcher = Dispatcher.CurrentDispatcher;
            this.Layer = layer;
            this.Structure = structure;

            this.LoadStructure(structure);

            structure.Changed += OnStructureChanged;
        }

        public LayerControl Layer { get; private set; }

        public ModelControl Map3DEntity { get; private set; }

        public Structure Structure { get; }

        private void LoadStructure(Structure structure)
        {
            // A missing file just skips the load; no model is shown and nothing is reported.
            if (!File.Exists(structure.Model3DFile))
                return;

            // Example: a load starts and captures 0. A change then unloads, making the counter 1,
            // and starts a second load that captures 1. When the first load's callback runs, 0
            // does not equal 1, so it returns.
            int version = this.loadVersion;
            Task.Run(() =>
            {
                // Reading and building the model levels runs on a thread-pool thread to keep the
                // UI thread free.
                var modelLevels = Lib3DDataCache.LoadModel(structure.Model3DFile, 1.0, null, false);

                // Invoke blocks the background task until the control has been built and added on
                // the dispatcher thread.
                dispatcher.Invoke(() =>
                {
                    if (version != this.loadVersion)
                        return;

                    var modelControl = Map3DEntityFactory.Create(structure.Name, modelLevels,
                        structure.Projected2D, structure.Elevation, structure.Heading, Layer.Map3D);
                    if (modelControl != null)
                    {
                        modelControl.Id = structure.Id;
                        modelControl.Object = structure;

                        if (structure.StructureType == StructureType.Pile)
                        {
                            // The billboard sits one unit above the model's top: for Bounds.Z =
                            // -10 and SizeZ = 4, height is |-6| + 1 = 7.
                            double height = Math.Abs(modelControl.Bounds.Z + modelControl.Bounds.SizeZ) + 1.0;
                            Point3D pPoint = new Point3D(0, 1.0, height);

                            ModelHelper.CreateBillboard(modelControl, structure.Name, Brushes.White, pPoint);
                        }

                        this.Map3DEntity = modelControl;

                        // added after loading in a background thread as it
                        // is added to the main dispatcher
                        modelControl.Description = "Structure";
                        Layer.Map3D.Add(Layer, modelControl);
                    }
                });
            });
        }

        private void UnloadStructure()
        {
            this.loadVersion++;
            // Removes by structure Id from the whole 3D map, which matches the Id assigned to the
            // model control.
            this.Layer.Map3D.Remove(Structure.Id);
        }

        protected void OnStructureChanged(object sender, EventArgs e)
        {
            this.UnloadStructure();
            // The reload reads the structure's current file, position, elevation and heading.
            this.LoadStructure(Structure);
        }

        public void Dispose()
        {
            if (this.Layer == null)
                return;

            this.Structure.Changed -= OnStructureChanged;
            this.UnloadStructure();
        }
    }
}
