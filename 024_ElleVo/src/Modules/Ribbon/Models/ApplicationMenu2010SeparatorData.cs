namespace ElleVo.Modules.Ribbon.Models
{
    /// <summary>
    /// A separator line between backstage entries.
    /// </summary>
    public class ApplicationMenu2010SeparatorData : ApplicationMenu2010ItemData
    {
    }
}
