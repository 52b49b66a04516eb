namespace ElleVo.Ais.Models
{
    /// <summary>
    /// A static message (types 5, 19 and 24), which the service applies without the range limit.
    /// </summary>
    internal interface ICommonStatic : IAisMessage
    {
    }
}
