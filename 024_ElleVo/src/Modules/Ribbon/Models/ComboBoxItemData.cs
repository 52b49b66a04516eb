namespace ElleVo.Modules.Ribbon.Models
{
    /// <summary>
    /// One entry of a ribbon combo box: the text shown (DisplayName), a description, and the object
    /// it stands for.
    /// </summary>
    public class ComboBoxItemData
    {
        public string DisplayName { get; set; }

        public string Description { get; set; }

        public object Tag { get; set; }

        public override string ToString()
        {
            return DisplayName;
        }
    }
}
