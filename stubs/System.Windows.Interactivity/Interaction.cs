// Stand-in for System.Windows.Interactivity: the attached property that holds an element's behaviours.
namespace System.Windows.Interactivity
{
    public static class Interaction
    {
        private static readonly DependencyProperty BehaviorsProperty = DependencyProperty.RegisterAttached(
            "ShadowBehaviors", typeof(BehaviorCollection), typeof(Interaction), new FrameworkPropertyMetadata(null));

        /// <summary>
        /// The behaviours of <paramref name="obj"/>, created on first use; a behaviour added to the
        /// collection is attached to <paramref name="obj"/> at once.
        /// </summary>
        public static BehaviorCollection GetBehaviors(DependencyObject obj)
        {
            if (obj == null)
                throw new ArgumentNullException(nameof(obj));

            var behaviors = (BehaviorCollection)obj.GetValue(BehaviorsProperty);
            if (behaviors == null)
            {
                behaviors = new BehaviorCollection();
                obj.SetValue(BehaviorsProperty, behaviors);
                behaviors.Attach(obj);
            }

            return behaviors;
        }
    }
}
