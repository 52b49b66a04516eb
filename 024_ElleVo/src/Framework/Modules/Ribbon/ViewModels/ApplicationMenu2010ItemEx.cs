/*
 * Shows one entry of the Infragistics 2010 application menu whose header, key tip, image and
 * behaviour come from an ApplicationMenu2010ItemData assigned after construction: tab-style data
 * supplies a Caliburn.Micro view model shown as the item's content, while any other data supplies
 * a command and its parameter.
 */
#region .NET Using Directives

#endregion



#region 3rd-Party Using Directives
using Caliburn.Micro;
using ElleVo.Common.Extensions;
using Infragistics.Windows.Ribbon;
using ElleVo.Modules.Ribbon.Models;
using System.Windows.Data;
#endregion

#region ElleVo Using Directives

#endregion

namespace ElleVo.Framework.Modules.Ribbon.ViewModels
{
    internal class ApplicationMenu2010ItemEx : ApplicationMenu2010Item
    {
        private ApplicationMenu2010ItemData applicationMenu2010ItemData;

        public ApplicationMenu2010ItemEx()
        {
        }

        public ApplicationMenu2010ItemData ApplicationMenu2010ItemData
        {
            get => applicationMenu2010ItemData;
            set
            {
                // Assigning the same instance again leaves the existing bindings untouched.
                if (applicationMenu2010ItemData != value)
                {
                    // Clearing first drops bindings made for the previous data object, for example
                    // a Command binding left over when command data is replaced by tab data.
                    BindingOperations.ClearAllBindings(this);
                    applicationMenu2010ItemData = value;
                    this.SetBinding(HeaderProperty, applicationMenu2010ItemData, o => o.Label, BindingMode.Default);
                    this.SetBinding(KeyTipProperty, applicationMenu2010ItemData, o => o.KeyTip, BindingMode.Default);
                    this.SetBinding(ImageProperty, applicationMenu2010ItemData, o => o.SmallImageSource, BindingMode.Default);
                    // The two branches are exclusive, so a tab item never gets a command bound.
                    if (applicationMenu2010ItemData is ApplicationMenu2010ItemTabData applicationMenu2010ItemTabData)
                    {
                        this.SetBinding(View.ModelProperty, applicationMenu2010ItemTabData, o => o.Content, BindingMode.Default);
                    }
                    else
                    {
                        this.SetBinding(CommandProperty, applicationMenu2010ItemData, o => o.Command, BindingMode.Default);
                        this.SetBinding(CommandParameterProperty, applicationMenu2010ItemData, o => o.CommandParameter, BindingMode.Default);
                    }
                }
            }
        }
    }
}
