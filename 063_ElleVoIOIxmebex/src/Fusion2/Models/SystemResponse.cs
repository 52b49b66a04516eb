namespace ElleVo.IO.Ixmebex.Fusion2.Models
{
    /// <summary>
    /// Data of the reply to GET /system.
    /// </summary>
    internal class SystemResponse
    {
        public string Type { get; set; }

        public string Version { get; set; }

        public string DisplayString => $"{Type} {Version}".Trim();
    }
}
