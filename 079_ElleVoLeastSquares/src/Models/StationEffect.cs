
/*
 * Records how an observation touches one coordinate of a CalcStation, with a difference value, and
 * maps that coordinate to the station's index for it.
 */
namespace ElleVo.LeastSquares.Models
{
    public class StationEffect
    {
        public CalcStation CalcStation { get; set; }

        public StationCoord AffectedQuantity { get; set; }

        public double DiffValue { get; set; }

        /// <summary>
        /// Only X, Y and Z return the station's IX, IY or IZ. Height, North, East, Latitude,
        /// Longitude and any other value give null. CalcStation is read only in the X, Y and Z
        /// branches.
        /// </summary>
        public int? NormalIndex
        {
            get
            {
                switch (AffectedQuantity)
                {
                    case StationCoord.Height:
                        break;
                    case StationCoord.North:
                        break;
                    case StationCoord.East:
                        break;
                    case StationCoord.Latitude:
                        break;
                    case StationCoord.Longitude:
                        break;
                    case StationCoord.X:
                        return CalcStation.IX;
                    case StationCoord.Y:
                        return CalcStation.IY;
                    case StationCoord.Z:
                        return CalcStation.IZ;
                }

                return null;
            }
        }
    }
}
