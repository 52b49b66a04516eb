/*
 * Exposes a settable FixType of type Epfd for items that carry one.
 */
namespace ElleVo.Common.Ais
{
    public interface IHaveFixType
    {
        Epfd FixType { get; set; }
    }
}
