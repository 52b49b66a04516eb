/*
 * An MEF-exported IServiceProvider that answers every GetService call from Caliburn.Micro's IoC
 * container, with no key.
 */
using System;
using System.ComponentModel.Composition;

namespace ElleVo.Framework.Services
{
    [Export(typeof(IServiceProvider))]
    public class ServiceProvider : IServiceProvider
    {
        public object GetService(Type serviceType)
        {
            return Caliburn.Micro.IoC.GetInstance(serviceType, null);
        }
    }
}
