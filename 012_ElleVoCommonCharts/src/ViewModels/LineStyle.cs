/*
 * Choice between a solid and a dotted line style.
 */
namespace ElleVo.Common.Charts.ViewModels
{
    public enum LineStyle
    {
        Solid,
        Dotted
    }
}
