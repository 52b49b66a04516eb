/*
 * Formats an Engineering3D point as one line, "X:… Y:… Z:…", with each coordinate converted to the
 * given unit and printed with Length.DisplayDistanceFormat.
 */
using ElleVo.Common.Helpers;
using ElleVo.Common.Interfaces;
using ElleVo.Common.Coordinates;
using ElleVo.Common.Units;

namespace ElleVo.BigTextView.Models
{
    public class UnitPoint3DText : TextItem<Engineering3D>
    {
        /// <summary>
        /// The unit is fixed when the object is built.
        /// </summary>
        public UnitPoint3DText(IUniqueName item, LengthUnit unit) : base(item, o => "X:" + (o.X).ToUnitType(unit)
            .ToString(Length.DisplayDistanceFormat) + " Y:" + (o.Y).ToUnitType(unit)
            .ToString(Length.DisplayDistanceFormat) + " Z:" + (o.Z).ToUnitType(unit)
            .ToString(Length.DisplayDistanceFormat))
        {
        }
    }
}
