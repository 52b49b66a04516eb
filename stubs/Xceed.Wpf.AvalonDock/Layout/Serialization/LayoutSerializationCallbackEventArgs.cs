// Stand-in for Xceed.Wpf.AvalonDock: the per-content callback of layout deserialisation (model, content to show, cancel).
using System.ComponentModel;

namespace Xceed.Wpf.AvalonDock.Layout.Serialization
{
    /// <summary>
    /// Raised for each content read from a saved layout: set <see cref="Content"/> to the object to
    /// show, or <see cref="CancelEventArgs.Cancel"/> to leave the content out of the layout.
    /// </summary>
    public class LayoutSerializationCallbackEventArgs : CancelEventArgs
    {
        public LayoutSerializationCallbackEventArgs(LayoutContent model, object previousContent)
        {
            Model = model;
            Content = previousContent;
        }

        /// <summary>The content read from the layout (its ContentId, Title, IsSelected, IsActive).</summary>
        public LayoutContent Model { get; }

        /// <summary>
        /// The object to show; at first the object that the current layout showed under the same
        /// ContentId, if any.
        /// </summary>
        public object Content { get; set; }
    }
}
