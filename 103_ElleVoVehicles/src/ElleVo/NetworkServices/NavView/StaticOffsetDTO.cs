/*
 * Defines the WCF data contract for a named static offset, an X, Y, Z triple with one sigma per
 * axis, and a list type that serializes a collection of them as StaticOffsets in an empty
 * namespace.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.Serialization;

#endregion

namespace ElleVo.NetworkServices.NavView
{
    //---------------------------------------------------------
    [DataContract(Name = "StaticOffset")]
    public class StaticOffsetDTO
    {
        [DataMember]
        public Guid Id { get; set; }

        [DataMember]
        public string Name { get; set; }

        [DataMember]
        public string Description { get; set; }

        [DataMember]
        public double X { get; set; }

        [DataMember]
        public double Y { get; set; }

        [DataMember]
        public double Z { get; set; }

        /// <summary>
        /// Each sigma pairs with the matching axis value above.
        /// </summary>
        [DataMember]
        public double SigmaX { get; set; }

        [DataMember]
        public double SigmaY { get; set; }

        [DataMember]
        public double SigmaZ { get; set; }

        /// <summary>
        /// Uses the current culture, so decimal separators vary by locale; sigmas and Description
        /// are left out, e.g. Name "Bow", X 1.5, Y 0, Z -2 gives "Bow:&lt;Id&gt; 1.5,0,-2".
        /// </summary>
        public override string ToString()
        {
            return string.Format(CultureInfo.CurrentCulture, "{0}:{1} {2},{3},{4}", Name, Id, X, Y, Z);
        }
    }

    //---------------------------------------------------------
    [CollectionDataContract(Name = "StaticOffsets", Namespace = "")]
    public class StaticOffsetsDTO : List<StaticOffsetDTO>
    {
    }
}
