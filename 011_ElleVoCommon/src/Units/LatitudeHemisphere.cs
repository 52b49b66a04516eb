/*
 * The hemisphere of a latitude. None, the default, means no hemisphere is given.
 */
using System.ComponentModel.Composition;

namespace ElleVo.Common.Units
{
    public enum LatitudeHemisphere
    {
        None,
        North,
        South,
    }
}
