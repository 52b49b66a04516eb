/*
 * Names a magnetic field calculation by Id and Name and lists the sensors it uses.
 */
using System;
using System.Collections.Generic;

namespace ElleVo.ConnectionService.MagneticFieldConnection.Models
{
    internal interface IMagneticFieldCalculation
    {
        Guid Id { get; }
        string Name { get; }
        IEnumerable<IMagneticFieldSensor> Sensors { get; }
    }
}
