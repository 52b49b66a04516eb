/*
 * A tree node whose content is built by a factory the first time it is selected and released when
 * it is deselected. FindOrCreateChild builds named paths of nodes, reusing existing children and
 * placing new ones through the base class's sorted Add.
 */
using System;
using System.Linq;
using Caliburn.Micro;

namespace ElleVo.Modules.Explorer.Models
{
    public class ExplorerItem : TreeViewItemBase
    {
        private Func<object> contentFactory;
        private Action<object> contentDeactivator;
        private object content;

        public ExplorerItem(string displayName, Func<object> contentFactory = null, Action<object> contentDeactivator = null)
            : base(displayName)
        {
            this.contentFactory = contentFactory;
            this.contentDeactivator = contentDeactivator;
        }

        /// <summary>
        /// Searches only direct children by exact DisplayName. A new child has no content factory
        /// and sits at the default priority in name order.
        /// </summary>
        public TreeViewItemBase FindOrCreateChild(string displayName)
        {
            var child = Children.FirstOrDefault(s => s.DisplayName == displayName);
            if (child != null)
                return child;
            var item = new ExplorerItem(displayName);
            Add(item);
            return item;
        }

        public object Content
        {
            get { return content; }
            protected set
            {
                if (value == content)
                    return;
                content = value;
                NotifyOfPropertyChange(() => Content);
            }
        }
        public Func<object> ContentFactory
        {
            get { return contentFactory; }
            set { contentFactory = value; }
        }
        public Action<object> ContentDeactivator
        {
            get { return contentDeactivator; }
            set { contentDeactivator = value; }
        }

        /// <summary>
        /// On selection, content is created and activated only if none exists. On deselection, the
        /// custom deactivator runs if one is set; otherwise the content is deactivated with close
        /// set to true.
        /// </summary>
        protected override void HandleIsSelected(bool isSelected)
        {
            if (isSelected)
            {
                if (content == null && contentFactory != null)
                {
                    Content = contentFactory();
                    Content.TryActivate();
                }
            }
            else if (content != null)
            {
                if (contentDeactivator != null)
                    contentDeactivator(content);
                else
                    content.TryDeactivate(true);
                // Assigns the field directly, so the Content setter raises no notification here;
                // the base call's Refresh notifies all properties, including Content.
                content = null;
            }
            base.HandleIsSelected(isSelected);
        }
    }
}
