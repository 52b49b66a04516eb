/*
 * Models one axis of a coordinate system, tying it to its axis name, its system and its unit. It
 * translates the stored orientation text into a CoordinateAxisOrientations value. The translation
 * is an exact, case-sensitive string switch. Six compass and vertical words map to their matching
 * members, and every other value, including null, gives NotImplemented.
 */
namespace ElleVo.EPSGModel
{
    public class epsg_coordinateaxis
    {
        /// <summary>
        /// This code is nullable, unlike the other integer codes here, so an axis object can exist
        /// with no code set.
        /// </summary>
        public int? coord_axis_code { get; set; }
        public int coord_sys_code { get; set; }
        public int coord_axis_name_code { get; set; }
        public string coord_axis_orientation { get; set; }
        public string coord_axis_abbreviation { get; set; }
        public int uom_code { get; set; }
        /// <summary>
        /// Callers sort a system's epsg_coordinateaxes by this value to get axis order, because the
        /// set holding them has no order of its own.
        /// </summary>
        public short coord_axis_order { get; set; }
    
        public virtual epsg_coordinateaxisname epsg_coordinateaxisname { get; set; }
        public virtual epsg_coordinatesystem epsg_coordinatesystem { get; set; }
        public virtual epsg_unitofmeasure epsg_unitofmeasure { get; set; }

