namespace ElleVo.Common.Gestures
{
    using System.Windows.Input;

    /// <summary>
    /// Class to handle mouse wheel bindings.
    /// </summary>
    public class MouseWheelBinding : InputBinding
    {
        private MouseWheelGesture gesture;

        /// <summary>
        /// Initializes a new instance of the <see cref="MouseWheelBinding"/> class.
        /// </summary>
        public MouseWheelBinding()
        {
            // The default gesture fires on any wheel movement.
            this.gesture = new MouseWheelGesture();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="MouseWheelBinding"/> class.
        /// </summary>
        /// <param name="command">The command.</param>
        public MouseWheelBinding(ICommand command)
        {
            this.Command = command;
            this.gesture = new MouseWheelGesture();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="MouseWheelBinding"/> class.
        /// </summary>
        /// <param name="command">The command.</param>
        /// <param name="gesture">The gesture.</param>
        public MouseWheelBinding(ICommand command, MouseWheelGesture gesture)
        {
            this.Command = command;
            // The given gesture is stored by reference, so setting MouseWheelAction here also
            // changes that gesture object.
            this.gesture = gesture;
        }

        /// <summary>
        /// Gets or sets the input gesture.
        /// </summary>
        /// <value>The input gesture.</value>
        public override InputGesture Gesture
        {
            get
            {
                return this.gesture;
            }

            set
            {
                // Only a MouseWheelGesture is kept. Any other value leaves the gesture null, so
                // assign a MouseWheelGesture before using MouseWheelAction.
                this.gesture = value as MouseWheelGesture;
            }
        }

        /// <summary>
        /// Gets or sets the mouse wheel action.
        /// </summary>
        /// <value>The mouse wheel action.</value>
        public MouseWheelAction MouseWheelAction
        {
            // Reads and writes go through the gesture, so this requires a non-null gesture.
            get { return this.gesture.MouseWheelAction; }
            set { this.gesture.MouseWheelAction = value; }
        }
    }
}
