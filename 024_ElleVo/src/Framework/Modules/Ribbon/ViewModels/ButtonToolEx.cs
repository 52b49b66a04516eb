/*
 * Creates one Infragistics ButtonTool and binds its caption, images, command, id, tooltip and
 * quick-access flag to a ButtonData, with its size range bound to this wrapper's converted sizing
 * modes. The data object is stored in the tool's Tag so owners can locate the tool from the data
 * later.
 */
#region .NET Using Directives
using System.Windows;
using System.Windows.Controls.Primitives;
using ElleVo.Common.Extensions;
using Infragistics.Windows.Ribbon;
using ElleVo.Modules.Ribbon.Models;
using System.Windows.Data;
#endregion

#region 3rd-Party Using Directives
#endregion

#region ElleVo Using Directives
#endregion

namespace ElleVo.Framework.Modules.Ribbon.ViewModels
{
    internal class ButtonToolEx
    {
        private ButtonData buttonData;

        public ButtonToolEx(ButtonData data)
        {
            ButtonData = data;
            // ApplicationMenuEx.RemoveItems finds this tool by comparing Tag to the data by
            // reference.
            ButtonTool.Tag = ButtonData;
        }

        public ButtonTool ButtonTool { get; } = new ButtonTool();

        public ButtonData ButtonData
        {
            get => buttonData;
            private set
            {
                // The setter is private and runs only from the constructor; with null data the
                // field already equals the value, so nothing is bound and both sizes fall back to
                // their defaults.
                if (buttonData != value)
                {
                    BindingOperations.ClearAllBindings(ButtonTool);
                    buttonData = value;
                    ButtonTool.Id = buttonData.Id;
                    ButtonTool.SetBinding(ButtonTool.CaptionProperty, buttonData, o => o.Label);
                    ButtonTool.SetBinding(ButtonTool.KeyTipProperty, buttonData, o => o.KeyTip);
                    ButtonTool.SetBinding(ButtonTool.SmallImageProperty, buttonData, o => o.SmallImageSource);
                    ButtonTool.SetBinding(ButtonTool.LargeImageProperty, buttonData, o => o.LargeImageSource);
                    ButtonTool.SetBinding(ButtonBase.CommandProperty, buttonData, o => o.Command);
                    ButtonTool.SetBinding(ButtonBase.CommandParameterProperty, buttonData, o => o.CommandParameter);
                    ButtonTool.SetBinding(ButtonTool.IdProperty, buttonData, o => o.Id);
                    ButtonTool.SetBinding(ButtonTool.IsQatCommonToolProperty, buttonData, o => o.IsQatCommonTool);
                    ButtonTool.SetBinding(FrameworkElement.ToolTipProperty, buttonData, o => o.ToolTipTitle);
                    // These two bind to this wrapper rather than the data; the wrapper raises no
                    // change notifications, so the sizes are read when the binding is applied.
                    ButtonTool.SetBinding(RibbonGroup.MaximumSizeProperty, this, o => o.MaximumSize);
                    ButtonTool.SetBinding(RibbonGroup.MinimumSizeProperty, this, o => o.MinimumSize);
                }
            }
        }

        /// <summary>
        /// Converts the model's sizing with ToIfg and falls back to ImageAndTextNormal when no data
        /// is set.
        /// </summary>
        public Infragistics.Windows.Ribbon.RibbonToolSizingMode MinimumSize => buttonData?.MinimumSize.ToIfg() ?? Infragistics.Windows.Ribbon.RibbonToolSizingMode.ImageAndTextNormal;

        /// <summary>
        /// Falls back to ImageOnly when no data is set.
        /// </summary>
        public Infragistics.Windows.Ribbon.RibbonToolSizingMode MaximumSize => buttonData?.MaximumSize.ToIfg() ?? Infragistics.Windows.Ribbon.RibbonToolSizingMode.ImageOnly;
    }
}
