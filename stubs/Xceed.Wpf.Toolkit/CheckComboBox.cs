// Stand-in for Xceed.Wpf.Toolkit: a list of items with a Delimiter for the text of the checked items.
using System.Windows;
using System.Windows.Controls;

namespace Xceed.Wpf.Toolkit
{
    /// <summary>
    /// An items control with the <see cref="Delimiter"/> that separates the checked items in the
    /// text summing them up ("," unless set). This stand-in shows the items as a plain list.
    /// </summary>
    public class CheckComboBox : ItemsControl
    {
        public static readonly DependencyProperty DelimiterProperty = DependencyProperty.Register(
            nameof(Delimiter), typeof(string), typeof(CheckComboBox), new PropertyMetadata(","));

        public string Delimiter
        {
            get => (string)GetValue(DelimiterProperty);
            set => SetValue(DelimiterProperty, value);
        }
    }
}
