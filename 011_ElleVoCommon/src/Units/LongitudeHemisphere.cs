/*
 * The hemisphere of a longitude. None, the default, means no hemisphere is given.
 */
using System.ComponentModel.Composition;

namespace ElleVo.Common.Units
{
    public enum LongitudeHemisphere
    {
        None,
        East,
        West,
    }
}
