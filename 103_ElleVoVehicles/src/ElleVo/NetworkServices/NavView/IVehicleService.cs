/*
 * Declares a WCF service contract for vehicles: add, update and remove single vehicles, fetch one
 * by Guid, or list every vehicle either in full or as Id and RowVersion summaries. Failures reach
 * clients as typed SOAP faults rather than plain exceptions.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.ServiceModel;

#endregion

namespace ElleVo.NetworkServices.NavView
{
    //---------------------------------------------------------
    [ServiceContract]
    public interface IVehicleService
    {
        /// <summary>
        /// Only this operation also declares VehicleDeletedFault, so clients must handle it apart
        /// from VehicleFault.
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(VehicleFault))]
        [FaultContract(typeof(VehicleDeletedFault))]
        string AddVehicle(VehicleDTO state);

        [OperationContract]
        [FaultContract(typeof(VehicleFault))]
        string UpdateVehicle(VehicleDTO state);

        [OperationContract]
        [FaultContract(typeof(VehicleFault))]
        void RemoveVehicle(Guid vehicleId);

        [OperationContract]
        VehicleConfigDTOList GetAllVehicles();

        [OperationContract]
        List<VehicleSummaryDTO> GetVehiclesSummary();

        [OperationContract]
        [FaultContract(typeof(VehicleFault))]
        VehicleDTO GetVehicle(Guid vehicleId);
    }
}
