using System;
using ElleVo.Common.Interfaces;
using ElleVo.NavViewCore.Observations.DataSentences;

namespace ElleVo.IO.NortekNmea
{
    /// <summary>
    /// Contract type under which the Nortek decode strategies are exported ("DecodeStrategy"):
    /// a data sentence strategy of the Nortek NMEA device.
    /// </summary>
    public abstract class DecodeStrategy : DataSentenceStrategy
    {
        protected DecodeStrategy(IUniqueName parent, string category, Type dataSentenceType)
            : base(parent, category, dataSentenceType)
        {
        }
    }
}
