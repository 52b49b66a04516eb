/*
 * A time unit that has only Second and Year. Second is the default.
 */
using System.ComponentModel.Composition;

namespace ElleVo.Common.Units
{
    public enum TimeUnit
    {
        Second,
        Year
    }
}