        /// <summary>
        /// The value is recomputed from coord_axis_orientation on each read. There is no setter, so
        /// any change has to go through the text field.
        /// </summary>
        public CoordinateAxisOrientations CoordinateAxisOrientation
        {
            get
            {
                // A null orientation reaches the default label without an exception, because a C#
                // switch on a null string matches no case label.
                switch(this.coord_axis_orientation)
                {
                    // Only the lowercase words match. North with a capital letter, or a value with
                    // trailing spaces, falls through to NotImplemented.
                    case "north":
                        return CoordinateAxisOrientations.North;
                    case "south":
                        return CoordinateAxisOrientations.South;
                    case "east":
                        return CoordinateAxisOrientations.East;
                    case "west":
                        return CoordinateAxisOrientations.West;
                    case "up":
                        return CoordinateAxisOrientations.Up;
                    case "down":
                        return CoordinateAxisOrientations.Down;
                    // Axes described relative to receiver lines map to NotImplemented.
                    case "Across receiver lines":
                        return CoordinateAxisOrientations.NotImplemented;
                    case "Along receiver lines":
                        return CoordinateAxisOrientations.NotImplemented;
                    // Matching is exact, so the hyphenated and spaced spellings of the same
                    // direction are separate labels, and both give NotImplemented.
                    case "east-south-east":
                        return CoordinateAxisOrientations.NotImplemented;
                    case "east south east":
                        return CoordinateAxisOrientations.NotImplemented;
                    // Directions from the geocentre toward a point on the equator or toward the
                    // pole map to NotImplemented, as does every other direction outside the six
                    // basic words.
                    case "Geocentre > equator/0°E":
                        return CoordinateAxisOrientations.NotImplemented;
                    case "Geocentre > equator/90°E":
                        return CoordinateAxisOrientations.NotImplemented;
                    case "Geocentre > north pole":
                        return CoordinateAxisOrientations.NotImplemented;
                    // Intermediate compass points map to NotImplemented. Their spellings with and
                    // without hyphens, such as north-north-east and north north east, are both
                    // listed.
                    case "north-east":
                        return CoordinateAxisOrientations.NotImplemented;
                    case "north-north-east":
                        return CoordinateAxisOrientations.NotImplemented;
                    case "north-west":
                        return CoordinateAxisOrientations.NotImplemented;
                    // These are directions given as north along a stated meridian, and each
                    // meridian value is its own label. A meridian not listed here, such as North
                    // along 10°E, still reaches the default and gives the same result.
                    case "North along 0°E":
                        return CoordinateAxisOrientations.NotImplemented;
                    case "North along 105°E":
                        return CoordinateAxisOrientations.NotImplemented;
                    case "North along 105°W":
                        return CoordinateAxisOrientations.NotImplemented;
                    case "North along 120°E":
                        return CoordinateAxisOrientations.NotImplemented;
                    case "North along 120°W":
                        return CoordinateAxisOrientations.NotImplemented;
                    case "North along 130°W":
                        return CoordinateAxisOrientations.NotImplemented;
                    case "North along 135°E":
                        return CoordinateAxisOrientations.NotImplemented;
                    case "North along 135°W":
                        return CoordinateAxisOrientations.NotImplemented;
                    case "North along 140°E":
                        return CoordinateAxisOrientations.NotImplemented;
                    case "North along 15°E":
                        return CoordinateAxisOrientations.NotImplemented;
                    case "North along 15°W":
                        return CoordinateAxisOrientations.NotImplemented;
                    case "North along 150°E":
                        return CoordinateAxisOrientations.NotImplemented;
                    case "North along 150°W":
                        return CoordinateAxisOrientations.NotImplemented;
                    case "North along 160°E":
                        return CoordinateAxisOrientations.NotImplemented;
                    case "North along 165°E":
                        return CoordinateAxisOrientations.NotImplemented;
                    case "North along 165°W":
                        return CoordinateAxisOrientations.NotImplemented;
                    case "North along 180°E":
                        return CoordinateAxisOrientations.NotImplemented;
                    case "North along 30°E":
                        return CoordinateAxisOrientations.NotImplemented;
                    case "North along 30°W":
                        return CoordinateAxisOrientations.NotImplemented;
                    case "North along 45°E":
                        return CoordinateAxisOrientations.NotImplemented;
                    case "North along 45°W":
                        return CoordinateAxisOrientations.NotImplemented;
                    case "North along 60°E":
                        return CoordinateAxisOrientations.NotImplemented;
                    case "North along 60°W":
                        return CoordinateAxisOrientations.NotImplemented;
                    case "North along 70°E":
                        return CoordinateAxisOrientations.NotImplemented;
                    case "North along 75°E":
                        return CoordinateAxisOrientations.NotImplemented;
                    case "North along 75°W":
                        return CoordinateAxisOrientations.NotImplemented;
                    case "North along 90°E":
                        return CoordinateAxisOrientations.NotImplemented;
                    case "North along 90°W":
                        return CoordinateAxisOrientations.NotImplemented;
                    case "north north east":
                        return CoordinateAxisOrientations.NotImplemented;
                    // South along a meridian works the same way. South along 10°W is listed but
                    // North along 10°W is not, and both still give NotImplemented.
                    case "South along 0°E":
                        return CoordinateAxisOrientations.NotImplemented;
                    case "South along 10°W":
                        return CoordinateAxisOrientations.NotImplemented;
                    case "South along 100°E":
                        return CoordinateAxisOrientations.NotImplemented;
                    case "South along 135°E":
                        return CoordinateAxisOrientations.NotImplemented;
                    case "South along 140°E":
                        return CoordinateAxisOrientations.NotImplemented;
                    case "South along 170°W":
                        return CoordinateAxisOrientations.NotImplemented;
                    case "South along 180°E":
                        return CoordinateAxisOrientations.NotImplemented;
                    case "South along 180°W":
                        return CoordinateAxisOrientations.NotImplemented;
                    case "South along 30°E":
                        return CoordinateAxisOrientations.NotImplemented;
                    case "South along 45°E":
                        return CoordinateAxisOrientations.NotImplemented;
                    case "South along 50°E":
                        return CoordinateAxisOrientations.NotImplemented;
                    case "South along 60°W":
                        return CoordinateAxisOrientations.NotImplemented;
                    case "South along 80°E":
                        return CoordinateAxisOrientations.NotImplemented;
                    case "South along 90°E":
                        return CoordinateAxisOrientations.NotImplemented;
                    // This label differs from the one above only by a trailing full stop, which
                    // exact matching needs as a separate case.
                    case "South along 90°E.":
                        return CoordinateAxisOrientations.NotImplemented;
                    case "South along 90°W":
                        return CoordinateAxisOrientations.NotImplemented;
                    // Covers null, empty and every unlisted text, so the property never throws and
                    // never returns a compass value for unrecognised input.
                    default:
                        return CoordinateAxisOrientations.NotImplemented;
                }
            }
        }
    }
}
