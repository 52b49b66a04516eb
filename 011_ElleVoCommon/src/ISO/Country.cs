namespace ElleVo.Common.ISO
{
    /// <summary>
    /// A country or area from ISO 3166, with its codes and its UN M49 region grouping.
    /// </summary>
    public class Country
    {
        public Country(
            string name,
            string alpha2,
            string alpha3,
            int countryCode,
            string iso31662,
            string region,
            string subRegion,
            string intermediateRegion,
            string regionCode,
            string subRegionCode,
            string intermediateRegionCode)
        {
            Name = name;
            Alpha2 = alpha2;
            Alpha3 = alpha3;
            CountryCode = countryCode;
            Iso31662 = iso31662;
            Region = region;
            SubRegion = subRegion;
            IntermediateRegion = intermediateRegion;
            RegionCode = regionCode;
            SubRegionCode = subRegionCode;
            IntermediateRegionCode = intermediateRegionCode;
        }

        /// <summary>Gets the display name.</summary>
        public string Name { get; }

        /// <summary>Gets the ISO 3166-1 alpha-2 code, for example "GB".</summary>
        public string Alpha2 { get; }

        /// <summary>Gets the ISO 3166-1 alpha-3 code, for example "GBR".</summary>
        public string Alpha3 { get; }

        /// <summary>Gets the ISO 3166-1 numeric code, for example 826.</summary>
        public int CountryCode { get; }

        /// <summary>Gets the ISO 3166-2 subdivision reference, for example "ISO 3166-2:GB".</summary>
        public string Iso31662 { get; }

        public string Region { get; }

        public string SubRegion { get; }

        /// <summary>Gets the intermediate region name; empty when it does not apply.</summary>
        public string IntermediateRegion { get; }

        public string RegionCode { get; }

        public string SubRegionCode { get; }

        /// <summary>Gets the intermediate region code; empty when it does not apply.</summary>
        public string IntermediateRegionCode { get; }

        public override string ToString()
        {
            return Name;
        }
    }
}
