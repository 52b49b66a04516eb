namespace ElleVo.Modules.Ribbon.Models
{
    /// <summary>
    /// A ribbon button: runs its command when clicked.
    /// </summary>
    public class ButtonData : ControlData
    {
        public ButtonData()
        {
        }

        public ButtonData(string label)
            : base(label)
        {
        }
    }
}
