/*
 * Pairs a display label with an integer value, both fixed at construction, for binding in view
 * models.
 */
using ElleVo.Common.Helpers;
using ElleVo.Common.ViewModel;

namespace ElleVo.IO.Schilling.ViewModels
{
    public class SourceRef : BindableObject
    {
        public SourceRef(string label, int value)
        {
            Label = label;
            Value = value;
        }

        public string Label { get; }
        public int Value { get; }
    }
}
