namespace ElleVo.QcWidgets.LocalizedResources
{
    /// <summary>
    /// Class to manage localized strings in Visual Studio.
    /// </summary>
    /// <remarks>
    /// There is still a lot of Unit Test warning somewhere in the runtime. To avoid that, now the resources are managed with this class.
    /// The same technique can be applied to all projects, if the strings are localized.
    /// https://social.msdn.microsoft.com/Forums/en-US/25b60f63-5462-4422-b7e7-b72222186e9e/strange-bug-in-visual-studio-2012-in-windows-81
    /// http://stackoverflow.com/questions/4700627/
    /// </remarks>
    public class LocalizedResources
    {
        /// <summary>
        /// The public parameterless constructor lets XAML create this as a resource and bind to
        /// Strings.
        /// </summary>
        public LocalizedResources() { }

        public Strings Strings
        {
            get { return strings; }
        }

        /// <summary>
        /// A single Strings instance is shared by every LocalizedResources instance.
        /// </summary>
        private static Strings strings = new Strings();
    }
}
