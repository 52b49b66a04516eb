/*
 * An Expander subtype that overrides its default style key, so WPF looks up a theme style keyed on
 * this exact type.
 */
using System.Windows.Controls;


namespace ElleVo.Framework.Controls
{
    public class ExpanderEx : Expander
    {
        static ExpanderEx()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ExpanderEx),
                new System.Windows.FrameworkPropertyMetadata(typeof(ExpanderEx)));
        }
    }
}
