/*
 * Flattens vehicles into plain report rows. Each vehicle gives a name, a calculation label and one
 * item per offset location, with X, Y and Z as distance strings.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using ElleVo.Vehicles.Models;

namespace ElleVo.Vehicles.Reports.ViewModels
{
  public class VehicleReportData
  {
    public VehicleReportData(Vehicle vehicle)
    {
      Name = vehicle.Name;
      // A real-time vehicle without a CRP position source leaves CalculationName null. Every other
      // vehicle type is labelled Remote Vehicle.
      if (vehicle is RealTimeVehicle realTimeVehicle)
      {
        if (realTimeVehicle.CrpPositionDataSource != null)
          CalculationName = realTimeVehicle.CrpPositionDataSource.FullName;
      }
      else
      {
        CalculationName = "Remote Vehicle";
      }

      OffsetReportData = new OffsetReportData(vehicle.OffsetLocations);
    }

    public string Name { get; set; }
    public string CalculationName { get; set; }
    public OffsetReportData OffsetReportData { get; set; }
  }

  public class OffsetReportData
  {
    public OffsetReportData(IEnumerable<OffsetLocation> offsetLocations)
    {
      // Items keep the order of the offset locations passed in. An empty sequence gives an empty
      // collection.
      OffsetReportItems = new Collection<OffsetReportItem>();
      foreach (var location in offsetLocations)
      {
        OffsetReportItems.Add(new OffsetReportItem(location));
      }
    }

    public Collection<OffsetReportItem> OffsetReportItems { get; set; }

  }

  public class OffsetReportItem
  {
    public OffsetReportItem(OffsetLocation offsetLocation)
    {
      Name = offsetLocation.Name;
      Offsets =
        $"X: {offsetLocation.Offset.X.ToDistanceString()} Y: {offsetLocation.Offset.Y.ToDistanceString()} Z: {offsetLocation.Offset.Z.ToDistanceString()}";
    }
    public string Name { get; set; }
    public string Offsets { get; set; }
  }
}
