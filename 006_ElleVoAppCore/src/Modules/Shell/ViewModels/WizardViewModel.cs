/*
 * MEF exports a new, non-shared instance of this WizardWindow subclass for each import.
 */
using ElleVo.Framework;
using System.ComponentModel.Composition;
using System.Xml.Serialization;

namespace ElleVo.AppCore.Modules.Shell.ViewModels
{
    [Export(typeof(WizardWindow))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
	public class WizardViewModel : WizardWindow
	{
	}

}
