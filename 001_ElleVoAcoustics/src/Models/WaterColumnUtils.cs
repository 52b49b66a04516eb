/*
 * Builds a water column profile Guid from an integer id by passing a fixed base Guid and the id's
 * decimal string to GuidUtility.Create.
 */
using System;
using ElleVo.Common.Helpers;

namespace ElleVo.Acoustics.Models
{
    public static class WaterColumnUtils
    {
        public static Guid WaterColumnProfileBaseGuid => new Guid("7FC80F03-DA8D-4139-AA01-79007969109D");

        public static Guid CreateGuid(int id)
        {
            return GuidUtility.Create(WaterColumnProfileBaseGuid, id.ToString());
        }
    }
}
