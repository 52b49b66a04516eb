// Stand-in for HelixToolkit.Wpf.SharpDX (a DirectX renderer): Element3D, the base of every scene element; a plain WPF element here that draws nothing.
using System;
using System.Linq;
using System.Windows;
using System.Windows.Media.Media3D;
using global::SharpDX;

namespace HelixToolkit.Wpf.SharpDX
{
    public abstract class Element3D : FrameworkElement, IDisposable
    {
        public static readonly DependencyProperty TransformProperty = DependencyProperty.Register(
            nameof(Transform), typeof(Transform3D), typeof(Element3D), new PropertyMetadata(Transform3D.Identity));

        public static readonly DependencyProperty IsThrowingShadowProperty = DependencyProperty.Register(
            nameof(IsThrowingShadow), typeof(bool), typeof(Element3D), new PropertyMetadata(false));

        public static readonly RoutedEvent MouseDown3DEvent = EventManager.RegisterRoutedEvent(
            nameof(MouseDown3D), RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(Element3D));

        public static readonly RoutedEvent MouseUp3DEvent = EventManager.RegisterRoutedEvent(
            nameof(MouseUp3D), RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(Element3D));

        /// <summary>Raised when the element is clicked in the view.</summary>
        public event RoutedEventHandler MouseDown3D
        {
            add { AddHandler(MouseDown3DEvent, value); }
            remove { RemoveHandler(MouseDown3DEvent, value); }
        }

        public event RoutedEventHandler MouseUp3D
        {
            add { AddHandler(MouseUp3DEvent, value); }
            remove { RemoveHandler(MouseUp3DEvent, value); }
        }

        /// <summary>The element's transform into its parent's space.</summary>
        public Transform3D Transform
        {
            get { return (Transform3D)GetValue(TransformProperty); }
            set { SetValue(TransformProperty, value); }
        }

        public bool IsThrowingShadow
        {
            get { return (bool)GetValue(IsThrowingShadowProperty); }
            set { SetValue(IsThrowingShadowProperty, value); }
        }

        /// <summary>The element's box in its own space, without its transform.</summary>
        public virtual BoundingBox Bounds => new BoundingBox();

        /// <summary>The element's box in its parent's space.</summary>
        public BoundingBox BoundsWithTransform
        {
            get
            {
                var bounds = Bounds;
                var matrix = Transform?.Value.ToMatrix() ?? Matrix.Identity;
                var corners = bounds.GetCorners().Select(c => Vector3.TransformCoordinate(c, matrix)).ToArray();
                return BoundingBox.FromPoints(corners);
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
        }
    }
}
