/*
 * A split-button variant for menu items. Its parameterless constructor passes false for the
 * application-menu flag.
 */
namespace ElleVo.Modules.Ribbon.Models
{
    public class MenuItemData : SplitButtonData
    {
        public MenuItemData() : this(false)
        {

        }

        public MenuItemData(bool isApplicationMenu)
            : base(isApplicationMenu)
        {

        }
    }
}
