namespace ElleVo.Acoustics.ViewModels
{
    /// <summary>
    /// Represents an option for the COMPATT.
    /// </summary>
    public class CompattOption
    {
        /// <summary>
        /// Determines if the option is selected or not.
        /// </summary>
        public bool IsSelected
        {
            // Plain auto-property that raises no change notice, so bindings do not see changes
            // made from code.
            get;
            set;
        }

        /// <summary>
        /// Determines the option's name.
        /// </summary>
        public string OptionName
        {
            get;
            set;
        }
    }
}
