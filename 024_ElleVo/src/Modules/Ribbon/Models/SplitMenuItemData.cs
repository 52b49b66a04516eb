/*
 * A further step in the split-button chain. Its parameterless constructor passes false for the
 * application-menu flag.
 */
namespace ElleVo.Modules.Ribbon.Models
{
    public class SplitMenuItemData : MenuItemData
    {
        public SplitMenuItemData() : this(false)
        {

        }

        public SplitMenuItemData(bool isApplicationMenu)
            : base(isApplicationMenu)
        {

        }
    }
}
