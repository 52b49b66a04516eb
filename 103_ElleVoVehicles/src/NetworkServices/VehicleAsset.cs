/*
 * Wraps a vehicle as a shared asset for network sync. It maps Id, name, description and row
 * version, and serializes the vehicle as a Vehicle element whose XML text becomes the DTO payload.
 */
using System;
using System.Xml.Linq;
using ElleVo.Vehicles.Models;


namespace ElleVo.Vehicles.NetworkServices
{
  class VehicleAsset : NetworkService.Models.ISharedAsset
  {
    private readonly Vehicle vehicle;

    public VehicleAsset(Vehicle vehicle)
    {
      if (vehicle == null)
        throw new ArgumentNullException();

      this.vehicle = vehicle;
    }

    public Guid Id => vehicle.Id;
    public string Name => vehicle.Name;
    public string Description => vehicle.Description;
    public string Version => vehicle.RowVersion;

    public XElement Element => vehicle.ToXElement("Vehicle");

    public ElleVo.NetworkServices.DataService.AssetDTO ToDTO() =>
      new ElleVo.NetworkServices.DataService.AssetDTO() { Id = Id, XmlData = Element.ToString() };
  }
}
