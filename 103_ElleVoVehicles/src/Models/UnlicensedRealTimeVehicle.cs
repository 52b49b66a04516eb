/*
 * A real-time vehicle that builds and saves like its base, but whose OnLoaded and Unload do
 * nothing, so no data source is resolved and no timer, reader or loop starts.
 */
using ElleVo.Framework.Framework;
using System;
using System.Xml.Linq;


namespace ElleVo.Vehicles.Models;

public class UnlicensedRealTimeVehicle : RealTimeVehicle
{
    #region Constructors

    public UnlicensedRealTimeVehicle(Guid id, IFileSyncService fileSyncService)
        : base(id, fileSyncService) { }

    public UnlicensedRealTimeVehicle(XElement element, IFileSyncService fileSyncService)
        : base(element, fileSyncService) { }

    #endregion
    #region Public Methods

    public override void OnLoaded() { }
    public override void Unload() { } 

    #endregion
}
