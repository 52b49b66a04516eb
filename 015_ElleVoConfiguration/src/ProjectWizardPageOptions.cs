using System;

namespace ElleVo.Configuration
{
    /// <summary>
    /// Pages of the new/open project wizards that can be hidden; AllPages hides none.
    /// </summary>
    [Flags]
    public enum ProjectWizardPageOptions
    {
        AllPages = 0,
        HideStationSelect = 1,
    }
}
