/*
 * [InheritedExport] makes MEF export every implementer under this contract; each implementer gives
 * a display name and a vehicle list.
 */
using System.Collections.Generic;
using System.ComponentModel.Composition;

namespace ElleVo.NavViewCore.SimOps
{
    [InheritedExport]
    public interface ISimOpsVehicleProvider
    {
        string DisplayName { get; }
        IReadOnlyList<IVehicle> SimOpsVehicles { get; }
    }
}
