/*
 * Shows one AIS target on a 3D map layer as a vehicle model and keeps the model in step with the
 * target. The model file is loaded on a worker thread, then the model is built and added on the
 * dispatcher captured at construction. Target updates and config changes are handled on that same
 * dispatcher. Position changes are applied at most every half second of position time, and a
 * config change removes the model and loads it again.
 */
using ElleVo.Ais.Models;
using ElleVo.Common;
using ElleVo.Common.Coordinates;
using ElleVo.Common.Extensions;
using ElleVo.Common.Helpers;
using ElleVo.Common.Time;
using ElleVo.Common.Units;
using ElleVo.Geodetics;
using ElleVo.Geodetics.Extensions;
using ElleVo.Maps3D;
using ElleVo.Maps3D.Lib3D;
using ElleVo.Maps3D.Lib3D.Models;
using ElleVo.Maps3D.Models;
using System;
using System.Diagnostics;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using System.Windows.Threading;

namespace ElleVo.Ais.ViewModels
{
    /// <summary>
    /// A wrapper around an AIS target, handling synchronizing its state to its corresponding view.
    /// </summary>
    internal class AisTargetMap3DViewModel : IDisposable
    {
        /// <summary>
        /// Namespace for the name-based model ids: the same MMSI always yields the same Guid, so
        /// unload and update can find the model without storing its id.
        /// </summary>
        private static readonly Guid NameSpaceid = Guid.Parse("8BE5A1BD-FD6E-4675-9FB1-875E64E06B2B");
        /// <summary>
        /// Minimum gap between applied position updates, measured on the target's position
        /// timestamps rather than on wall time.
        /// </summary>
        private static readonly TimeSpan UpdateInterval = TimeSpan.FromMilliseconds(500);
        private readonly Dispatcher dispatcher;
        private readonly LayerControl layer;
        private Vehicle3DModel vehicleModel;
        private bool isLoaded;
        private bool firstUpdate;

        private TimeSpan? lastUpdateTime;
        private string cachedFileName;

        public AisTargetMap3DViewModel(LayerControl layer, AisStaticConfig aisStaticConfig, IAisTarget aisTarget)
        {
            // The dispatcher of the constructing thread. Every model change runs on it, so this
            // view-model must be built on the thread that owns the map.
            dispatcher = Dispatcher.CurrentDispatcher;
            this.layer = layer;
            AisStaticConfig = aisStaticConfig;
            Target = aisTarget;
            // Loading is asynchronous, so the model does not exist yet when the handlers below are
            // attached. Update ignores events until the dispatcher callback sets isLoaded.
            LoadAisTarget();
            AisStaticConfig.ConfigChanged += OnAisVesselGraphicChanged;
            Target.Updated += OnAisTargetStateChanged;
        }

        public AisStaticConfig AisStaticConfig { get; }

        public IAisTarget Target { get; }

        protected void OnAisTargetStateChanged(object sender, EventArgs e)
        {
            dispatcher.InvokeWithoutBlocking(Update);
        }

        protected void OnAisVesselGraphicChanged(object sender, EventArgs e)
        {
            dispatcher.InvokeWithoutBlocking(ReloadModel);
        }

        private void ReloadModel()
        {
            // The old model is removed at once, but the new one appears only after the
            // asynchronous load finishes, and Update does nothing in between.
            UnloadAisTarget();
            LoadAisTarget();
        }

