/*
 * Wraps a LabelToolData in an Infragistics LabelTool and binds the tool's caption, key tip, small
 * and large images, id, common quick access toolbar flag and tooltip to the data.
 */
using System.Windows;
using System.Windows.Data;
using Infragistics.Windows.Ribbon;
using ElleVo.Common.Extensions;
using ElleVo.Framework.Modules.Ribbon.Models;

namespace ElleVo.Framework.Modules.Ribbon.ViewModels
{
    internal class LabelToolEx
    {
        private LabelToolData labelData;

        public LabelTool LabelTool { get; } = new LabelTool();

        public LabelToolEx(LabelToolData data)
        {
            LabelData = data;
            // This reads the field the setter has just assigned, so Tag holds the same object the
            // bindings use.
            LabelTool.Tag = labelData;
        }

        public LabelToolData LabelData
        {
            get => labelData;
            private set
            {
                // An equal value keeps the current bindings. Otherwise every binding on the tool
                // is cleared first, so none still points at the old data.
                if (Equals(labelData, value))
                {
                    return;
                }

                BindingOperations.ClearAllBindings(LabelTool);

                labelData = value;

                // Id is copied directly once and then also bound below.
                LabelTool.Id = labelData.Id;

                LabelTool.SetBinding(LabelTool.CaptionProperty, labelData, o => o.Label);
                LabelTool.SetBinding(LabelTool.KeyTipProperty, labelData, o => o.KeyTip);
                LabelTool.SetBinding(LabelTool.SmallImageProperty, labelData, o => o.SmallImageSource);
                LabelTool.SetBinding(LabelTool.LargeImageProperty, labelData, o => o.LargeImageSource);
                LabelTool.SetBinding(LabelTool.IdProperty, labelData, o => o.Id);
                LabelTool.SetBinding(LabelTool.IsQatCommonToolProperty, labelData, o => o.IsQatCommonTool);
                LabelTool.SetBinding(LabelTool.ToolTipProperty, labelData, o => o.ToolTipTitle);
            }
        }
    }
}
