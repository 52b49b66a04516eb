/*
 * Gives the user two device actions, each sending an access mode request first and RunAsync last,
 * with any failure shown in a message box.
 */
using Caliburn.Micro;
using ElleVo.Framework;
using System;

namespace ElleVo.IO.Sick.LMS1xx.ViewModels
{
    class SystemViewModel : Screen
    {
        public SystemViewModel(SickLMS1xx laser)
        {
            this.laser = laser;
        }
        SickLMS1xx laser;

        /// <summary>
        /// Sends the access mode request, then the EEPROM write, then RunAsync; a failure skips the
        /// remaining steps.
        /// </summary>
        public async void WriteToEeprom()
        {
            try
            {
                await laser.SetAuthorizedClientAccessModeAsync();

                await laser.WriteToEEPROMAsync();

                await laser.RunAsync();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// Issues only the access mode request and RunAsync, in that order.
        /// </summary>
        public async void RebootDevice()
        {
            try
            {
                await laser.SetAuthorizedClientAccessModeAsync();

                await laser.RunAsync();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

    }
}
