/*
 * Registers an attached property that hangs a ValueOverlayBinderInfo on a XamDataChart. On each
 * change the old info is detached from the chart before the new one is attached, so the overlays
 * follow the current instance.
 */
using Infragistics.Controls.Charts;
using System.Windows;

namespace ElleVo.Common.Charts.Behaviors
{
    public class ValueOverlayBinderBehavior : DependencyObject
    {
        public static readonly DependencyProperty ValueOverlayBinderProperty = DependencyProperty.RegisterAttached("ValueOverlayBinder"
                                            , typeof(ValueOverlayBinderInfo)
                                            , typeof(ValueOverlayBinderBehavior)
                                            , new PropertyMetadata(null, (o, e) => OnValueOverlayBiderChaged(o as XamDataChart, e.OldValue as ValueOverlayBinderInfo, e.NewValue as ValueOverlayBinderInfo)));

        public static ValueOverlayBinderInfo GetValueOverlayBinder(DependencyObject target)
        {
            return target.GetValue(ValueOverlayBinderProperty) as ValueOverlayBinderInfo;
        }

        public static void SetValueOverlayBinder(DependencyObject target, object value)
        {
            target.SetValue(ValueOverlayBinderProperty, value);
        }

        private static void OnValueOverlayBiderChaged(XamDataChart chart, ValueOverlayBinderInfo oldVal, ValueOverlayBinderInfo newVal)
        {
            // On targets other than a XamDataChart the cast gives null, so the value is stored but
            // nothing is attached.
            if (chart == null)
                return;

            oldVal?.DetachOwner(chart);
            newVal?.AttachOwner(chart);
        }
    }
}
