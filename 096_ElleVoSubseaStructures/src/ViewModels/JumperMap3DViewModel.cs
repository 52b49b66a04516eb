/*
 * Builds and maintains the 3D map entity for a single jumper: a pipe along the jumper's
 * coordinates, with corners rounded to the jumper's bend radius, placed on the layer's map with a
 * name billboard and a look-at point at the jumper's midpoint. The constructor prepares frozen
 * materials and coloured sphere models, loads once, and then subscribes to Jumper.Changed. Each
 * change removes the entity by jumper Id and loads it again. Geometry is built on a thread-pool
 * task and handed back to the dispatcher of the thread that called LoadJumper, where a version
 * counter drops the results of loads that a later call has superseded. Dispose unsubscribes and
 * removes the entity.
 */
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using System.Windows.Threading;
using System.Threading;
using ElleVo.Common;
using ElleVo.Common.Coordinates;
using ElleVo.Common.Interfaces;
using ElleVo.Common.Units;
using ElleVo.Geodetics.Extensions;
using ElleVo.Maps3D;
using ElleVo.Maps3D.Lib3D.Models;
using ElleVo.Maps3D.Models;
using ElleVo.SubseaStructures.Models;

namespace ElleVo.SubseaStructures.ViewModels
{
    using System.Threading.Tasks;

    public class JumperMap3DViewModel : IDisposable
    {
        private const string MetrologyFolder = "Shared\\Metrology";
        /// <summary>
        /// 1.0833333 ft is 13/12 ft, so the pipe diameter is 13 inches.
        /// </summary>
        private static Length JumperDiameter = Length.FromFeet(1.0833333333333333);
        private static Length JumperBendRadius = Length.FromFeet(1.25);

        public JumperMap3DViewModel(LayerControl layer, Jumper jumper)
        {
            Layer = layer;
            Jumper = jumper;

            // Each material group is frozen, which makes it immutable and readable from other
            // threads. This matters because CreateJumper3D runs on a thread-pool task and reads
            // activeMaterial there.
            activeMaterial = new MaterialGroup();
            activeMaterial.Children.Add(new DiffuseMaterial(Brushes.Silver));
            activeMaterial.Children.Add(new SpecularMaterial(Brushes.Silver, 15));
            activeMaterial.Freeze();

            underTestMaterial = new MaterialGroup();
            underTestMaterial.Children.Add(new DiffuseMaterial(Brushes.Salmon));
            underTestMaterial.Freeze();

            externalTestCompleteMaterial = new MaterialGroup();
            externalTestCompleteMaterial.Children.Add(new DiffuseMaterial(Brushes.Yellow));
            externalTestCompleteMaterial.Freeze();

            testCompleteMaterial = new MaterialGroup();
            testCompleteMaterial.Children.Add(new DiffuseMaterial(Brushes.PaleGreen));
            testCompleteMaterial.Freeze();

            var hpTestMaterial = new MaterialGroup();
            hpTestMaterial.Children.Add(new DiffuseMaterial(Brushes.Red));
            hpTestMaterial.Freeze();

            var lpTestMaterial = new MaterialGroup();
            lpTestMaterial.Children.Add(new DiffuseMaterial(Brushes.Blue));
            lpTestMaterial.Freeze();

            // The 0.5 ft sphere is cloned twice so that each copy can take its own material. The
            // `as` cast requires the sphere's Content to be a GeometryModel3D; otherwise the
            // material assignment on the next line throws.
            var testModel = ModelHelper.CreateSphere(Length.FromFeet(.5),Colors.Gray);

            hpTestModel = testModel.Content.Clone() as GeometryModel3D;
            hpTestModel.Material = hpTestMaterial;

            lpTestModel = testModel.Content.Clone() as GeometryModel3D;
            lpTestModel.Material = lpTestMaterial;


            // The jumper is loaded before the Changed handler is attached, so the constructor
            // itself never triggers a reload through the handler.
            LoadJumper(jumper);            
            Jumper.Changed += OnJumperChanged;                
        }

        public Jumper Jumper { get; }
        
        public LayerControl Layer { get; private set;}

        public ElleVo.Maps3D.Lib3D.Controls.ModelControl Map3DEntity { get; private set; }
        
        public void LoadJumper(Jumper jumperParam)
        {
            // This try covers only capturing the dispatcher, taking a version and starting the
            // task. Exceptions raised inside the task or inside the dispatcher callback are not
            // caught here.
            try
            {
                var dispatcher = Dispatcher.CurrentDispatcher;
                // Every call gets a fresh, increasing number. For example, if calls 1 and 2 both
                // start, loadVersion is already 2 when call 1's callback runs, so call 1 returns
                // without adding anything.
                var version = Interlocked.Increment(ref loadVersion);

                Task.Run(() =>
                {
                    // If pipe creation fails, CreateJumper3D returns null, and that null model is
                    // what gets wrapped in ModelLevels.
                    var newModel = CreateJumper3D(jumperParam);
                    CreateConnector(jumperParam);
                    ModelLevels newModels = new ModelLevels(newModel);
                    // Invoke blocks the task thread until the dispatcher has run the delegate, so
                    // the entity is created on the thread that owns the map.
                    dispatcher.Invoke(() =>
                    {
                        // A load superseded by a later one adds nothing.
                        if (version != Volatile.Read(ref loadVersion))
                            return;
                        var modelEntity = Map3DEntityFactory.Create(jumperParam.Name, newModels, jumperParam.Projected2D, jumperParam.Elevation, jumperParam.Heading, Layer.Map3D);
                        // When the factory returns null, nothing is added and Map3DEntity keeps
                        // its previous value.
                        if (modelEntity != null)
                        {
                            modelEntity.Object = jumperParam;
                            modelEntity.Id = jumperParam.Id;
                            jumperParam.GetMidPoint();
                            var midVector = jumperParam.GetRelativeMidPoint();
                            var absMidPoint = jumperParam.Projected2D.ToPoint3D(jumperParam.Elevation);
                            // The look-at point is the absolute origin plus the relative midpoint
                            // vector. For example, an origin of (100, 200, -50) plus a vector of
                            // (10, 0, 2) gives (110, 200, -48).
                            var lookAt = new Point3D(absMidPoint.X + midVector.X, absMidPoint.Y + midVector.Y, absMidPoint.Z + midVector.Z);
                            modelEntity.LookAt = lookAt;
                            ModelHelper.CreateBillboard(modelEntity, jumperParam.Name, Brushes.White, new Point3D(0, 0, 2), true, midVector, "Arial", 13);
                            modelEntity.Description = "Jumper";
                            Map3DEntity = modelEntity;
                            Layer.Map3D.Add(Layer, modelEntity);
                        }
                    });
                });
            }
            catch (Exception)
            {
                // do nothing
            }
        }

