/*
 * Builds the protobuf file descriptor for the ADCP message and enum types once per process and
 * exposes it through a read-only property. The static constructor decodes an embedded base64
 * descriptor. It passes that descriptor to FileDescriptor.FromGeneratedCode along with CLR type
 * info that ties the VelocityQualityFlag enum and the GlobalAttributes, ProfileRecord and Profile
 * messages to their parsers and property names. Because the runtime runs the static constructor
 * before any static member is first used, Descriptor is already filled when callers read it.
 */
#pragma warning disable 1591, 0612, 3021, 8981
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace ElleVo.Adcp.ProtoBuf
{

    /// <summary>
    /// Holder for reflection information generated from Adcp.proto
    /// </summary>
    public static class AdcpReflection {

        #region Descriptor
        /// <summary>File descriptor for Adcp.proto</summary>
        public static pbr::FileDescriptor Descriptor {
            // The field is assigned in the static constructor, which the runtime finishes before
            // this getter runs. If that constructor threw, this access raises a
            // TypeInitializationException instead of returning null.
            get { return descriptor; }
        }
        /// <summary>
        /// This field is written only in the static constructor, once, and is read only through
        /// Descriptor.
        /// </summary>
        private static pbr::FileDescriptor descriptor;

        /// <summary>
        /// A C# static constructor runs at most once per application domain, and the runtime
        /// serializes it across threads. Concurrent first readers of Descriptor therefore never see
        /// a half-built descriptor.
        /// </summary>
        static AdcpReflection() {
            // The string pieces are joined before decoding, so they form a single base64 payload;
            // splitting it across lines does not change the bytes. A malformed payload makes
            // FromBase64String throw a FormatException, which surfaces as a
            // TypeInitializationException on the first use of this class.
            byte[] descriptorData = global::System.Convert.FromBase64String(
                string.Concat(
                  "CgpBZGNwLnByb3RvIpQKChBHbG9iYWxBdHRyaWJ1dGVzEhcKD2Fja25vd2xl",
                  "ZGdlbWVudBgBIAEoCRIVCg1jZG1fZGF0YV90eXBlGAIgASgJEg8KB2NvbW1l",
                  "bnQYAyABKAkSGAoQY29udHJpYnV0b3JfbmFtZRgEIAEoCRIYChBjb250cmli",
                  "dXRvcl9yb2xlGAUgASgJEhMKC2NvbnZlbnRpb25zGAYgASgJEhUKDWNyZWF0",
                  "b3JfZW1haWwYByABKAkSGwoTY3JlYXRvcl9pbnN0aXR1dGlvbhgIIAEoCRIU",
                  "CgxjcmVhdG9yX25hbWUYCSABKAkSFAoMY3JlYXRvcl90eXBlGAogASgJEhMK",
                  "C2NyZWF0b3JfdXJsGAsgASgJEhQKDGRhdGVfY3JlYXRlZBgMIAEoARITCgtk",
                  "YXRlX2lzc3VlZBgNIAEoARIeChZkYXRhX21ldGFkYXRhX21vZGlmaWVkGA4g",
                  "ASgBEhUKDWRhdGVfbW9kaWZpZWQYDyABKAESFAoMZmVhdHVyZV90eXBlGBAg",
                  "ASgJEhkKEWdlb3NwYXRpYWxfYm91bmRzGBEgASgJEh0KFWdlb3NwYXRpYWxf",
                  "Ym91bmRzX2NycxgSIAEoBRImCh5nZW9zcGF0aWFsX2JvdW5kc192ZXJ0aWNh",
                  "bF9jcnMYEyABKAUSGgoSZ2Vvc3BhdGlhbF9sYXRfbWluGBQgASgCEhoKEmdl",
                  "b3NwYXRpYWxfbGF0X21heBgVIAEoAhIaChJnZW9zcGF0aWFsX2xvbl9taW4Y",
                  "FiABKAISGgoSZ2Vvc3BhdGlhbF9sb25fbWF4GBcgASgCEh8KF2dlb3NwYXRp",
                  "YWxfdmVydGljYWxfbWluGBggASgCEh8KF2dlb3NwYXRpYWxfdmVydGljYWxf",
                  "bWF4GBkgASgCEg8KB2hpc3RvcnkYGiABKAkSCgoCaWQYGyABKAUSEwoLaW5z",
                  "dGl0dXRpb24YHCABKAkSEgoKaW5zdHJ1bWVudBgdIAEoCRIdChVpbnN0cnVt",
                  "ZW50X3ZvY2FidWxhcnkYHiABKAkSEAoIa2V5d29yZHMYHyABKAkSGwoTa2V5",
                  "d29yZHNfdm9jYWJ1bGFyeRggIAEoCRIPCgdsaWNlbnNlGCEgASgJEhUKDW1l",
                  "dGFkYXRhX2xpbmsYIiABKAkSGAoQbmFtaW5nX2F1dGhvcml0eRgjIAEoCRIQ",
                  "CghwbGF0Zm9ybRgkIAEoCRIbChNwbGF0Zm9ybV92b2NhYnVsYXJ5GCUgASgJ",
                  "EhgKEHByb2Nlc3NpbmdfbGV2ZWwYJiABKAkSFwoPcHJvZHVjdF92ZXJzaW9u",
                  "GCcgASgJEg8KB3Byb2dyYW0YKCABKAkSDwoHcHJvamVjdBgpIAEoCRIXCg9w",
                  "dWJsaXNoZXJfZW1haWwYKiABKAkSHQoVcHVibGlzaGVyX2luc3RpdHV0aW9u",
                  "GCsgASgJEhYKDnB1Ymxpc2hlcl9uYW1lGCwgASgJEhYKDnB1Ymxpc2hlcl90",
                  "eXBlGC0gASgJEhUKDXB1Ymxpc2hlcl91cmwYLiABKAkSEgoKcmVmZXJlbmNl",
                  "cxgvIAEoCRIOCgZzb3VyY2UYMCABKAkSIAoYc3RhbmRhcmRfbmFtZV92b2Nh",
                  "YnVsYXJ5GDEgASgJEg8KB3N1bW1hcnkYMiABKAkSGwoTdGltZV9jb3ZlcmFn",
                  "ZV9zdGFydBgzIAEoARIZChF0aW1lX2NvdmVyYWdlX2VuZBg0IAEoARINCgV0",
                  "aXRsZRg1IAEoCSKCAQoNUHJvZmlsZVJlY29yZBINCgVhdmdfZRgGIAEoARIN",
                  "CgVhdmdfbhgHIAEoARINCgVtZWRfZRgIIAEoARINCgVtZWRfbhgJIAEoARIN",
                  "CgVzdGRfZRgKIAEoARINCgVzdGRfbhgLIAEoARIMCgRlbGV2GAwgASgBEgkK",
                  "AW4YDSABKAUiqgEKB1Byb2ZpbGUSCwoDbGF0GAIgASgBEgsKA2xvbhgDIAEo",
                  "ARILCgNjcnMYBCABKAUSDQoFcG9zaXgYBSABKAESHAoEcmVjcxgGIAMoCzIO",
                  "LlByb2ZpbGVSZWNvcmQSCgoCaWQYByABKAkSDAoEdGVtcBgIIAEoARILCgNz",
                  "cGQYCSABKAESCwoDaGRnGAogASgBEgsKA2NtZxgLIAEoARIKCgJ3ZBgMIAEo",
                  "ASq6AQoTVmVsb2NpdHlRdWFsaXR5RmxhZxILCgd1bmtub3duEAASDgoKZ29v",
                  "ZF92YWx1ZRABEhEKDXByb2JhYmx5X2dvb2QQAhIQCgxwcm9iYWJseV9iYWQQ",
                  "AxINCgliYWRfdmFsdWUQBBISCg5tb2RpZmllZF92YWx1ZRAFEg0KCW5vdF91",
                  "c2VkMRAGEg0KCW5vdF91c2VkMhAHEg0KCW5vdF91c2VkMxAIEhEKDW1pc3Np",
                  "bmdfdmFsdWUQCUIZqgIWRm91ckROYXYuQWRjcC5Qcm90b0J1ZmIGcHJvdG8z"));
            // The empty FileDescriptor array means this descriptor depends on no other proto
            // files. The first array holds the top-level enum types. The nested
            // GeneratedClrTypeInfo entries are matched to the message types in the decoded
            // descriptor in order, and each property-name array is matched to that message's
            // fields in order; for example, "Recs" must stay fifth of Profile's eleven names. The
            // three trailing nulls mean there are no oneofs, nested enums or nested messages.
            // Reordering or renaming any entry without changing the descriptor bytes to match
            // breaks reflection over these messages.
            descriptor = pbr::FileDescriptor.FromGeneratedCode(descriptorData,
                new pbr::FileDescriptor[] { },
                new pbr::GeneratedClrTypeInfo(new[] {typeof(global::ElleVo.Adcp.ProtoBuf.VelocityQualityFlag), }, new pbr::GeneratedClrTypeInfo[] {
                  new pbr::GeneratedClrTypeInfo(typeof(global::ElleVo.Adcp.ProtoBuf.GlobalAttributes), global::ElleVo.Adcp.ProtoBuf.GlobalAttributes.Parser, new[]{ "Acknowledgement", "CdmDataType", "Comment", "ContributorName", "ContributorRole", "Conventions", "CreatorEmail", "CreatorInstitution", "CreatorName", "CreatorType", "CreatorUrl", "DateCreated", "DateIssued", "DataMetadataModified", "DateModified", "FeatureType", "GeospatialBounds", "GeospatialBoundsCrs", "GeospatialBoundsVerticalCrs", "GeospatialLatMin", "GeospatialLatMax", "GeospatialLonMin", "GeospatialLonMax", "GeospatialVerticalMin", "GeospatialVerticalMax", "History", "Id", "Institution", "Instrument", "InstrumentVocabulary", "Keywords", "KeywordsVocabulary", "License", "MetadataLink", "NamingAuthority", "Platform", "PlatformVocabulary", "ProcessingLevel", "ProductVersion", "Program", "Project", "PublisherEmail", "PublisherInstitution", "PublisherName", "PublisherType", "PublisherUrl", "References", "Source", "StandardNameVocabulary", "Summary", "TimeCoverageStart", "TimeCoverageEnd", "Title" }, null, null, null),
                  new pbr::GeneratedClrTypeInfo(typeof(global::ElleVo.Adcp.ProtoBuf.ProfileRecord), global::ElleVo.Adcp.ProtoBuf.ProfileRecord.Parser, new[]{ "AvgE", "AvgN", "MedE", "MedN", "StdE", "StdN", "Elev", "N" }, null, null, null),
                  new pbr::GeneratedClrTypeInfo(typeof(global::ElleVo.Adcp.ProtoBuf.Profile), global::ElleVo.Adcp.ProtoBuf.Profile.Parser, new[]{ "Lat", "Lon", "Crs", "Posix", "Recs", "Id", "Temp", "Spd", "Hdg", "Cmg", "Wd" }, null, null, null)
                }));
        }
        #endregion

    }
}

#endregion Designer generated code
