/*
 * Creates an Infragistics ComboEditorTool for a ComboBoxData: it copies the data's items into a
 * new items provider, binds the selection both ways and forwards selection-change events to the
 * data.
 */
#region .NET Using Directives
using System.Windows;
using Infragistics.Windows.Ribbon;
using ElleVo.Modules.Ribbon.Models;
using Infragistics.Windows.Editors;
using System.Windows.Data;
#endregion

#region 3rd-Party Using Directives
using ElleVo.Common.Extensions;
#endregion

#region ElleVo Using Directives
#endregion

namespace ElleVo.Framework.Modules.Ribbon.ViewModels
{
    internal class ComboEditorToolEx
    {
        private ComboBoxData comboBoxData;

        public ComboEditorToolEx(ComboBoxData data)
        {
            ComboBoxData = data;
            ComboEditorTool.Tag = ComboBoxData;
        }

        public ComboEditorTool ComboEditorTool { get; } = new ComboEditorTool();

        public ComboBoxData ComboBoxData
        {
            get => comboBoxData;
            private set
            {
                if (comboBoxData != value)
                {
                    BindingOperations.ClearAllBindings(ComboEditorTool);
                    comboBoxData = value;
                    ComboEditorTool.Id = comboBoxData.Id;
                    // ClearAllBindings does not detach event handlers; because the private setter
                    // runs only from the constructor, this subscribes once.
                    ComboEditorTool.SelectedItemChanged += comboBoxData.OnSelectedItemChanged;
                    ComboEditorTool.SetBinding(XamComboEditor.SelectedItemProperty, comboBoxData, o => o.SelectedItem, BindingMode.TwoWay);
                    ComboEditorTool.ItemsProvider = new ComboBoxItemsProvider();
                    // Items are copied once, so later changes to comboBoxData.Items do not reach
                    // the editor through this code.
                    foreach(var item in comboBoxData.Items)
                    {
                        ComboEditorTool.ItemsProvider.Items.Add(item);
                    }
                    // Each item is displayed by its DisplayName property.
                    ComboEditorTool.ItemsProvider.DisplayMemberPath = "DisplayName";
                }
            }
        }
    }
}
