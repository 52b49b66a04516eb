namespace ElleVo.Ais.Models
{
    /// <summary>
    /// The service that keeps the AIS targets; its members are those of <see cref="IAisService"/>.
    /// </summary>
    internal interface IAisTargetService
    {
    }
}
