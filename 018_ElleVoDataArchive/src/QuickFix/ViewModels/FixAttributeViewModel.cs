/*
 * Wraps a FixAttribute for data binding. The header is read-only, and reads and writes of Value go
 * straight through to the model without raising property-change notifications.
 */
using ElleVo.Common.ViewModel;
using ElleVo.NavViewCore.Attributes.Models;

namespace ElleVo.DataArchive.QuickFix.ViewModels
{
    public class FixAttributeViewModel : BindableObject
    {
        public FixAttributeViewModel(FixAttribute attribute)
        {
            FixAttribute = attribute;
        }

        public FixAttribute FixAttribute { get; }

        public string Header => FixAttribute.Header;
        public string Value
        {
            get => FixAttribute.Value;
            set => FixAttribute.Value = value;
        }
    }
}
