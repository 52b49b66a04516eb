/*
 * Wraps an Infragistics radio button tool and binds its caption, key tip, images, command, id,
 * quick-access flag and tooltip to a RadioButtonToolData object. The tool is created once per
 * wrapper, and assigning new data drops the old bindings and binds the same tool to the new
 * object.
 */
using System.Windows;
using System.Windows.Data;
using Infragistics.Windows.Ribbon;
using ElleVo.Common.Extensions;
using ElleVo.Modules.Ribbon.Models;

namespace ElleVo.Framework.Modules.Ribbon.ViewModels
{
    internal class RadioButtonToolEx
    {
        private RadioButtonToolData radioButtonData;

        public RadioButtonTool RadioButtonTool { get; } = new RadioButtonTool();

        public RadioButtonToolEx(RadioButtonToolData data)
        {
            RadioButtonData = data;
            // Tag holds the data object, so code that searches ribbon items can match a tool back
            // to its data by reference.
            RadioButtonTool.Tag = RadioButtonData;
        }

        public RadioButtonToolData RadioButtonData
        {
            get => radioButtonData;
            set
            {
                // Reassigning the same object returns early, so identical bindings are not cleared
                // and rebuilt.
                if (Equals(radioButtonData, value))
                {
                    return;
                }

                // Clearing first removes the bindings to the previous data object, so the tool
                // stops following it before the new bindings are made.
                BindingOperations.ClearAllBindings(RadioButtonTool);

                radioButtonData = value;

                RadioButtonTool.SetBinding(RadioButtonTool.CaptionProperty, radioButtonData, o => o.Label);

                RadioButtonTool.SetBinding(RadioButtonTool.KeyTipProperty, radioButtonData, o => o.KeyTip);

                RadioButtonTool.SetBinding(RadioButtonTool.SmallImageProperty, radioButtonData, o => o.SmallImageSource);

                RadioButtonTool.SetBinding(RadioButtonTool.LargeImageProperty, radioButtonData, o => o.LargeImageSource);

                RadioButtonTool.SetBinding(RadioButtonTool.CommandProperty, radioButtonData, o => o.Command);

                RadioButtonTool.SetBinding(RadioButtonTool.CommandParameterProperty, radioButtonData,
                    o => o.CommandParameter);

                RadioButtonTool.SetBinding(RadioButtonTool.IdProperty, radioButtonData, o => o.Id);

                RadioButtonTool.SetBinding(RadioButtonTool.IsQatCommonToolProperty, radioButtonData, o => o.IsQatCommonTool);

                RadioButtonTool.SetBinding(FrameworkElement.ToolTipProperty, radioButtonData, o => o.ToolTipTitle);
            }
        }
    }
}
