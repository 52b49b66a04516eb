/*
 * Wraps an Infragistics toggle button tool and binds it to a ToggleButtonData object, with a
 * two-way checked state so that clicking the tool updates the data. The data is set once from the
 * constructor through a private setter. That setter also binds the tool's minimum and maximum
 * ribbon sizes to this wrapper's own computed properties.
 */
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using Infragistics.Windows.Ribbon;
using ElleVo.Common.Extensions;
using ElleVo.Modules.Ribbon.Models;

namespace ElleVo.Framework.Modules.Ribbon.ViewModels
{
    internal class ToggleButtonToolEx
    {
        private ToggleButtonData toggleButtonData;

        public ToggleButtonToolEx(ToggleButtonData data)
        {
            this.ToggleButtonData = data;
            this.ToggleButtonTool.Tag = ToggleButtonData;
        }

        public ToggleButtonData ToggleButtonData
        {
            get => toggleButtonData;
            private set
            {
                if (toggleButtonData == value)
                {
                    return;
                }

                // Existing bindings are cleared before the new ones are made, so none of them
                // still point to an earlier data object.
                BindingOperations.ClearAllBindings(ToggleButtonTool);


                toggleButtonData = value;

                ToggleButtonTool.SetBinding(ToggleButtonTool.CaptionProperty,
                    toggleButtonData, o => o.Label);

                ToggleButtonTool.SetBinding(ToggleButtonTool.KeyTipProperty,
                    toggleButtonData, o => o.KeyTip);

                ToggleButtonTool.SetBinding(ToggleButtonTool.SmallImageProperty,
                    toggleButtonData, o => o.SmallImageSource);

                ToggleButtonTool.SetBinding(ToggleButtonTool.LargeImageProperty,
                    toggleButtonData, o => o.LargeImageSource);


                ToggleButtonTool.SetBinding(ToggleButtonTool.CommandProperty, toggleButtonData,
                    o => o.Command);

                ToggleButtonTool.SetBinding(ToggleButtonTool.CommandParameterProperty,
                    toggleButtonData,
                    o => o.CommandParameter);

                ToggleButtonTool.SetBinding(ToggleButtonTool.IsCheckedProperty,
                    toggleButtonData,
                    o => o.IsChecked, BindingMode.TwoWay);


                ToggleButtonTool.SetBinding(ToggleButtonTool.IdProperty, toggleButtonData,
                    o => o.Id);

                ToggleButtonTool.SetBinding(ToggleButtonTool.IsQatCommonToolProperty,
                    toggleButtonData, o => o.IsQatCommonTool);

                ToggleButtonTool.SetBinding(FrameworkElement.ToolTipProperty, toggleButtonData, o => o.ToolTipTitle);

                // These two bind to the wrapper, not to the data. The wrapper raises no change
                // notification, so the sizes are read when the binding is made.
                ToggleButtonTool.SetBinding(RibbonGroup.MaximumSizeProperty, this, o => o.MaximumSize);
                ToggleButtonTool.SetBinding(RibbonGroup.MinimumSizeProperty, this, o => o.MinimumSize);
            }
        }

        public ToggleButtonTool ToggleButtonTool { get; } = new ToggleButtonTool();

        /// <summary>
        /// Converts the data's sizing mode with ToIfg. With no data, the minimum falls back to
        /// ImageAndTextNormal and the maximum to ImageOnly.
        /// </summary>
        public Infragistics.Windows.Ribbon.RibbonToolSizingMode MinimumSize => this.ToggleButtonData?.MinimumSize.ToIfg() ?? Infragistics.Windows.Ribbon.RibbonToolSizingMode.ImageAndTextNormal;

        public Infragistics.Windows.Ribbon.RibbonToolSizingMode MaximumSize => this.ToggleButtonData?.MaximumSize.ToIfg() ?? Infragistics.Windows.Ribbon.RibbonToolSizingMode.ImageOnly;
    }
}
