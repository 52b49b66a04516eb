namespace ElleVo.Common.Gestures
{
    using System.Windows.Input;

    /// <summary>
    /// Class to handle mouse wheel gesture.
    /// </summary>
    public class MouseWheelGesture : MouseGesture
    {
        private MouseWheelAction mouseWheelAction;

        /// <summary>
        /// Gets or sets type of mouse wheel action;.
        /// </summary>
        /// <value>Type of mouse wheel action.</value>
        public MouseWheelAction MouseWheelAction
        {
            get { return mouseWheelAction; }
            set { mouseWheelAction = value; }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="MouseWheelGesture"/> class.
        /// </summary>
        public MouseWheelGesture()
            : base(MouseAction.WheelClick)
        {
            // Defaults to AllMovement so a gesture created without a setting fires on any wheel
            // turn.
            MouseWheelAction = MouseWheelAction.AllMovement;
        }

        /// <summary>
        /// Determines whether a specified object doesMatch this instance.
        /// </summary>
        /// <param name="targetElement">The target of the input event.</param>
        /// <param name="inputEventArgs">The input event.</param>
        /// <returns>
        /// <c>true</c> if [doMatch] [the specified target].; otherwise, <c>false</c>.
        /// </returns>
        public override bool Matches(object targetElement, InputEventArgs inputEventArgs)
        {
            // The base check accepts wheel events because the gesture was built with WheelClick;
            // direction is filtered below.
            if (base.Matches(targetElement, inputEventArgs))
            {
                var args = inputEventArgs as MouseWheelEventArgs;
                // Non-wheel input never matches, even if the base check accepts it.
                if (args != null)
                {
                    // A positive Delta counts as up and a negative one as down, so a zero Delta
                    // matches only under AllMovement.
                    if (MouseWheelAction == MouseWheelAction.AllMovement ||
                        ((MouseWheelAction == MouseWheelAction.WheelDown) && (args.Delta < 0)) ||
                        ((MouseWheelAction == MouseWheelAction.WheelUp) && (args.Delta > 0)))
                    {
                        return true;
                    }
                }
            }

            return false;
        }
    }
}
