/*
 * Placeholder entity that draws nothing, has the fixed name None, and starts at the NaN
 * PositionInvalid origin.
 */
using ElleVo.Common.Helpers;

namespace ElleVo.Maps
{
    internal class MapEntityNone : MapEntity
    {
        public MapEntityNone(Map map, object tag = null) : base(map, tag)
        {
            UniqueName = new UniqueName(System.Guid.Empty, "None");
            Origin = PositionInvalid;
        }

        public override void Render(double scale)
        {
        }
    }
}
