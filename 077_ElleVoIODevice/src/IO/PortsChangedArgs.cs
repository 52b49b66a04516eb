namespace ElleVo.IODevice.IO
{
    /// <summary>
    /// Describes a change to the port list. The array is kept by reference, so later changes the
    /// caller makes to it show through.
    /// </summary>
    public class PortsChangedArgs : System.EventArgs
    {
        private readonly EventType _eventType;
        private readonly string[] _serialPorts;

        /// <summary>
        /// Initializes a new instance of the <see cref="PortsChangedArgs" /> class.
        /// </summary>
        /// <param name="eventType">Type of the event.</param>
        /// <param name="serialPorts">The serial ports.</param>
        public PortsChangedArgs(EventType eventType, string[] serialPorts)
        {
            _eventType = eventType;
            _serialPorts = serialPorts;
        }

        /// <summary>
        /// Gets the serial ports.
        /// </summary>
        /// <value>The serial ports.</value>
        public string[] SerialPorts => _serialPorts;

        /// <summary>
        /// Gets the type of the event.
        /// </summary>
        /// <value>The type of the event.</value>
        public EventType EventType => _eventType;
    }
}
