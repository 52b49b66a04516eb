namespace ElleVo.Modules.Ribbon.Models
{
    /// <summary>
    /// An entry of the ribbon's backstage (2010 style) application menu that runs its command.
    /// </summary>
    public class ApplicationMenu2010ItemData : ControlData
    {
        public ApplicationMenu2010ItemData()
        {
        }

        public ApplicationMenu2010ItemData(string label)
            : base(label)
        {
        }
    }
}
