/*
 * Licensing entry point: Initialize, a license-management Screen, and disposal.
 */
using System;
using Caliburn.Micro;

namespace ElleVo.AppCore.License
{
    interface ILicenseManager : IDisposable
    {
        void Initialize();
        Screen CreateManageLicenseViewModel();
    }
}
