/*
 * Lets a style attach an element built from a template to any FrameworkElement, and keeps that
 * element's DataContext in step with the host's DataContext. Assigning a StyleBinderHelper binds
 * the host's StyleBinderContext to the host's own DataContext. The helper then instantiates its
 * Template and stores the root as StyleBinderContent, with a HelperContext that wraps the outer
 * context and the host. Later context changes reach StyleBinderContextChanged, which gives the
 * content a new HelperContext. RectangleColorChanger is separate: it paints a Rectangle red in
 * proportion to Value over MaxValue, and recomputes the colour whenever any of its three
 * properties changes.
 */
using System.Windows;
using System.Windows.Shapes;

namespace ElleVo.Common.Charts.ViewModels
{
    public static class StyleBinder
    {
        public static readonly DependencyProperty StyleBinderHelperProperty =
            DependencyProperty.RegisterAttached("StyleBinderHelper", typeof(StyleBinderHelper),
                                                typeof(StyleBinder),
                                                new PropertyMetadata(null, (o, e) => StyleBinderHelperChanged(o, e)));

        private static void StyleBinderHelperChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            var ele = o as FrameworkElement;
            // Only FrameworkElement hosts are handled; for any other target the helper stays
            // assigned but no binding or content is created.
            if (ele == null)
            {
                return;
            }
            // A Binding with no path binds StyleBinderContext to the host's DataContext. The check
            // keeps an existing binding, including one set in markup, instead of replacing it
            // every time the helper is reassigned.
            if (ele.GetBindingExpression(StyleBinderContextProperty) == null)
            {
                ele.SetBinding(StyleBinderContextProperty, new System.Windows.Data.Binding());
            }
            // The binding comes before PushContent on purpose: while no content exists,
            // StyleBinderContextChanged does nothing, and PushContent reads the current context
            // itself. Setting the helper back to null leaves any earlier content attached.
            if (e.NewValue != null)
            {
                ((StyleBinderHelper)(e.NewValue)).PushContent(ele);
            }
        }

        public static void SetStyleBinderHelper(DependencyObject target, StyleBinderHelper value)
        {
            target.SetValue(StyleBinderHelperProperty, value);
        }

        public static StyleBinderHelper GetStyleBinderHelper(DependencyObject target)
        {
            return (StyleBinderHelper)target.GetValue(StyleBinderHelperProperty);
        }
        public static readonly DependencyProperty StyleBinderContentProperty =
            DependencyProperty.RegisterAttached("StyleBinderContent", typeof(FrameworkElement), typeof(StyleBinder),
                                                new PropertyMetadata(null,
                                                                     (o, e) => StyleBinderContentChanged(o, e)));

