/*
 * Two flag enums whose zero None and power-of-two members combine with bitwise OR.
 */
namespace ElleVo.Geodetics
{
    [System.Flags]
    public enum DisplayOptions
    {
        None,
        Ribbon = 1,
        Explorer = 2,
        Menu = 4
    }

    [System.Flags]
    public enum MenuDisplayOptions
    {
        None,
        HorizontalCRS = 1,
        VerticalCRS = 2,
        Utilities = 4
    }
}
