namespace ElleVo.Modules.Ribbon.Models
{
    /// <summary>
    /// A button that belongs either to a ribbon menu or to the application menu.
    /// </summary>
    public class MenuButtonData : ControlData
    {
        public MenuButtonData(bool isApplicationMenu)
        {
            IsApplicationMenu = isApplicationMenu;
        }

        public bool IsApplicationMenu { get; }
    }
}
