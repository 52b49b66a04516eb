using System;

namespace ElleVo.Ais.ViewModels
{
  partial class AisDisplayServiceViewModel
  {
    /// <summary>
    /// A change of the service's config (a save here or elsewhere, or a remote update) reloads the
    /// working copy from it.
    /// </summary>
    private void OnServiceConfigChanged(object sender, EventArgs e)
    {
      UpdateFromModel();
    }
  }
}
