/*
 * Fluent helpers that change a vehicle and return it for chaining: one makes its calculation
 * read-only, the other adds a new offset named CRP.
 */
using System;

namespace ElleVo.Vehicles.Models;

public static class FluentExtension
{
    public static RealTimeVehicle WithReadOnlyCalc(this RealTimeVehicle vehicle)
    {
        vehicle.AllowEditingCalculation = false;
        return vehicle;
    }

    public static Vehicle WithCrp(this Vehicle vehicle)
    {
        vehicle.AddNewOffset(new OffsetLocationDTO(Guid.NewGuid()){ Name = "CRP" }, false);
        return vehicle;
    }
}