        /// <summary>
        /// Written with Interlocked.Increment by LoadJumper and read with Volatile.Read on the
        /// dispatcher, so the comparison there sees the latest call.
        /// </summary>
        private int loadVersion;
        private GeometryModel3D hpTestModel;
        private GeometryModel3D lpTestModel;
        /// <summary>
        /// Wraps the given model in ModelLevels and places it at the given position with an empty
        /// heading. The entity is tagged with the item's Id and object so it can later be found or
        /// removed by that Id.
        /// </summary>
        public void LoadConnector(IUniqueName item, string name, Projected2D proj, Length elevation, Model connector)
        {
            var modelLevels = new ModelLevels(connector);
            var connectorEntity = Map3DEntityFactory.Create(name, modelLevels, proj, elevation, Angle.Empty, Layer.Map3D);
            connectorEntity.Id = item.Id;
            connectorEntity.Object = item;

            Layer.Map3D.Add(Layer, connectorEntity);
        }

        /// <summary>
        /// The material to apply to a structure.
        /// </summary>
        private MaterialGroup activeMaterial;
        private MaterialGroup underTestMaterial;
        private MaterialGroup externalTestCompleteMaterial;
        private MaterialGroup testCompleteMaterial;

        /// <summary>
        /// Builds a pipe along the jumper's connector points using the pressure connector diameter
        /// and the lazily built connector material. On failure it traces the message and returns
        /// null.
        /// </summary>
        private Model CreateConnector(Jumper jumper)
        {
            Model newConnector = null;
            try
            {
                newConnector = ModelHelper.CreateStaticPipe(jumper.Name, jumper.GetConnector(), jumper.PressureConnectorDiameter, ConnectorMaterial);
            }
            catch (Exception e)
            {
                Trace.WriteLine(e.Message);
            }

            return newConnector;
        }

        /// <summary>
        /// Absolute points are rounded at their corners using the jumper's bend radius and then
        /// converted back to relative points. The pipe therefore sits relative to the entity origin
        /// that LoadJumper passes to the factory. Exceptions yield null.
        /// </summary>
        private Model CreateJumper3D(Jumper jumper)
        {
            Model newJumper = null;            
            try
            {
                newJumper = ModelHelper.CreateStaticPipe(jumper.Name, new Point3DCollection(jumper.Coordinates.ToAbsolutePoint3Ds().ToRoundedPath3D(jumper.BendRadius).ToRelativePoint3Ds()),
                    JumperDiameter, GetMaterialFromJumper(jumper));
            }
            catch (Exception)
            {
                // do nothing
            }

            return newJumper;
        }

        private void UnloadJumper()
        {
            // This matches the entity through the Id assigned to it in LoadJumper.
            Layer.Map3D.Remove(Jumper.Id);
        }
                
        private Material GetMaterialFromJumper(Jumper jumper)
        {
            return activeMaterial;
        }

        /// <summary>
        /// Susas is checked first, so a state with both Susas and IsolationAcceptance set gives
        /// PaleGreen. A state with neither flag gives Salmon.
        /// </summary>
        private Brush GetBrushFromJumperTestState(JumperTests testState)
        {
            if (testState.HasFlag(JumperTests.Susas))
                return Brushes.PaleGreen;
            if (testState.HasFlag(JumperTests.IsolationAcceptance))
                return Brushes.Yellow;

            return Brushes.Salmon;
        }

        protected void OnJumperChanged(object sender, EventArgs e)
        {
            // Removal happens immediately, while the replacement entity is added later on the
            // dispatcher.
            UnloadJumper();
            LoadJumper(Jumper);
        }

        private MaterialGroup connectorMaterial;
        /// <summary>
        /// Created and frozen on the first read, which can happen on the thread-pool task through
        /// CreateConnector. Freezing lets that instance be used from other threads.
        /// </summary>
        private MaterialGroup ConnectorMaterial
        {
            get
            {
                if (connectorMaterial == null)
                {
                    connectorMaterial = new MaterialGroup();
                    
					connectorMaterial.Children.Add(new DiffuseMaterial(new SolidColorBrush(Colors.YellowGreen)));
					connectorMaterial.Children.Add(new SpecularMaterial(new SolidColorBrush(Colors.YellowGreen), 15));
                    connectorMaterial.Freeze();
                }

                return connectorMaterial;
            }
        }

        public void Dispose()
        {
            // Unsubscribing first stops later Changed events from scheduling new loads.
            Jumper.Changed -= OnJumperChanged;
            UnloadJumper();
        }


    }
}
