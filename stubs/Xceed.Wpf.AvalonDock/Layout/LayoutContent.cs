// Stand-in for Xceed.Wpf.AvalonDock: a pane's content (the shown object, its title, id and state).
namespace Xceed.Wpf.AvalonDock.Layout
{
    /// <summary>
    /// The object a pane shows (<see cref="Content"/>), with the id that saved layouts know it by.
    /// </summary>
    public abstract class LayoutContent : LayoutElement
    {
        private bool isActive;

        public string Title { get; set; }

        /// <summary>The id written to and read from saved layouts.</summary>
        public string ContentId { get; set; }

        public object Content { get; set; }

        /// <summary>Whether this is the content shown in its pane.</summary>
        public bool IsSelected { get; set; }

        /// <summary>Whether this is the active content of the docking manager (one at a time).</summary>
        public bool IsActive
        {
            get => isActive;
            set
            {
                if (isActive == value)
                {
                    return;
                }

                isActive = value;
                if (value)
                {
                    IsSelected = true;
                    Root?.OnContentActivated(this);
                }
            }
        }
    }
}
