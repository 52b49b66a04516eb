/*
 * Turns an attribute configuration into an editable selection item and picks a WPF template for
 * it. Create chooses the possible-values variant when the configuration lists any value, and the
 * free-text variant otherwise. AttributeTemplateSelector maps each variant to a combo box or a
 * text box template by its runtime type. GetFixAttribute copies the header and the current Value
 * into a new FixAttribute.
 */
using ElleVo.Common.ViewModel;
using ElleVo.NavViewCore.Attributes.Models;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using System.Windows;

namespace ElleVo.NavViewCore.Attributes.ViewModels
{
    public abstract class FixAttributeSelectionViewModel : BindableObject
    {
        public static FixAttributeSelectionViewModel Create(FixAttributeConfig config)
        {
            // Any checks only that there are elements, not their content, so a list holding just
            // an empty string still picks the possible-values variant.
            return config.PossibleValues.Any() ?
                 new FixAttributePossibleValuesViewModel(config.Label, config.PossibleValues) : 
                new FixAttributeFreeTextViewModel(config.Label);
        }

        protected FixAttributeSelectionViewModel(string header)
        {
            Header = header;
            // Starts as empty rather than null, so a free-text item that is never edited hands out
            // an empty value.
            Value = string.Empty;
        }

        public bool IsFreeText => !HasDefinedValues;

        public string Header { get; }
        public string Value { get; set; }

        public abstract bool HasDefinedValues { get; }

        public FixAttribute GetFixAttribute()
        {
            return new FixAttribute
            {
                Header = Header,
                Value = Value
            };
        }
    }

    public class FixAttributeFreeTextViewModel : FixAttributeSelectionViewModel
    {
        public FixAttributeFreeTextViewModel(string header) : base(header)
        {
        }

        public override bool HasDefinedValues => false;
    }

    public class FixAttributePossibleValuesViewModel : FixAttributeSelectionViewModel
    {
        public FixAttributePossibleValuesViewModel(string header, IEnumerable<string> possibleValues) : base(header)
        {
            PossibleValues = new ObservableCollection<string>(possibleValues);
            // Preselects the first option. An empty sequence leaves Value null, replacing the
            // empty string that the base constructor set.
            Value = PossibleValues.FirstOrDefault();
        }

        public ObservableCollection<string> PossibleValues { get; }

        public override bool HasDefinedValues => true;
        
    }

    public class AttributeTemplateSelector : DataTemplateSelector
    {
        public DataTemplate TextBoxTemplate { get; set; }

        public DataTemplate ComboBoxTemplate { get; set; }

        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            switch (item)
            {
                case FixAttributeFreeTextViewModel _:
                    return TextBoxTemplate;
                case FixAttributePossibleValuesViewModel _:
                    return ComboBoxTemplate;
            }

            // Any other item type falls back to the base selector's choice.
            return base.SelectTemplate(item, container);
        }
    }
}
