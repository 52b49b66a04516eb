/*
 * A bindable gallery entry carrying display data (text, image, key, tag, column span), a selection
 * flag and a command with its parameter. Every property except Priority raises a change
 * notification, and only when the new value differs from the stored one. Priority fulfils
 * IHavePriority, which GalleryDataIg.Add relies on when it inserts entries. It is a plain
 * auto-property that raises no notification.
 */
using System.Windows.Input;
using System.Windows.Media;
using Caliburn.Micro;

namespace ElleVo.Modules.Ribbon.Models
{
    public class GalleryItemDataIg : PropertyChangedBase, IHavePriority
    {
        private ICommand command;
        private object commandParameter;
        /// <summary>
        /// Column span starts at zero, and no range is enforced on it.
        /// </summary>
        private int columnSpan;
        private ImageSource image;
        private bool isSelected;
        private string key;
        private object tag;
        private string text;

        public int ColumnSpan
        {
            get { return columnSpan; }
            set
            {
                if (value != columnSpan)
                {
                    columnSpan = value;
                    NotifyOfPropertyChange("ColumnSpan");
                }
            }
        }

        public ImageSource Image
        {
            get { return image; }
            set
            {
                // Image, Tag, Command and CommandParameter are compared with != as references, so
                // assigning a different instance with equal content still notifies.
                if (value != image)
                {
                    image = value;
                    NotifyOfPropertyChange("Image");
                }
            }
        }

        public bool IsSelected
        {
            get { return isSelected; }
            set
            {
                if (value != isSelected)
                {
                    isSelected = value;
                    NotifyOfPropertyChange("IsSelected");
                }
            }
        }

        public string Key
        {
            get { return key; }
            set
            {
                // String != compares by value, so assigning the same text again raises nothing.
                if (value != key)
                {
                    key = value;
                    NotifyOfPropertyChange("Key");
                }
            }
        }

        public object Tag
        {
            get { return tag; }
            set
            {
                if (value != tag)
                {
                    tag = value;
                    NotifyOfPropertyChange("Tag");
                }
            }
        }

        public string Text
        {
            get { return text; }
            set
            {
                if (value != text)
                {
                    text = value;
                    NotifyOfPropertyChange("Text");
                }
            }
        }

        /// <summary>
        /// Read when the entry is inserted by priority. Changing it afterwards raises no event.
        /// </summary>
        public int Priority { get; set; }

        public ICommand Command
        {
            get { return command; }
            set
            {
                if (value != command)
                {
                    command = value;
                    NotifyOfPropertyChange("Command");
                }
            }
        }

        public object CommandParameter
        {
            get { return commandParameter; }
            set
            {
                if (value != commandParameter)
                {
                    commandParameter = value;
                    NotifyOfPropertyChange("CommandParameter");
                }
            }
        }
    }
}
