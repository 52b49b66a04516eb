using ElleVo.Common.Ais;

namespace ElleVo.Ais.Models
{
    /// <summary>
    /// The static fields that types 5, 19 and 24 share.
    /// </summary>
    internal interface ICommonStatic : IAisMessage
    {
        string VesselName { get; }

        ShipType ShipType { get; }

        uint DimensionToBowInt { get; }

        uint DimensionToSternInt { get; }

        uint DimensionToPortInt { get; }

        uint DimensionToStbdInt { get; }
    }
}
