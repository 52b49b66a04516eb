/*
 * Defines the WCF data contracts the vehicle service exchanges: a full vehicle record with static
 * offsets, geometry bytes and a data source reference, a small summary of Id and RowVersion, a
 * list type for full records, and descriptors for a file or a data source. Every contract here
 * sets an empty namespace, so these names must match on both ends of the wire.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

#endregion

namespace ElleVo.NetworkServices.NavView
{
    //---------------------------------------------------------
    [DataContract(Name = "FileDescriptor", Namespace = "")]
    public class FileDescriptorDTO
    {
        [DataMember]
        public string FilePath { get; set; }

        /// <summary>
        /// The hash travels as raw bytes; nothing in this contract fixes how it is computed.
        /// </summary>
        [DataMember]
        public byte[] Hash { get; set; }
    }

    //---------------------------------------------------------
    [DataContract(Name = "DataSourceDescriptor", Namespace = "")]
    public class DataSourceDescriptorDTO
    {
        [DataMember]
        public Guid Id { get; set; }

        [DataMember]
        public string Name { get; set; }
    }

    //---------------------------------------------------------
    [DataContract(Name = "Vehicle", Namespace = "")]
    public class VehicleDTO
    {
        [DataMember]
        public Guid Id { get; set; }

        [DataMember]
        public string Name { get; set; }

        [DataMember]
        public int MMSI { get; set; }

        [DataMember]
        public string Description { get; set; }

        /// <summary>
        /// Sent as a string; VehicleSummaryDTO repeats it beside Id, so a summary can be matched
        /// against a full record without fetching the whole vehicle.
        /// </summary>
        [DataMember]
        public string RowVersion { get; set; }

        [DataMember]
        public string Owner { get; set; }

        [DataMember]
        public string Color { get; set; }

        [DataMember]
        public StaticOffsetsDTO StaticOffsets { get; set; }

        /// <summary>
        /// Both geometry fields are opaque byte arrays; the contract does not fix their encoding.
        /// </summary>
        [DataMember]
        public byte[] SymbolGeometry { get; set; }

        [DataMember]
        public byte[] OutlineGeometry { get; set; }

        /// <summary>
        /// Outline unit of measure is carried as an integer code that pairs with the outline
        /// geometry.
        /// </summary>
        [DataMember]
        public int OutlineUoMCode { get; set; }

        [DataMember]
        public string OutlineTranslation { get; set; }

        [DataMember]
        public string Model3DFile { get; set; }

        /// <summary>
        /// Only a reference by Id and Name, not the data source itself.
        /// </summary>
        [DataMember]
        public DataSourceDescriptorDTO DataSource { get; set; }
    }

    //---------------------------------------------------------
    [DataContract(Name = "VehicleSummary", Namespace = "")]
    public class VehicleSummaryDTO
    {
        [DataMember]
        public Guid Id { get; set; }

        [DataMember]
        public string RowVersion { get; set; }
    }

    //---------------------------------------------------------
    [CollectionDataContract(Name = "Vehicles", Namespace = "")]
    public class VehicleConfigDTOList : List<VehicleDTO>
    {
    }
}
