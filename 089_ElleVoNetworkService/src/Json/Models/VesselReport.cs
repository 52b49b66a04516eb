/*
 * One vessel's pose at one moment as sent in the JSON array, with heading, pitch and roll in
 * decimal degrees.
 */
namespace ElleVo.NetworkService.Json.Models
{
    internal class VesselReport
    {
        public string Id { get; set; }

        public double Timestamp { get; set; }

        public double Easting { get; set; }

        public double Northing { get; set; }

        public double Elevation { get; set; }

        public double Pitch { get; set; }

        public double Roll { get; set; }

        public double Heading { get; set; }
    }
}
