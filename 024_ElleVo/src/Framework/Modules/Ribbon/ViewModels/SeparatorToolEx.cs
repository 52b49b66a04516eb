/*
 * Holds a SeparatorToolData object together with a SeparatorTool and a LabelTool. The separator's
 * Tag is set to the data object, and no properties are bound.
 */
using Infragistics.Windows.Ribbon;
using ElleVo.Modules.Ribbon.Models;

namespace ElleVo.Framework.Modules.Ribbon.ViewModels
{
    internal class SeparatorToolEx
    {
        private SeparatorToolData separatorToolData;

        public LabelTool LabelTool { get; } = new LabelTool();

        public SeparatorTool SeparatorTool { get; } = new SeparatorTool();

        public SeparatorToolEx(SeparatorToolData data)
        {
            this.SeparatorToolData = data;

            SeparatorTool.Tag = SeparatorToolData;
        }

        public SeparatorToolData SeparatorToolData
        {
            get => separatorToolData;
            set
            {
                // Assigning the object that is already held leaves the field as it is.
                if (object.Equals(separatorToolData, value))
                {
                    return;
                }

                separatorToolData = value;
            }
        }
    }
}
