namespace ElleVo.Configuration.License
{
    /// <summary>
    /// Kind of licence the application runs under.
    /// </summary>
    public enum LicenseType
    {
        Demo,
    }
}
