namespace ElleVo.LaybackConnection.Models
{
    /// <summary>
    /// The kinds of layback value model (see LaybackValueModelFactory).
    /// </summary>
    public enum LaybackValueModelType
    {
        Fixed,
        Table
    }
}
