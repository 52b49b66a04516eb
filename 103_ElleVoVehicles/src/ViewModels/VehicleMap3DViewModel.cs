/*
 * Shows one vehicle as a 3D model on a map layer and keeps its pose in step with the vehicle's
 * state. Assigning Vehicle moves the event subscriptions to the new vehicle and unloads the old
 * model before loading the new one. Loading reads the model file on a background task, then builds
 * the model and adds it to the map on the dispatcher captured at construction. StateChanged events
 * are queued to that dispatcher and run Update, which applies at most one pose change per 500 ms
 * of vehicle system time. ConfigChanged reloads the model only when the model file name differs
 * from the one last loaded. Dispose clears Vehicle, which detaches the events and removes the
 * model.
 */
using System;
using System.Diagnostics;
using ElleVo.Common.Coordinates;
using ElleVo.Common.Extensions;
using ElleVo.Common.Units;
using ElleVo.Framework.Framework;
using ElleVo.Geodetics.Extensions;
using ElleVo.Maps3D;
using ElleVo.Maps3D.Lib3D;
using ElleVo.Maps3D.Models;
using ElleVo.NavViewCore.Observations;
using System.Windows.Media.Media3D;
using ElleVo.Maps3D.Lib3D.Models;
using System.Threading.Tasks;
using System.Windows.Media;
using CoordinateExtensions = ElleVo.Geodetics.Extensions.CoordinateExtensions;
using ElleVo.Maps3D.Lib3D.Controls;

namespace ElleVo.Vehicles.ViewModels
{
    public class VehicleMap3DViewModel : IDisposable
    {
        private IFileSyncService fileSyncService;
        /// <summary>
        /// The dispatcher of the constructing thread; model creation and all Update calls run on
        /// it.
        /// </summary>
        private System.Windows.Threading.Dispatcher dispatcher;        
        private LayerControl layer;        
        private Vehicle3DModel vehicleModel;
        /// <summary>
        /// Gates Update: it becomes true only after the model is added to the map, and false again
        /// on unload.
        /// </summary>
        private bool isLoaded;
        /// <summary>
        /// False means the model has not yet been made visible; the first valid update sets it true
        /// and shows the model.
        /// </summary>
        private bool firstUpdate;
        /// <summary>
        /// Null until the first applied update, so the first valid state always updates the pose.
        /// </summary>
        private TimeSpan? lastUpdateTime;
        /// <summary>
        /// Minimum system-time gap between applied updates. If the last update was at 10.0 s, a
        /// state at 10.3 s is skipped and one at 10.5 s is applied.
        /// </summary>
        private static TimeSpan UpdateInterval = TimeSpan.FromMilliseconds(500);

        protected Vehicle vehicle;
        /// <summary>
        /// The model file that was last loaded successfully, compared on each config change; a load
        /// failure sets it to null.
        /// </summary>
        private string cachedFileName;        

        public VehicleMap3DViewModel(LayerControl layer, Vehicle vehicle, IFileSyncService fileSyncService)
        {
            // Captured before Vehicle is assigned, because the assignment starts a load that
            // invokes back onto this dispatcher.
            dispatcher = System.Windows.Threading.Dispatcher.CurrentDispatcher;            
            this.layer = layer;
            this.fileSyncService = fileSyncService;
            Vehicle = vehicle;
        }

        public Vehicle Vehicle
        {
            get { return vehicle; }
            set
            {
                // Assigning the same vehicle again does nothing. Otherwise the old vehicle is
                // detached and its model removed before the field changes, because UnloadVehicle
                // reads the current Vehicle's Id.
                if(vehicle != value)
                {
                    if(vehicle != null)
                    {
                        vehicle.StateChanged -= OnVehicleStateChanged;
                        vehicle.ConfigChanged -= OnVehicleConfigChanged;
                        UnloadVehicle();
                    }
                    vehicle = value;
                    if(vehicle != null)
                    {
                        vehicle.StateChanged += OnVehicleStateChanged; 
                        vehicle.ConfigChanged += OnVehicleConfigChanged;
                        LoadVehicle(vehicle);
                    }
                }
            }
        }

        protected void OnVehicleStateChanged(object sender, EventArgs e)
        {
            // BeginInvoke queues the update without blocking the thread that raised the event.
            dispatcher.BeginInvoke(new Action(() =>
            {
                Update();
            }));
        }

        protected void OnVehicleConfigChanged(object sender, EventArgs e)
        {
            // Only a change of model file name triggers a reload. Rotation and offsets from the
            // config are read on every Update, so they need no reload.
            if (this.cachedFileName != this.vehicle.Visual3DObject.Config.FileName)
            {
                UnloadVehicle();                
                LoadVehicle(this.vehicle);
            }
        }

