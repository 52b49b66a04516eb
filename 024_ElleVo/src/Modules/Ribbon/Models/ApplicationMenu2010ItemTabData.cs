namespace ElleVo.Modules.Ribbon.Models
{
    /// <summary>
    /// A backstage entry that opens a page: the view model shown as the page's content.
    /// </summary>
    public class ApplicationMenu2010ItemTabData : ApplicationMenu2010ItemData
    {
        private object content;

        public object Content
        {
            get { return content; }
            set { Set(ref content, value); }
        }
    }
}
