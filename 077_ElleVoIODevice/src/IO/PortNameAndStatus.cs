namespace ElleVo.IODevice.IO
{
    /// <summary>
    /// A serial port name offered in the port list, with whether the port could be opened: true
    /// available, false in use or missing, null not checked.
    /// </summary>
    public class PortNameAndStatus
    {
        public PortNameAndStatus(string name, bool? isAvailable = null)
        {
            Name = name;
            IsAvailable = isAvailable;
        }

        public string Name { get; }

        public bool? IsAvailable { get; }

        public override string ToString()
        {
            return Name;
        }
    }
}