        private void LoadVehicle(Vehicle vehicle)
        {
            // Fetching the file and loading it through Lib3DDataCache run off the dispatcher
            // thread; only building and adding the model is marshalled back.
            Task.Run(() =>
            {
                try
                {
                    ModelLevels modelLevels = null;
                    var modelFile = this.Vehicle.Visual3DObject.GetFile();
                    if (modelFile != null)
                    {
                        modelLevels = Lib3DDataCache.LoadModel(modelFile);
                    }

                    // A missing file creates nothing and leaves isLoaded false. A file that fails
                    // to load is only traced.
                    if (modelFile != null && modelLevels == null)
                    {
                        Trace.WriteLine("Error Loading Vehicle 3D model ()");
                    }
                    if (modelLevels != null)
                    {
                        // Invoke blocks the background task until the model has been added on the
                        // dispatcher thread.
                        this.dispatcher.Invoke(new Action(() =>
                        {
                            IBodyState rigidBody = vehicle.RigidBodyState;

                            Common.Coordinates.Projected2D position = rigidBody.Geographic2D.ToProjected2D();

                            var model = new Vehicle3DModel(layer, vehicle.Name, modelLevels)
                            {
                                Projected2D = position,
                                Elevation = rigidBody.Elevation,
                                Heading = rigidBody.GridHeading,
                                IsFollowable = true
                            };

                            if (model != null)
                            {
                                model.Object = vehicle;
                                model.Id = vehicle.Id;
                                model.LookAt = position.ToPoint3D(rigidBody.Elevation);
                                var labelColor = new Point3D(0, 0, 0);

                                ModelHelper.CreateBillboard(model, vehicle.Name, Brushes.White, labelColor);
                                model.Description = "Vehicle";
                                layer.Map3D.Add(layer, model);
                                vehicleModel = model;

                                // Resetting firstUpdate keeps a new model hidden until the first
                                // valid state, so it is not shown at the origin.
                                firstUpdate = false;
                                isLoaded = true;
                                this.cachedFileName = modelFile;
                            }
                        }));
                    }
                }
                catch (Exception ex)
                {
                    // Clearing the cached name means the next config change reloads the model,
                    // whatever its file name.
                    this.cachedFileName = null;
                    Trace.WriteLine($"Failed to load vehicle model. {ex.GetBaseException().Message}");
                }
            });
        }                

        private void UnloadVehicle()
        {
            // Removes the model by vehicle Id and stops Update from touching it.
            layer.Map3D.Remove(this.Vehicle.Id);
            isLoaded = false;            
        }

        public void Update()
        {
            if (isLoaded)
            {                
                var rigidBody = vehicle.RigidBodyState;
                if (!rigidBody.IsSystemTimeValid) return; //The sim isn't ready.
                
                if (!firstUpdate)
                {
                    firstUpdate = true;
                    vehicleModel.IsVisible = true;          //Make it visible.  Hide to prevent being produced at 0, 0, 0  
                }

                var currentTime = rigidBody.SystemTime;
                var update = false;
                
                // An update applies when there was no previous one, or when at least
                // UpdateInterval of system time has passed since the last.
                if (lastUpdateTime.HasValue && currentTime - lastUpdateTime.Value >= UpdateInterval) update = true;                
                else if (!lastUpdateTime.HasValue) update = true;

                if (update)
                {
                    lastUpdateTime = currentTime;
                    
                    if(rigidBody.Geographic2D != null)
                    {
                        if(rigidBody.Geographic2D.IsValid && rigidBody.Geographic2D.IsValid)
                        {
                            if (rigidBody.GridHeading.IsValid)
                            {
                                if (rigidBody.Elevation.IsValid)
                                {
                                    var position = rigidBody.Geographic2D.ToPoint();
                                    // A valid measured angle is added to the configured rotation;
                                    // otherwise only the configured value is used. A measured 2°
                                    // with a configured 90° gives 92°, and an invalid measurement
                                    // gives 90°.
                                    Angle pitch = rigidBody.Pitch.IsValid ? rigidBody.Pitch + vehicle.Visual3DObject.Config.Rotation.Pitch : vehicle.Visual3DObject.Config.Rotation.Pitch;
                                    Angle roll = rigidBody.Roll.IsValid ? rigidBody.Roll + vehicle.Visual3DObject.Config.Rotation.Roll : vehicle.Visual3DObject.Config.Rotation.Roll;

                                    // Position comes from the geographic X and Y plus the
                                    // elevation value; heading is the grid heading plus the
                                    // configured heading rotation.
                                    vehicleModel.UpdateModel(new Point3D(position.X, position.Y, rigidBody.Elevation.ElevationValue),
                                        (rigidBody.GridHeading) + vehicle.Visual3DObject.Config.Rotation.Heading, pitch, roll, 
                                        vehicle.Visual3DObject.Config.Offsets, vehicle.Id);
                                }
                            }
                        }
                    }
                }                
            }
        }                

        public void Dispose()
        {
            if (this.layer == null) return;
            // Going through the setter detaches both events and removes the model from the map.
            Vehicle = null;
        }
    }
}
