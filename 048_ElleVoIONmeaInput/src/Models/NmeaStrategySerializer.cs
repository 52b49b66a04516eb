/*
 * Maps each supported strategy type to the XML element name used to save it, and back, so
 * configured strategies can be written and rebuilt. Saving returns null for a null strategy or an
 * unlisted type. Loading picks the type from the element name, constructs it with the parent, and
 * lets it read its own settings.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using ElleVo.Common.Interfaces;
using ElleVo.IO.NmeaInput.Telegrams;

namespace ElleVo.IO.NmeaInput.Models
{
    internal static class NmeaStrategySerializer
    {
        static readonly Dictionary<Type, XName> typeToName = new Dictionary<Type, XName>
        {
            { typeof(NmeaHdtStrategy), "HDT" },
            { typeof(NmeaThsStrategy), "THS" },
            { typeof(NmeaGgaStrategy), "GGA" },
            { typeof(NmeaGllStrategy), "GLL" },
            { typeof(NmeaRmcStrategy), "RMC" },
            { typeof(NmeaRovStrategy), "ROV" },
            { typeof(NmeaZdaStrategy), "ZDA" },
            { typeof(NmeaSonDepStrategy), "SONDEP" },
            { typeof(NmeaOnePpsStrategy), "OnePps" },
            { typeof(NmeaPtnlAvrStrategy), "PTNL" },
            { typeof(NmeaVtgStrategy), "VTG" },
            { typeof(NmeaGsaStrategy), "GSA" },
            { typeof(NmeaGsvStrategy), "GSV" },
            { typeof(NmeaGstStrategy), "GST" },
            { typeof(NmeaGrsStrategy), "GRS" },
            { typeof(PsonNavStrategy), "PSONNAV" },
            { typeof(PsxnStrategy), "PSXN" },
            { typeof(AisStrategy), "AIS" },
            { typeof(NmeaHevStrategy), "HEV" },
            { typeof(NmeaPsatHprStrategy), "PSATHPR" },
            { typeof(NmeaHprStrategy), "HPR" },
            { typeof(NmeaDbtStrategy), "DBT" },
            { typeof(NmeaDptStrategy), "DPT" },
            { typeof(NmeaDbsStrategy), "DBS" },
            { typeof(PashrStrategy), "PASHR" },
            { typeof(NmeaCydarixStrategy), "CYDARIX" },
            { typeof(NmeaMwdStrategy), "MWD" },
            { typeof(NmeaMdaStrategy), "MDA" },
            { typeof(NmeaDruStrategy), "DRU" },
            { typeof(NmeaDwaStrategy), "DWA" },
            { typeof(NmeaVbwStrategy), "VBW" },
            { typeof(NmeaVdrStrategy), "VDR" },
            { typeof(NmeaVhwStrategy), "VHW" },
        };

        /// <summary>
        /// This map is built from the table above, so each name must be unique or the type
        /// initializer throws on a duplicate key.
        /// </summary>
        static Dictionary<XName, Type> nameToType = typeToName.ToDictionary(i => i.Value, i => i.Key);

        public static XElement NmeaStrategyToXElement(this NmeaStrategy strategy)
        {
            if (strategy == null)
                return null;

            XName name;
            if (!typeToName.TryGetValue(strategy.GetType(), out name))
                return null;

            return strategy.ToXElement(name);
        }

        public static NmeaStrategy NmeaStrategyFromXElement(this XElement element, IUniqueName parent)
        {
            if (element == null)
                return null;

            Type type;
            if (nameToType.TryGetValue(element.Name, out type))
            {
                // Activator needs a public constructor that accepts the parent's runtime type.
                // NmeaOnePpsStrategy takes an NmeaInput, so it is created only when the parent
                // passed is one.
                var strategy = Activator.CreateInstance(type, parent) as NmeaStrategy;
                // The null-conditional covers a created object that is not an NmeaStrategy.
                strategy?.FromXElement(element);
                return strategy;
            }
            return null;
        }
    }
}