        private void LoadAisTarget()
        {
            Task.Run(() =>
            {
                try
                {
                    var file = AisStaticConfig.Visual3DObject.GetFile();
                    ModelLevels modelLevels = null;

                    if (file != null)
                    {
                        modelLevels = Lib3DDataCache.LoadModel(file);
                    }

                    // A file that is named but cannot be loaded is only traced, and the target is
                    // left without a model.
                    if (file != null && modelLevels == null)
                    {
                        Trace.WriteLine("Error");
                    }
                    if (modelLevels != null)
                    {
                        dispatcher.Invoke(() =>
                        {
                            var state = Target.DynamicData;
                            var projectedPosition =
                                state?.WorkingGeographic2D.ToProjected2D() ?? Projected2D.Invalid;

                            var vm = new Vehicle3DModel(layer, Target.StaticData?.VesselName ?? AisStaticConfig.MMSI.ToString(), modelLevels)
                            {
                                Projected2D = projectedPosition,
                                Elevation = Length.Empty,
                                Heading = state?.Heading ?? Angle.Empty,
                                IsFollowable = true,
                                Object = AisStaticConfig,
                                Id = GuidUtility.Create(NameSpaceid, AisStaticConfig.MMSI.ToString()),
                                LookAt = projectedPosition.ToPoint3D(Length.Empty)
                            };

                            // Apply Transform
                            var transform = AisStaticConfig.Visual3DObject.GetTransform3D(Geodesy.Instance.Working);
                            if (transform != Transform3D.Identity)
                            {
                                vm.PrependTransform(transform);
                            }

                            var offsetPoint = new Point3D(0, 0, 0);
                            ModelHelper.CreateBillboard(vm, Target.Name, Brushes.White, offsetPoint);

                            vm.Description = "AisTarget";
                            layer.Map3D.Add(layer, vm);
                            vehicleModel = vm;
                            isLoaded = true;
                            cachedFileName = file;
                        });
                    }
                }
                catch (Exception e)
                {
                    cachedFileName = null;
                    Trace.WriteLine("Failed to load vehicle model. " + e.GetBaseException().Message);
                }
            });
            
        }

        private void UnloadAisTarget()
        {
            var id = GuidUtility.Create(NameSpaceid, Target.Mmsi.ToString());
            layer.Map3D.Remove(id);
            isLoaded = false;
        }

        public void Update()
        {
            // Returns until the model exists and the target has dynamic data. The first update
            // after that makes the model visible.
            if (!isLoaded)
                return;

            if (Target.DynamicData == null)
                return;

            if (!firstUpdate)
            {
                firstUpdate = true;
                vehicleModel.IsVisible = true;
            }

            var pastUpdateTime = TimeController.SystemFromUtc(Target.DynamicData.UtcPositionLastUpdated);
            // The first position is always applied. Later ones are applied only once the position
            // timestamp has moved on by at least 500 ms: with the last at 10.0 s, a stamp of 10.3
            // s is skipped and 10.6 s is applied and becomes the new reference. An older stamp
            // gives a negative gap and is skipped.
            if ((lastUpdateTime.HasValue && (pastUpdateTime - lastUpdateTime.Value) >= UpdateInterval) || !lastUpdateTime.HasValue)
            {
                lastUpdateTime = pastUpdateTime;
                // The timestamp is recorded before these checks, so an update with an invalid
                // position or heading still becomes the reference for the next interval.
                if (Target.DynamicData.WorkingGeographic2D != null && Target.DynamicData.WorkingGeographic2D.IsValid)
                {
                    if (Target.DynamicData.Heading.IsValid)
                    {
                        var vehiclePosition = Target.DynamicData.WorkingGeographic2D.ToPoint();
                        var roll = Angle.Empty;
                        var pitch = Angle.Empty;
                        // The AIS heading is true heading. It is converted to grid heading at the
                        // target's position in the working projection, and then the configured
                        // model heading rotation is added. Roll and pitch stay empty.
                        var heading = Geodesy.Instance.Working.TrueToGridHeading(Target.DynamicData.Heading, Target.DynamicData.WorkingGeographic2D);
                        var id = GuidUtility.Create(NameSpaceid, Target.Mmsi.ToString());
                        vehicleModel.UpdateModel(new Point3D(vehiclePosition.X, vehiclePosition.Y, 0), heading + AisStaticConfig.Visual3DObject.Config.Rotation.Heading, roll, pitch, AisStaticConfig.Visual3DObject.Config.Offsets, id);
                    }
                }
            }
        }

        public void Dispose()
        {
            if (layer == null)
                return;

            Target.Updated -= OnAisTargetStateChanged;
            AisStaticConfig.ConfigChanged -= OnAisVesselGraphicChanged;
        }
    }
}
