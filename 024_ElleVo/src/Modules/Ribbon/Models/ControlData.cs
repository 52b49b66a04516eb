using System.Windows.Input;
using Caliburn.Micro;

namespace ElleVo.Modules.Ribbon.Models
{
    /// <summary>
    /// Base of every ribbon and menu control description: its label, key tip, images, tool tip,
    /// command and sizes. Controls are placed in their container by <see cref="Priority"/>. The
    /// images are held as plain objects (image sources), so the descriptions carry no view types.
    /// </summary>
    public class ControlData : PropertyChangedBase, IHavePriority
    {
        private string label;
        private string id;
        private string keyTip;
        private object smallImageSource;
        private object largeImageSource;
        private string toolTipTitle;
        private string toolTipDescription;
        private object toolTipImageSource;
        private ICommand command;
        private object commandParameter;
        private bool isQatCommonTool;
        private bool useLargeImages;
        private RibbonToolSizingMode minimumSize;
        private RibbonToolSizingMode maximumSize;

        public ControlData()
        {
        }

        public ControlData(string label)
        {
            this.label = label;
        }

        public string Label
        {
            get { return label; }
            set { Set(ref label, value); }
        }

        /// <summary>
        /// The ribbon tool's id, which the quick access toolbar uses to find the tool again.
        /// </summary>
        public string Id
        {
            get { return id; }
            set { Set(ref id, value); }
        }

        public string KeyTip
        {
            get { return keyTip; }
            set { Set(ref keyTip, value); }
        }

        public object SmallImageSource
        {
            get { return smallImageSource; }
            set { Set(ref smallImageSource, value); }
        }

        public object LargeImageSource
        {
            get { return largeImageSource; }
            set { Set(ref largeImageSource, value); }
        }

        public string ToolTipTitle
        {
            get { return toolTipTitle; }
            set { Set(ref toolTipTitle, value); }
        }

        public string ToolTipDescription
        {
            get { return toolTipDescription; }
            set { Set(ref toolTipDescription, value); }
        }

        public object ToolTipImageSource
        {
            get { return toolTipImageSource; }
            set { Set(ref toolTipImageSource, value); }
        }

        public ICommand Command
        {
            get { return command; }
            set { Set(ref command, value); }
        }

        public object CommandParameter
        {
            get { return commandParameter; }
            set { Set(ref commandParameter, value); }
        }

        /// <summary>
        /// Whether the tool may be added to the quick access toolbar.
        /// </summary>
        public bool IsQatCommonTool
        {
            get { return isQatCommonTool; }
            set { Set(ref isQatCommonTool, value); }
        }

        public bool UseLargeImages
        {
            get { return useLargeImages; }
            set { Set(ref useLargeImages, value); }
        }

        /// <summary>
        /// The smallest size the ribbon may shrink the tool to. Unset, it is image only (the
        /// enum's first value).
        /// </summary>
        public RibbonToolSizingMode MinimumSize
        {
            get { return minimumSize; }
            set { Set(ref minimumSize, value); }
        }

        /// <summary>
        /// The largest size the ribbon may show the tool at.
        /// </summary>
        public RibbonToolSizingMode MaximumSize
        {
            get { return maximumSize; }
            set { Set(ref maximumSize, value); }
        }

        /// <summary>
        /// Lower values come first in the container. Read when the control is inserted, so set it
        /// before adding the control.
        /// </summary>
        public int Priority { get; set; }
    }
}