        private static void StyleBinderContentChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
        }

        public static void SetStyleBinderContent(DependencyObject target, FrameworkElement value)
        {
            target.SetValue(StyleBinderContentProperty, value);
        }

        public static FrameworkElement GetStyleBinderContent(DependencyObject target)
        {
            return (FrameworkElement)target.GetValue(StyleBinderContentProperty);
        }

        public static readonly DependencyProperty StyleBinderContextProperty =
            DependencyProperty.RegisterAttached("StyleBinderContext", typeof(object), typeof(StyleBinder),
                                                new PropertyMetadata(null,
                                                                     (o, e) => StyleBinderContextChanged(o, e)));

        private static void StyleBinderContextChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            var ele = GetStyleBinderContent(o);
            if (ele != null)
            {
                // A new HelperContext is created on every context change instead of the old one
                // being edited, so the content's DataContext changes and its bindings see the new
                // outer context.
                ele.DataContext = new HelperContext { OuterContext = e.NewValue, Owner = o as FrameworkElement };
            }
        }

        public static void SetStyleBinderContext(DependencyObject target, object value)
        {
            target.SetValue(StyleBinderContextProperty, value);
        }

        public static object GetStyleBinderContext(DependencyObject target)
        {
            return target.GetValue(StyleBinderContextProperty);
        }
    }

    public class StyleBinderHelper : FrameworkElement
    {
        /// <summary>
        /// Runs only when the helper is assigned to a host, so Template must already be set by
        /// then. Template is a plain property, so changing it later does not rebuild anything. Each
        /// call loads a new instance and replaces the host's previous StyleBinderContent.
        /// </summary>
        internal void PushContent(FrameworkElement ele)
        {
            if (Template == null)
            {
                return;
            }
            // LoadContent builds a new tree from the template; if its root is not a
            // FrameworkElement it cannot take a DataContext, so nothing is attached.
            var mCont = Template.LoadContent() as FrameworkElement;
            if (mCont == null)
                return;
            mCont.DataContext = new HelperContext
            {

                OuterContext = StyleBinder.GetStyleBinderContext(ele),
                Owner = ele
            };
            StyleBinder.SetStyleBinderContent(ele, mCont);
        }

        public DataTemplate Template
        {
            get;
            set;
        }
    }

    /// <summary>
    /// Paints Rectangle with an opaque brush whose red channel follows Value relative to MaxValue,
    /// with green and blue fixed at zero. Setting Value, MaxValue or Rectangle recomputes the
    /// colour, so they can be set in any order.
    /// </summary>
    public class RectangleColorChanger : FrameworkElement
    {
        public double Value
        {
            get
            {
                return (double)GetValue(ValueProperty);
            }
            set
            {
                SetValue(ValueProperty, value);
            }
        }
        void MaxValueChanged(DependencyPropertyChangedEventArgs e)
        {
            UpdateColor();
        }
        public double MaxValue
        {
            get
            {
                return (double)GetValue(MaxValueProperty);
            }
            set
            {
                SetValue(MaxValueProperty, value);
            }
        }

        void UpdateColor()
        {
            // With no target there is nothing to paint; assigning Rectangle later triggers the
            // update.
            if (Rectangle == null)
            {
                return;
            }
            // Red channel is Value / MaxValue * 255, e.g. 30 of 120 gives 63.75, cast to 63. The
            // result is clamped to 0..255, so values above MaxValue stay full red.
            var red = Value / MaxValue * 255;
            // A new brush is assigned on every update and replaces whatever Fill the rectangle
            // had. With MaxValue at its default of 0, a positive Value gives +Infinity and full
            // red, while 0/0 gives NaN, which fails both comparisons and yields 0.
            Rectangle.Fill = new System.Windows.Media.SolidColorBrush(new System.Windows.Media.Color()
            {
                A = 255,
                B = 0,
                G = 0,
                R = (byte)(red >= 255 ? 255 : red > 0 ? red : 0)
            });
        }

        void RectangleChanged(DependencyPropertyChangedEventArgs e)
        {
            UpdateColor();
        }
        public Rectangle Rectangle
        {
            get
            {
                return (Rectangle)GetValue(RectangleProperty);
            }
            set
            {
                SetValue(RectangleProperty, value);
            }
        }
        void ValueChanged(DependencyPropertyChangedEventArgs e)
        {
            UpdateColor();
        }
        /// <summary>
        /// Each metadata callback forwards to an instance handler, and all three handlers only call
        /// UpdateColor.
        /// </summary>
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register("Value", typeof(double), typeof(RectangleColorChanger), new PropertyMetadata(0.0, (o, e) => { (o as RectangleColorChanger).ValueChanged(e); }));
        public static readonly DependencyProperty MaxValueProperty = DependencyProperty.Register("MaxValue", typeof(double), typeof(RectangleColorChanger), new PropertyMetadata(0.0, (o, e) => { (o as RectangleColorChanger).MaxValueChanged(e); }));
        public static readonly DependencyProperty RectangleProperty = DependencyProperty.Register("Rectangle", typeof(Rectangle), typeof(RectangleColorChanger), new PropertyMetadata(null, (o, e) => { (o as RectangleColorChanger).RectangleChanged(e); }));
    }
}
