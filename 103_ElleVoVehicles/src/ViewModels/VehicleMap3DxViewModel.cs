/*
 * Ties one vehicle to its layer on the 3D map. The constructor subscribes to three vehicle events.
 * State changes move the layer's model and label on the UI dispatcher, while config and graphics
 * changes are handed to the parent VehiclesMap3DxViewModel. Dispose removes the subscriptions and
 * releases the layer. VehicleMapHelpers builds the ModelPositioning by combining the vehicle's
 * rigid-body state with the scale, rotation and offsets from its visual config.
 */
using ElleVo.Calculations.Models;
using ElleVo.Common.Extensions;
using ElleVo.Maps3DX.Data;
using ElleVo.Maps3DX.Data.Models;
using ElleVo.Maps3DX.MapLayers;
using ElleVo.NavViewCore.Observations;
using System;
using System.Windows;
using System.Windows.Media.Media3D;

namespace ElleVo.Vehicles.ViewModels
{
    public class VehicleMap3DxViewModel : IDisposable
    {
        /// <summary>
        /// Set on the first Dispose call so that later calls return at once and never unsubscribe
        /// or dispose the layer twice.
        /// </summary>
        private bool isDisposed;

        #region Constructor
        public VehicleMap3DxViewModel(VehiclesMap3DxViewModel vehiclesModel, DataLayer vehicleLayer, Vehicle vehicle)
        {
            VehiclesModel = vehiclesModel;
            VehicleLayer = vehicleLayer;
            Vehicle = vehicle;

            Name = Vehicle.Name;
            // FilePath is only read from the visual object when a layer exists; without one it
            // stays null.
            FilePath = vehicleLayer == null ? null : Vehicle.Visual3DObject.GetFile();

            // Each of these subscriptions is removed in Dispose. Both ConfigChanged and
            // GraphicsUpdated go to the same handler.
            Vehicle.StateChanged += OnStateUpdated;
            Vehicle.ConfigChanged += OnVehicleChanged;
            Vehicle.GraphicsUpdated += OnVehicleChanged;
        }
        #endregion Constructor

        #region Public Properties

        public VehiclesMap3DxViewModel VehiclesModel { get; }

        public Vehicle Vehicle { get; }

        public DataLayer VehicleLayer { get; private set; }

        public string Name { get; set; }

        public string FilePath { get; }

        #endregion Public Properties

        #region Event Handling

        private void OnVehicleChanged(object sender, EventArgs e)
        {
            // The vehicle itself is passed so the parent knows which of its vehicles changed; this
            // handler does no work of its own.
            VehiclesModel.HandleVehicleChange(Vehicle);

        }

        private void OnStateUpdated(object sender, EventArgs e)
        {
            // The null-conditional operators skip the whole update when there is no running
            // Application or no Dispatcher.
            Application.Current?.Dispatcher?.InvokeIfRequired(() =>
            {
                
                // Checked inside the dispatched block because Dispose may have set VehicleLayer to
                // null by the time the block runs.
                if (VehicleLayer != null)
                {
                    // Computed once so the model and its label are placed at the same Location.
                    ModelPositioning positioning = VehicleMapHelpers.GetVehiclePositioning(Vehicle);

                    VehicleLayer.UpdateModelPositioning(positioning);
                    VehicleLayer.LabelInfo = new DataLayerLabelInfo(Vehicle.VehicleLabel3D(), positioning.Location);
                }
            });
        }

        #endregion Event Handling

        #region Disposable Support

        public void Dispose()
        {
            if (isDisposed)
            {
                return;
            }

            // The flag is set before any teardown, so a repeated call cannot pass the guard above.
            isDisposed = true;
            Vehicle.GraphicsUpdated -= OnVehicleChanged;
            Vehicle.ConfigChanged -= OnVehicleChanged;
            Vehicle.StateChanged -= OnStateUpdated;
            VehicleLayer?.Dispose();
            // Clearing the reference makes any state update still queued on the dispatcher skip
            // the layer.
            VehicleLayer = null;
        }

        #endregion Disposable Support
    }

    internal static class VehicleMapHelpers
    {
        public static ModelPositioning GetDefaultModelPositioning()
        {
            // Location and offset at the origin, scale 1, and heading, pitch and roll of 0. The
            // model is shown this way whenever the body state fails validation.
            return new ModelPositioning(new Point3D(), new Point3D(), 1, 0, 0, 0);
        }

        public static ModelPositioning GetVehiclePositioning(this Vehicle vehicle)
        {
            // Each config offset is converted to the working unit of Geodetics.Geodesy.Instance
            // before its Value is taken, so all three axes share one unit.
            Point3D offset = new Point3D(vehicle.Visual3DObject.Config.Offsets.X.ToUnitType(Geodetics.Geodesy.Instance.Working.UoM).Value, vehicle.Visual3DObject.Config.Offsets.Y.ToUnitType(Geodetics.Geodesy.Instance.Working.UoM).Value, vehicle.Visual3DObject.Config.Offsets.Z.ToUnitType(Geodetics.Geodesy.Instance.Working.UoM).Value);

            // An invalid state makes the whole positioning fall back to the default, even though
            // the offset above was already computed.
            if (!IsBodyStateValid(vehicle.RigidBodyState))
            {
                return GetDefaultModelPositioning();
            }

            Common.Units.Angle rigidBodyPitch = vehicle.RigidBodyState.Pitch;
            Common.Units.Angle rigidBodyRoll = vehicle.RigidBodyState.Roll;

            // An invalid pitch or roll alone does not reject the state; it is replaced with
            // Angle.Empty so positioning still goes ahead.
            if (rigidBodyPitch.IsInvalid)
            {
                rigidBodyPitch = Common.Units.Angle.Empty;
            }

            if (rigidBodyRoll.IsInvalid)
            {
                rigidBodyRoll = Common.Units.Angle.Empty;
            }

            Common.Coordinates.Projected2D projected2D = vehicle.RigidBodyState.Projected2D ?? new Common.Coordinates.Projected2D(Common.Units.Length.Empty, Common.Units.Length.Empty);

            Common.Units.Length elevation = vehicle.RigidBodyState.Elevation;

            // X is easting, Y is northing and Z is elevation, each taken as its Projected2DValue.
            Point3D location = new Point3D(projected2D.Easting.Projected2DValue, projected2D.Northing.Projected2DValue, elevation.Projected2DValue);

            Point3D offSet = offset;

            double scale = vehicle.Visual3DObject.Config.Scale;

            // The config rotation is added to the state's grid heading, and the sum is normalized
            // with NormalizePositive. Pitch and roll use Normalize instead.
            double heading = (vehicle.RigidBodyState.GridHeading + vehicle.Visual3DObject.Config.Rotation.Heading).NormalizePositive().DecimalDegrees;

            double pitch = (rigidBodyPitch + vehicle.Visual3DObject.Config.Rotation.Pitch).Normalize().DecimalDegrees;

            double roll = (rigidBodyRoll + vehicle.Visual3DObject.Config.Rotation.Roll).Normalize().DecimalDegrees;

            return new ModelPositioning(location, offSet, scale, heading, pitch, roll);
        }

        private static bool IsBodyStateValid(IBodyState state)
        {
            // The checks short-circuit, so a null state returns false before any of its members
            // are read. The time, position, elevation and heading must all be valid.
            return state is not null
                && state.IsSystemTimeValid
                && state.Projected2D.IsValid
                && state.Elevation.IsValid
                && state.Heading.IsValid;
        }
    }
}
